/*
 * Carries one reminder's data: five fields copied from a ReminderInfo, plus DueIn, which starts
 * empty, and Snooze, which starts null and is never set here.
 */
namespace FenleRex.Helpers
{
  using System;
  using System.Windows;

  using FenleRex.Web.Models;

  public class ReminderData
  {
    public ReminderData()
    {
      this.DueIn = string.Empty;
    }

    /// <summary>
    /// Chains to the default constructor so DueIn is already empty; a null info throws on the first
    /// field read.
    /// </summary>
    public ReminderData(ReminderInfo info)
      : this()
    {
      this.Id = info.Id;
      this.ReminderType = info.ReminderType;
      this.Subject = info.Subject;
      this.StartDateTime = info.StartDateTime;
      this.ReminderTime = info.ReminderTime;
    }

    public string Id { get; set; }

    public string ReminderType { get; set; }

    public string Subject { get; set; }

    public DateTime? StartDateTime { get; set; }

    public int? ReminderTime { get; set; }

    public string DueIn { get; set; }

    public DateTime? Snooze { get; set; }
  }
}
