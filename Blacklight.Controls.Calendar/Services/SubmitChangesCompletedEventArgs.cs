/*
 * Carries the end of a SubmitChanges call to SubmitChangesCompleted handlers as a cancelled flag
 * and an exception, both fixed by the constructor and read-only afterwards.
 */
using System;

namespace Blacklight.Controls.Calendar.Services
{
    /// <summary>
    /// How a service's SubmitChanges ended.
    /// </summary>
    public class SubmitChangesCompletedEventArgs : EventArgs
    {
        public SubmitChangesCompletedEventArgs(bool cancelled, Exception error)
        {
            Cancelled = cancelled;
            Error = error;
        }

        public bool Cancelled { get; private set; }
        public Exception Error { get; private set; }
    }
}
