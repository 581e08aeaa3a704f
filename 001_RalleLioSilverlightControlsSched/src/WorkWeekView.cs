using System;

namespace RalleLio.Silverlight.Controls.Scheduler
{
  /// <summary>
  /// A WeekView that shows 5 days starting on Monday.
  /// </summary>
  public class WorkWeekView : WeekView
  {
    /// <summary>
    /// Create a new instance of WorkWeekView class.
    /// </summary>
    /// <param name="scheduler">Scheduler instance.</param>
    public WorkWeekView( Scheduler scheduler )
      : base( scheduler )
    {
      // Set after the base constructor has run, so the base constructor's own setup sees the
      // WeekView settings, not these.
      this.VisibleDays = 5;
      this.FirstDayOfWeek = DayOfWeek.Monday;
    }

    /// <summary>
    /// Create a new instance of WorkWeekView class.
    /// </summary>
    /// <param name="scheduler">Scheduler instance.</param>
    /// <param name="startDate">StartDate to set.</param>
    public WorkWeekView( Scheduler scheduler, DateTime startDate )
      : base( scheduler, startDate )
    {
      this.VisibleDays = 5;
      this.FirstDayOfWeek = DayOfWeek.Monday;
      // Set again after FirstDayOfWeek is Monday, so startDate goes through the overriding From
      // setter below. Any adjustment the base constructor made used the earlier first day.
      this.From = startDate;
    }

    /// <summary>
    /// Gets view type
    /// </summary>
    public override ViewMode ViewMode
    {
      get { return ViewMode.WorkWeek; }
    }

    /// <summary>
    /// Gets or sets the start date of the view. If the set value is not in the first day of the view,
    /// it is converted to the first day.
    /// </summary>
    public override DateTime From
    {
      get
      {
        return base.From;
      }
      set
      {
        DayOfWeek day = value.DayOfWeek;
        int index = GetDayOfWeekIndex( day );
        int firstIndex = GetDayOfWeekIndex( this.FirstDayOfWeek );

        DateTime dt = value;

        // Steps back one day at a time until the first day of the week is reached. Setting a
        // Thursday gives the Monday three days earlier, and setting a Monday keeps that day. The
        // loop ends within six steps, provided GetDayOfWeekIndex gives each day its own index.
        while( firstIndex != index )
        {
          // Only the date moves back; the time of day in value is kept.
          dt = dt.AddDays( -1 );
          index = GetDayOfWeekIndex( dt.DayOfWeek );
        }
        base.From = dt;
      }
    }
  }
}
