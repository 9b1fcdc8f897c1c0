using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FenleRex.Helpers
{
	/// <summary>
	/// Summary description for DateTimeHelper.
	/// </summary>
	public static class DateTimeHelper
	{
		// Methods
		private const string sqlFormatString = "yyyy-MM-dd HH:mm:ss.fff";

		/// <summary>
		/// Converts the specifed string to DateTime, returns null when not convertable.
		/// </summary>
		/// <param name="dateTime"></param>
		/// <returns></returns>
		public static DateTime? ConvertToDateTime(string dateTime)
		{
			DateTime? result = null;
			// Null, empty or whitespace-only text gives null before parsing, so callers never see
			// an exception from blank input.
			if (string.IsNullOrWhiteSpace(dateTime))
				return result;

			DateTime tempDateTime;
			// TryParse uses the current culture, so the same text may parse differently, or fail
			// and give null, on another machine.
			if (DateTime.TryParse(dateTime, out tempDateTime))
				result = tempDateTime;

			return result;
		}

		/// <summary>
		/// Converts the specifed local datetime to UTC format
		/// </summary>
		/// <param name="localDateTime"></param>
		/// <returns></returns>
		public static DateTime? ConvertToUtcDateTime(DateTime localDateTime)
		{
			try
			{
				// The kind is forced to Local even if the value was marked Utc or Unspecified, so
				// the ticks are always read as local wall-clock time.
				DateTime userDateTime = DateTime.SpecifyKind(localDateTime, DateTimeKind.Local);
				DateTime utcDateTime = TimeZoneInfo.ConvertTime(userDateTime, TimeZoneInfo.Utc);
				return utcDateTime;
			}
			catch
			{
				// Conversion errors such as an invalid local time come back as null, not as an
				// exception.
				return null;
			}

		}

		/// <summary>
		/// Converts the specified string to UTC local datetime format
		/// </summary>
		/// <param name="localDateTime"></param>
		/// <returns></returns>
		public static DateTime? ConvertToUtcDateTime(string localDateTime)
		{
			DateTime? utcDateTime = null;
			// Blank text returns null, and unparsable text also ends up null through utcDateTime
			// staying unset.
			if (string.IsNullOrWhiteSpace(localDateTime))
				return null;

			DateTime tempDateTime;
			if (DateTime.TryParse(localDateTime, out tempDateTime))
			{
				DateTime? result = ConvertToUtcDateTime(tempDateTime);
				if (result.HasValue)
					utcDateTime = result.Value;
			}

			return utcDateTime;
		}

		/// <summary>
		/// Converts the specified utc string to local datetime format
		/// </summary>
		/// <param name="utcDateTime"></param>
		/// <returns></returns>
		public static DateTime? ConvertToLocalDateTime(this DateTime utcDateTime)
		{
			try
			{
				// The kind is forced to Utc, so a value already marked Local is still shifted once
				// more by the local offset.
				DateTime utc = DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc);
				DateTime userTime = TimeZoneInfo.ConvertTime(utc, TimeZoneInfo.Local);
				return userTime;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Converts the specified datetime to DateTimeInfo
		/// </summary>
		/// <param name="dateTime"></param>
		/// <returns></returns>
		public static DateTimeInfo ConvertToDateTimeInfo(DateTime? dateTime)
		{
			// With no value or a failed conversion, the defaults of 12:00 pm with an empty date
			// are returned.
			DateTimeInfo dateTimeInfo = new DateTimeInfo();

			if (dateTime.HasValue)
			{
				DateTime? localDateTime = ConvertToLocalDateTime(dateTime.Value);
				if (localDateTime.HasValue)
				{
					DateTime temp = localDateTime.Value;

					// date
					dateTimeInfo.Date = temp.Date.ToString(@"d"); // shortdate pattern;

					// The "tt" format specifier is not given for those cultures that do not use the AM/PM designators, such as HebrewINV.
					string ampmDesignator = @"am";
					int hourDigit = temp.Hour;
					// 12 stays 12 and is marked pm, while 13 to 23 become 1 to 11 pm; for example
					// 15 gives 03 pm.
					if (hourDigit >= 12)
					{
						// correct 24 hour to 12 hour format
						if (hourDigit > 12)
							hourDigit -= 12;
						
						ampmDesignator = "pm";
					}

					dateTimeInfo.Hour = hourDigit.ToString(@"0#");
					// Hour 0 is midnight and is shown as 12 with the am designator.
					if (hourDigit == 0)
						dateTimeInfo.Hour = "12"; // midnight

					// The minute is rounded down to a quarter hour to match the picker choices;
					// for example 10:37 gives 30.
					temp = temp.AddMinutes(-(temp.Minute % 15));
					dateTimeInfo.Minute = temp.Minute.ToString(@"0#");
					dateTimeInfo.AMPMDesignator = ampmDesignator;
				}
			}
			return dateTimeInfo;
		}

		/// <summary>
		/// Converts the specified DateTimeInfo to UTC format of the date
		/// </summary>
		/// <param name="dateTimeInfo"></param>
		/// <returns></returns>
		public static DateTime? ConvertToUtcDateTime(DateTimeInfo dateTimeInfo)
		{
			// correct format: 7/8/2010 9:30:00 am
			string dateTimeValue = string.Format("{0} {1}:{2}:00 {3}"
									, dateTimeInfo.Date
									, dateTimeInfo.Hour
									, dateTimeInfo.Minute
									, dateTimeInfo.AMPMDesignator.ToUpper());

			// Get the User selected date
			DateTime? userSelectedDate = ConvertToUtcDateTime(dateTimeValue);

			// The text is built as date, hour, minute and designator, then parsed with the current
			// culture, so Date must be in the short date pattern that ConvertToDateTimeInfo
			// produces.
			return userSelectedDate;
		}

		/// <summary>
		/// Converts the specified DateTimeInfo to DateTime
		/// </summary>
		/// <param name="dateTimeInfo"></param>
		/// <returns></returns>
		public static DateTime? ConvertToDateTime(DateTimeInfo dateTimeInfo)
		{
			// correct format: 7/8/2010 9:30:00 am
			string dateTimeValue = string.Format("{0} {1}:{2}:00 {3}"
									, dateTimeInfo.Date
									, dateTimeInfo.Hour
									, dateTimeInfo.Minute
									, dateTimeInfo.AMPMDesignator.ToUpper());

			// parse to date
			DateTime? userSelectedDate = ConvertToDateTime(dateTimeValue);
			return userSelectedDate;
		}

		/// <summary>
		/// Converts the starttime specified to Scheduler's Meeting Model starttime format
		/// </summary>
		/// <param name="startHour"></param>
		/// <param name="startMinute"></param>
		/// <param name="ampmDesignator"></param>
		/// <returns></returns>
		public static double ConvertToStartTime(string startHour, string startMinute, string ampmDesignator)
		{
			// The start time is counted in quarter-hour slots from midnight; for example 2:30 pm
			// gives (2 + 12) * 4 + 30 / 15 = 58.
			double startTime = 0;
			// Start time hour
			int? hour = AppHelper.ConvertToInteger(startHour);
			if (hour.HasValue)
			{
				// Note Meeting start time divides the MeetingHours into 4
				startTime = hour.Value;

				// correct from hour format to meeting start time format.
				if (startTime == 12)
					startTime = 0; // 12 midnight;

				// Only the exact lowercase "pm" adds 12 hours; "PM" or any other text is treated
				// as am.
				if (ampmDesignator == "pm")
					startTime += 12; // start in afternoon

				// A missing or unparsable hour leaves the value at 0, so only the minute slots are
				// counted.
				startTime = (startTime * 4); // convert to meeting format
			}

			// Start time Minute
			int startTimeMinute = 0;
			int? minute = AppHelper.ConvertToInteger(startMinute);
			if (minute.HasValue)
			{
				// MeetingMinutes l00-59 divides into 15 minute meetings
				// for hours range at 4 divisions
				startTimeMinute = (minute.Value / 15);
			}

			// Integer division drops partial quarters; for example 44 minutes gives 2 slots.
			return startTime += startTimeMinute;
		}

		/// <summary>
		/// Converts the duration specified to Scheduler's Meeting Model duration number format
		/// </summary>
		/// <param name="durationHours"></param>
		/// <param name="durationMinutes"></param>
		/// <returns></returns>
		public static double ConvertToDuration(string durationHours, string durationMinutes)
		{
			double duration = 0;

			// Convert hours to numeric
			int? hours = AppHelper.ConvertToInteger(durationHours);
			if (hours.HasValue)
			{
				// The duration is counted in quarter-hour slots; for example 1 hour 45 minutes
				// gives 4 + 3 = 7.
				duration = 4 * hours.Value; // 4 divisions
			}

			// Convert minutes to numeric
			int durationMinute = 0;
			int? minutes = AppHelper.ConvertToInteger(durationMinutes);
			if (minutes.HasValue)
			{
				durationMinute = (minutes.Value / 15);
			}

			return duration += durationMinute;
		}

		// Meeting Details
		/// <summary>
		/// Converts meeting start time and end time to TimeRangeInfo format
		/// </summary>
		/// <param name="startTime"></param>
		/// <param name="endTime"></param>
		/// <returns></returns>
		public static TimeRangeInfo ConvertToTimeRangeInfo(double startTime, double endTime)
		{
			TimeRangeInfo startTimeInfo = new TimeRangeInfo();

			// Duration: convert to hh:mm format
			double durationTime = (endTime - startTime) * 15; // divisions into 15 minutes each
			double hours = Math.Floor(durationTime / 60);
			double minutes = Math.Floor(durationTime - (hours * 60));

			startTimeInfo.DurationHours = hours.ToString();
			string durationMinutes = minutes.ToString(@"0#");
			startTimeInfo.DurationMinutes = durationMinutes;

			// Start time: convert to hh:mm am|pm format
			double convertedValue = startTime * 15; // divisions into 15 minutes
			hours = Math.Floor(convertedValue / 60);
			minutes = Math.Floor(convertedValue - (hours * 60));
			
			// 12 hour format
			string startMinutes = minutes.ToString(@"0#");
			startTimeInfo.StartMinute = startMinutes;

			// The "tt" format specifier is not given for those cultures that do not use the AM/PM designators, such as HebrewINV.
			string ampmDesignator = @"am";
			int hourDigit = (int)hours;
			if (hourDigit >= 12)
			{
				// correct 24 hour to 12 hour format
				if (hourDigit > 12)
					hourDigit -= 12;

				ampmDesignator = "pm";
			}

			string startHour = hourDigit.ToString(@"0#");
			// Slot values below 4 give hour 0, which is shown as 12 am.
			if (hourDigit == 0)
				startHour = "12"; // midnight

			startTimeInfo.StartHour = startHour;
			startTimeInfo.AMPMDesignator = ampmDesignator;

			return startTimeInfo;
		}

		/// <summary>
		/// Converts the specified datetime to sql datetime string format (used for queries)
		/// </summary>
		/// <param name="dateTime"></param>
		/// <returns></returns>
		public static string ConvertToSqlDateTimeString(this DateTime? dateTime)
		{
			// A null value gives an empty string, not a SQL literal.
			string sqlDateTimeString = string.Empty;

			if (dateTime.HasValue)
				sqlDateTimeString = dateTime.Value.ToString(sqlFormatString, System.Globalization.CultureInfo.InvariantCulture);

			return sqlDateTimeString;
		}
	}

	#region Related Objects

	/// <summary>
	/// Summary description for DateTimeInfo.
	/// </summary>
	public class DateTimeInfo
	{
		// Constructors
		public DateTimeInfo()
		{
			Date = string.Empty;
			Hour = @"12";
			Minute = @"00";
			AMPMDesignator = "pm";
		}

		// Properties
		public string Date { get; set; }

		public string Hour { get; set; }

		public string Minute { get; set; }

		public string AMPMDesignator { get; set; }
	}

	/// <summary>
	/// Summary description for TimeRange.
	/// </summary>
	public class TimeRangeInfo
	{
		// Constructors
		public TimeRangeInfo()
		{
			StartHour = "12";
			StartMinute = "00";
			AMPMDesignator = "pm";
			DurationHours = "0";
			// This copies StartMinute at construction, so the default duration minute is "00".
			DurationMinutes = this.StartMinute;
		}

		public string StartHour { get; set; }

		public string StartMinute { get; set; }

		public string AMPMDesignator { get; set; }

		public string DurationHours { get; set; }

		public string DurationMinutes { get; set; }
	}

	#endregion
}
