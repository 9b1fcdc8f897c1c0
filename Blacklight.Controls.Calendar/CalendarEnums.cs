namespace Blacklight.Controls.Calendar
{
    /// <summary>
    /// What the calendar shows: one day, Monday to Friday, a whole week or a month. It sits in
    /// this enclosing namespace so the controls bind it rather than WPF's own CalendarMode.
    /// </summary>
    public enum CalendarMode
    {
        Day,
        WorkWeek,
        FullWeek,
        Month
    }

    /// <summary>
    /// Length of one time slot in minutes; the numeric value is the minutes.
    /// </summary>
    public enum MinutesPerHour
    {
        Fifteen = 15
    }

    /// <summary>
    /// Hours shown in a day; the numeric value is the hours.
    /// </summary>
    public enum HoursPerDay
    {
        TwentyFour = 24
    }
}
