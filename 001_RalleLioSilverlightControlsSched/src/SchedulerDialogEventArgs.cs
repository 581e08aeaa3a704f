using System;

namespace RalleLio.Silverlight.Controls.Scheduler
{
  /// <summary>
  /// Event data that carries a scheduler dialog.
  /// </summary>
  public class SchedulerDialogEventArgs : EventArgs
    {
    /// <summary>
    /// The dialog may be null; nothing here checks it.
    /// </summary>
    public SchedulerDialogEventArgs(ISchedulerDialog dialog)
    {
      this.dialog = dialog;
    }

    /// <summary>
    /// Gets or sets the scheduler dialog.
    /// </summary>
    /// <value>The scheduler dialog.</value>
    public ISchedulerDialog SchedulerDialog
    {
      get { return this.dialog; }
      // Handlers may replace the dialog, and the raiser reads back whatever was set.
      set { this.dialog = value; }
    }

    ISchedulerDialog dialog;
  }
}
