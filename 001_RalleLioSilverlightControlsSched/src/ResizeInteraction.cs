/*
 * Resizes appointments in a scheduler view with the mouse. A press on a 5-pixel edge strip of an
 * appointment starts a resize, mouse moves snap the dragged edge to time slots or whole days, and
 * mouse up, lost capture or Escape ends it. TryBeginResize picks the edge and a reference point,
 * and BeginResize runs the cancellable start checks and snapshots the original dates. OnMouseMove
 * turns pointer travel into Resize calls, and EndResize either commits the change or rolls it back
 * through UndoResize. A committed change to a recurring occurrence turns it into an exception. The
 * fields resizeAppointment, the initial dates, startLocation and resizeModifiesFromDate hold the
 * state of one resize: BeginResize sets them and the rest of the gesture reads them.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.ComponentModel;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Handles one resize gesture at a time for a single view element. BeginResize and
    /// TryBeginResize refuse to start a second resize while IsResizing is set.
    /// </summary>
    public class ResizeInteraction : INotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// Opacity given to the dragged item while it is being resized; 0.5 unless changed through
        /// ResizeAppointmentOpacity.
        /// </summary>
        double resizeAppointmentOpacity = 0.5;

        public event EventHandler<AppointmentItemEventArgs> ResizeStarted;

        /// <summary>
        /// Raised before anything changes. Setting Cancel stops the resize before the scheduler's
        /// own AppointmentEditing check runs.
        /// </summary>
        public event EventHandler<AppointmentItemCancelEventArgs> ResizeStarting;

        public event EventHandler<AppointmentItemEventArgs> ResizeEnded;

        /// <summary>
        /// Raised when a resize ends through EndResize. Setting Cancel rolls the dates back through
        /// UndoResize, and ResizeEnded is not raised.
        /// </summary>
        public event EventHandler<AppointmentItemCancelEventArgs> ResizeEnding;

        /// <summary>
        /// Element that hosts the appointments; it is used for hit tests, mouse capture, the cursor
        /// and re-layout.
        /// </summary>
        SchedulerViewElement viewElement;

        /// <summary>
        /// Visual item under resize. BeginResize sets it, and it is cleared when a resize is undone
        /// or ends normally.
        /// </summary>
        AppointmentItem resizeAppointment;

        public AppointmentItem ResizedItem
        {
            get
            {
                return this.resizeAppointment;
            }
        }

        /// <summary>
        /// Opacity to put back on the item when the resize ends. BeginResize captures it, and it is
        /// captured again on the first move that dims the item.
        /// </summary>
        double opacityBeforeResize;

        bool isResizing;
        /// <summary>
        /// True when the top or left edge was grabbed, so the drag moves the start; false when the
        /// bottom or right edge was grabbed, so the drag moves the end.
        /// </summary>
        bool resizeModifiesFromDate = false;
        bool enableDynamicLayout = true;
        /// <summary>
        /// initialFromDate and initialToDate are the model appointment's dates, and the initialItem
        /// dates are the visual item's dates. All four are snapshotted in BeginResize and used by
        /// the undo, the "nothing changed" test and the recurrence overlap checks.
        /// </summary>
        DateTime initialFromDate;
        DateTime initialToDate;
        DateTime initialItemFromDate;
        DateTime initialItemToDate;
        /// <summary>
        /// Reference point for the drag thresholds in OnMouseMove. In the all-day and month areas
        /// it moves to a cell edge after each accepted step.
        /// </summary>
        Point startLocation;

        public double ResizeAppointmentOpacity
        {
            get
            {
                return resizeAppointmentOpacity;
            }
            set
            {
                if (value != resizeAppointmentOpacity)
                {
                    // Values outside 0..1 are ignored silently: the old opacity stays and no
                    // change notification is raised.
                    if (value >= 0 && value <= 1)
                    {
                        resizeAppointmentOpacity = value;
                        OnPropertyChanged("ResizeAppointmentOpacity");
                    }
                }
            }
        }

        /// <summary>
        /// When true, each Resize step re-lays out all visual appointments. When false, only the
        /// dragged item's bounds are reset during the drag, and the full layout runs once in
        /// EndResize.
        /// </summary>
        public bool EnableRealTimeLayout
        {
            get
            {
                return enableDynamicLayout;
            }
            set
            {
                if (value != enableDynamicLayout)
                {
                    enableDynamicLayout = value;
                    OnPropertyChanged("EnableDynamicLayout");
                }
            }
        }
        #endregion

        #region Constructor

        public ResizeInteraction(SchedulerViewElement viewElement)
        {
            this.viewElement = viewElement;
        }
        #endregion

        #region Public Methods

        public bool IsResizing
        {
            get
            {
                return isResizing;
            }
            internal set
            {
                // Notifies only on a real change, so setting the same value twice raises one event
                // at most.
                if (value != isResizing)
                {
                    isResizing = value;
                    OnPropertyChanged("IsResizing");
                }
            }
        }
        #endregion

        #region Protected Methods
        protected virtual void OnResizeStarted(AppointmentItemEventArgs args)
        {
            if (ResizeStarted != null)
            {
                ResizeStarted(this, args);
            }
        }

        protected virtual void OnResizeStarting(AppointmentItemCancelEventArgs args)
        {
            if (ResizeStarting != null)
            {
                ResizeStarting(this, args);
            }
        }

        protected virtual void OnResizeEnded(AppointmentItemEventArgs args)
        {
            if (ResizeEnded != null)
            {
                ResizeEnded(this, args);
            }
        }
        #endregion

        #region Internal methods

        protected internal virtual void OnMouseDown(MouseButtonEventArgs args)
        {
            // Without the appointments container there is nothing to hit test against, so the
            // press is ignored.
            if (viewElement.VisualAppointmentsContainer == null)
                return;

            TryBeginResize(args);
        }

        /// <summary>
        /// Returns true when the press landed on a resize edge of an appointment while no resize
        /// was running. Returns false otherwise, for example on the body of an appointment or on
        /// empty space.
        /// </summary>
        public virtual bool TryBeginResize(MouseButtonEventArgs args)
        {
            // extract point via relative control
            Point point = args.GetPosition(viewElement.VisualAppointmentsContainer);

            // check if we are hitting appointment
            AppointmentItem appointment = viewElement.HitTestAppointment(point);

            if (appointment != null && !this.IsResizing)
            {
                {
                    bool diff = false;

                    // Edge strips are 5 pixels thick and lie inside the appointment's bounds, so a
                    // press just outside the item does not start a resize.
                    Rect leftEdge = new Rect(appointment.X, appointment.Y, 5, appointment.Bounds.Height);
                    Rect rigthEdge = new Rect(appointment.Bounds.Right - 5, appointment.Y, 5, appointment.Bounds.Height);
                    switch (viewElement.View.ViewMode)
                    {
                        case ViewMode.Day:
                        case ViewMode.Week:
                        case ViewMode.WorkWeek:                              
                                Rect topEdge = new Rect(appointment.X, appointment.Y, appointment.Bounds.Width, 5);
                                Rect bottomEdget = new Rect(appointment.X, appointment.Bounds.Bottom - 5, appointment.Bounds.Width, 5);

                                // Top and bottom are tested before left and right. A press in a
                                // corner, such as (X+2, Y+2), lies in both topEdge and leftEdge
                                // and so starts a vertical resize of the start time.
                                if (topEdge.Contains(point))
                                {
                                    diff = true;
                                    // For vertical edges the raw press point is kept, so the
                                    // 10-pixel threshold in OnMouseMove counts from where the user
                                    // pressed.
                                    startLocation = point;
                                    resizeModifiesFromDate = true;
                                }
                                else if (bottomEdget.Contains(point))
                                {
                                    diff = true;
                                    startLocation = point;
                                    resizeModifiesFromDate = false;
                                }
                                else if (leftEdge.Contains(point))
                                {
                                    SchedulerCell cell = viewElement.HitTestCell(point);
                                    diff = true;
                                   
                                    // For horizontal edges the reference snaps to the cell's left
                                    // boundary, so the half-cell threshold counts from the cell
                                    // edge rather than from the press point.
                                    startLocation = new Point(cell.Bounds.Left, cell.Bounds.Top);
                                    resizeModifiesFromDate = true;
                                }
                                else if (rigthEdge.Contains(point))
                                {
                                   SchedulerCell  cell = viewElement.HitTestCell(point);
                                   diff = true;
                                   startLocation = new Point(cell.Bounds.Right, cell.Bounds.Top);
                                   resizeModifiesFromDate = false;
                                }
                            break;

                        // Month view has no vertical edges; only the left and right strips start a
                        // resize.
                        case ViewMode.Month:
                                if (leftEdge.Contains(point))
                                {
                                    SchedulerCell cell = viewElement.HitTestCell(point);
                                    diff = true;
                                    startLocation = new Point(cell.Bounds.Left, cell.Bounds.Top);
                                    resizeModifiesFromDate = true;
                                }
                                else if (rigthEdge.Contains(point))
                                {
                                    SchedulerCell cell = viewElement.HitTestCell(point);
                                    diff = true;
                                    startLocation = new Point(cell.Bounds.Right, cell.Bounds.Top);
                                    resizeModifiesFromDate = false;
                                }
                            break;

                    }
                    // diff only records that an edge was hit. BeginResize can still decline, for
                    // example when a ResizeStarting handler cancels.
                    if (diff)
                    {
                        BeginResize(appointment);
                        return true;
                    }
                }
            }

            return false;
        }

        protected internal virtual void OnMouseMove(MouseEventArgs args)
        {
            Point point = args.GetPosition(viewElement.VisualAppointmentsContainer);

            AppointmentItem appointment = viewElement.HitTestAppointment(point);

            // While idle the cursor goes back to the arrow on every move; the checks below may
            // switch it to a resize cursor for the item under the pointer.
            if(! this.IsResizing)
                ((FrameworkElement)viewElement).Cursor = Cursors.Arrow;

            if (appointment != null)
            {
                // Items that lack CanResize, and occurrences of recurring appointments while
                // editing them is not allowed, return here. This also skips the drag step below
                // when the pointer passes over such an item during a resize.
                if ((appointment.Appointment.Interaction & Interaction.CanResize) != Interaction.CanResize)
                    return;
                if (appointment.Appointment.RootAppointment != null)
                    if (viewElement.Scheduler.RecurrentAppointmentEditMode == RecurrentAppointmentEditMode.CannotEdit)
                        return;

                Rect leftEdge = new Rect(appointment.X, appointment.Y, 5, appointment.Bounds.Height);
                Rect rigthEdge = new Rect(appointment.Bounds.Right - 5, appointment.Y, 5, appointment.Bounds.Height);
                switch (viewElement.View.ViewMode)
                {
                    case ViewMode.Day:
                    case ViewMode.Week:
                    case ViewMode.WorkWeek:
                            Rect topEdge = new Rect(appointment.X, appointment.Y, appointment.Bounds.Width, 5);
                            Rect bottomEdget = new Rect(appointment.X, appointment.Bounds.Bottom - 5, appointment.Bounds.Width, 5);
                            if (IsResizing)
                                break;
                            if (topEdge.Contains(point) || bottomEdget.Contains(point))
                            {
                                // The vertical resize cursor is shown only in DayViewArea. Other
                                // elements in day-type modes keep the arrow on these edges.
                                if (viewElement is DayViewArea)
                                    ((FrameworkElement)viewElement).Cursor = Cursors.SizeNS;
                                else
                                    ((FrameworkElement)viewElement).Cursor = Cursors.Arrow;

                            }
                            else if (leftEdge.Contains(point) || rigthEdge.Contains(point))
                            {
                                // The horizontal resize cursor is shown only in the all-day area
                                // in day-type modes.
                                if(viewElement is DayViewAllDayArea)
                                    ((FrameworkElement)viewElement).Cursor = Cursors.SizeWE;
                                else
                                    ((FrameworkElement)viewElement).Cursor = Cursors.Arrow;
                            }
                            else
                                ((FrameworkElement)viewElement).Cursor = Cursors.Arrow;
                        break;

                    case ViewMode.Month:
                            if (!IsResizing)
                            {
                                if (leftEdge.Contains(point) || rigthEdge.Contains(point))
                                {
                                    if (viewElement is DayViewAllDayArea || viewElement is MonthViewArea)
                                        ((FrameworkElement)viewElement).Cursor = Cursors.SizeWE;
                                    else
                                        ((FrameworkElement)viewElement).Cursor = Cursors.Arrow;
                                }
                                else
                                    ((FrameworkElement)viewElement).Cursor = Cursors.Arrow;
                            }
                        break;
                    default:
                            break;
                }
            }
            if (IsResizing)
            {
                // On the first move of a drag the item is dimmed, and the opacity it had just
                // before is remembered for the end of the resize.
                if (this.ResizeAppointmentOpacity != this.resizeAppointment.Opacity)
                {
                    this.opacityBeforeResize = this.resizeAppointment.Opacity;
                    this.resizeAppointment.Opacity = this.ResizeAppointmentOpacity;
                }
                bool resize = false;
               
                
                SchedulerCell cell = viewElement.HitTestCell(point);
              
                // Outside any cell there is no time to snap to, so the move is ignored.
                if (cell == null)
                    return;

                if (viewElement is DayViewArea)
                {
                    // In the day area a step needs at least 10 pixels of vertical travel from the
                    // press point. Because startLocation is not moved here, every later move past
                    // that distance recomputes the dates.
                    if (Math.Abs(point.Y - startLocation.Y) >= 10)
                        resize = true;
                }
                else if (viewElement is DayViewAllDayArea || viewElement is MonthViewArea)
                {
                    // In the all-day and month areas a step needs horizontal travel of at least
                    // half a cell. For example, with a 100-pixel cell the pointer must move 50
                    // pixels from startLocation.
                    if (     Math.Abs(point.X - startLocation.X) >= cell.Bounds.Width / 2)
                    {
                        resize = true;
                    }
                }

                if (resize)
                {
                    if (viewElement is DayViewArea)
                    {
                        if (cell != null)
                        {
                            // Keeps the calendar day of the item's start and takes the hour and
                            // minute from the cell under the pointer, so a drag snaps to slot
                            // boundaries.
                            DateTime resizeDate = new DateTime(initialItemFromDate.Date.Year, initialItemFromDate.Date.Month, initialItemFromDate.Date.Day, cell.Date.Hour, cell.Date.Minute, 0);
                            int timeSlotMinutes = viewElement.View.TimeslotMinutes;
                            if (this.resizeModifiesFromDate)
                            {
                                DateTime newFrom = resizeDate;
                                // The start may move only while at least one slot remains. With
                                // 30-minute slots and an end of 11:00, the 10:30 cell gives 30
                                // minutes and is accepted, but the 11:00 cell gives 0 minutes and
                                // is rejected.
                                if ((resizeAppointment.To - newFrom).TotalMinutes >= timeSlotMinutes)
                                {
                                    this.Resize(newFrom, resizeAppointment.To);
                                    return;
                                }
                            }
                            else
                            {
                                // The new end includes the whole slot under the pointer. With
                                // 30-minute slots and a start of 9:00, the 9:00 cell gives an end
                                // of 9:30, which is exactly one slot and is accepted.
                                DateTime newTo = resizeDate.AddMinutes( viewElement.View.TimeslotMinutes);
                                if ((newTo - resizeAppointment.Appointment.From).TotalMinutes >= timeSlotMinutes)
                                {
                                    this.Resize(resizeAppointment.From,newTo);
                                    return;
                                }
                            }
                        }
                    }
                    else if (viewElement is DayViewAllDayArea || viewElement is MonthViewArea)
                    {
                        if (cell != null)
                        {
                            DateTime resizeDate = cell.Date;
                            // Here the unit is one day, 1440 minutes, and cell.Date supplies the
                            // day.
                            int timeSlotMinutes = 24 * 60;
                            bool rev = false;

                            if (viewElement is MonthViewArea)
                            {
                                MonthViewArea area = viewElement as MonthViewArea;
                                // In month view the pointer must stay in the row that holds the
                                // item's starting day. A cell in another row is ignored.
                                SchedulerCell cellInstart = area.GetCell(initialItemFromDate.Date);

                                if (cellInstart != null)
                                {
                                    if (cellInstart.Row != cell.Row)
                                    {
                                        return;
                                    }
                                }
                            }
                           
                            if (this.resizeModifiesFromDate)
                            {
                                // Moving at least 25 pixels left of the reference counts as
                                // growing the item leftwards, so the start becomes the hovered day
                                // itself. Otherwise it becomes the day after the hovered cell.
                                if (point.X - startLocation.X <= -25)
                                {
                                    rev = true;
                                }
                                // Example: with the left edge of a Wednesday cell as reference,
                                // dragging half a cell to the right while still over Wednesday
                                // gives a new start of Thursday. This is accepted if at least one
                                // day remains before the end.
                                DateTime newFrom = resizeDate;
                                if (!rev)
                                    newFrom = newFrom.AddMinutes(timeSlotMinutes);
                                if ((resizeAppointment.To - newFrom).TotalMinutes >= timeSlotMinutes)
                                {
                                    this.Resize(newFrom, resizeAppointment.To);
                                    // The reference moves to the edge just crossed, so the next
                                    // one-day step needs another half cell of travel.
                                    if(!rev)
                                        startLocation = new Point(cell.Bounds.Right, cell.Bounds.Y);
                                    else
                                        startLocation = new Point(cell.Bounds.Left, cell.Bounds.Y);
                                    return;
                                }
                            }
                            else
                            {
                                bool rev1 = false;
                                // Moving at least 25 pixels right of the reference counts as
                                // growing the item, so the end becomes the hovered day. Otherwise
                                // it becomes the day before the hovered cell.
                                if (point.X - startLocation.X >= 25)
                                {
                                    rev1 = true;
                                }
                                DateTime newTo = resizeDate;
                                if (!rev1)
                                    newTo = newTo.AddMinutes(-timeSlotMinutes);
                               
                                TimeSpan ts = newTo - resizeAppointment.Appointment.From;
                                // For items lasting a day or more, one day is added to the span
                                // test and to the new end. Example: an item from Monday 00:00 to
                                // Thursday 00:00 dragged right into the Thursday cell gives newTo
                                // Thursday, a span of 3+1 days, and a final end of Friday 00:00.
                                if (resizeAppointment.Appointment.Duration.TotalDays >= 1)
                                {
                                    ts = ts.Add(new TimeSpan(1, 0, 0, 0));
                                }
                                if (ts.TotalMinutes >= timeSlotMinutes)
                                {
                                    if (resizeAppointment.Appointment.Duration.TotalDays >= 1)
                                    {
                                        newTo = newTo.AddDays(1);
                                    }
                                    this.Resize(resizeAppointment.From, newTo);
                                    // As in the start-edge branch, the reference moves to the
                                    // boundary just crossed.
                                    if (!rev1)
                                        startLocation = new Point(cell.Bounds.Left, cell.Bounds.Y);
                                    else
                                        startLocation = new Point(cell.Bounds.Right, cell.Bounds.Y);
                                    return;

                                }

                            }
                        }

                    }
                }

            }
        }

        protected internal virtual void OnKeyDown(KeyEventArgs args)
        {
            if (IsResizing)
            {
                // Escape rolls the dates back without raising ResizeEnding or ResizeEnded.
                if (args.Key == Key.Escape)
                {
                    this.EndResizeAndUndoChanges();
                }
            }
        }

        protected internal virtual void OnMouseUp(MouseButtonEventArgs args)
        {
            if (!this.IsResizing)
                return;

            // Mouse up ends a resize only if one is running; other presses are not affected.
            this.EndResizeAndReleaseCapture();
        }

        /// <summary>
        /// Capture is released before EndResize runs. IsResizing is cleared at the start of
        /// EndResize, so whichever of this method and OnLostCapture reaches EndResize first does
        /// the work, and the other call returns false.
        /// </summary>
        public void EndResizeAndReleaseCapture()
        {
            this.viewElement.ReleaseMouseCapture();
            this.EndResize();
        }

        protected internal virtual void OnMouseEnter(MouseEventArgs args)
        {

        }

        protected internal virtual void OnMouseLeave(MouseEventArgs args)
        {

        }


        protected virtual void OnResizeEnding(AppointmentItemCancelEventArgs args)
        {
            if (ResizeEnding != null)
            {
                ResizeEnding(this, args);
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// The checks run in order. A missing item, missing CanResize, locked recurrence, a
        /// read-only scheduler, an unselected but selectable item, or an active resize makes it
        /// return false before any event is raised.
        /// </summary>
        public bool BeginResize(AppointmentItem appointment)
        {
            if (appointment == null)
                return false;
            if ((appointment.Appointment.Interaction & Interaction.CanResize) != Interaction.CanResize)
                return false;
            if (appointment.Appointment.RootAppointment != null)
                if (viewElement.Scheduler.RecurrentAppointmentEditMode == RecurrentAppointmentEditMode.CannotEdit)
                    return false;
            if (appointment.Scheduler.IsReadOnly)
                return false;
            // A selectable item must be selected before it can be resized. Items that cannot be
            // selected are allowed through unselected.
            if (!appointment.IsSelected && ((appointment.Appointment.Interaction & Interaction.CanSelect) == Interaction.CanSelect))
                return false;
            if (IsResizing)
                return false;

            // There are two cancellation points, one after the other: the ResizeStarting
            // subscribers, then the scheduler's AppointmentEditing with EditAction.Resize. Either
            // one returns false with no state changed.
            AppointmentItemCancelEventArgs e = new AppointmentItemCancelEventArgs(appointment);
            this.OnResizeStarting(e);

            if (e.Cancel)
                return false;

            AppointmentEditCancelEventArgs editArgs = new AppointmentEditCancelEventArgs(appointment.Appointment, EditAction.Resize);
            viewElement.Scheduler.OnAppointmentEditing(editArgs);

            if (editArgs.Cancel)
                return false;

            // IsResizing is set and ResizeStarted is raised before resizeAppointment is assigned.
            // Handlers of ResizeStarted therefore do not yet see this item through ResizedItem.
            IsResizing = true;
            AppointmentItemEventArgs args = new AppointmentItemEventArgs(appointment);
            this.OnResizeStarted(args);
            resizeAppointment = appointment;

            // Snapshot of the model and item dates, used by UndoResize and by the checks in
            // EndResize.
            initialFromDate = appointment.Appointment.From;
            initialToDate = appointment.Appointment.To;
            initialItemFromDate = appointment.From;
            initialItemToDate = appointment.To;
            opacityBeforeResize = appointment.Opacity;

            // Mouse capture keeps move and up events coming to this view element while the pointer
            // is outside it.
            viewElement.CaptureMouse();

            return true;
        }

        /// <summary>
        /// Applies one drag step. It sets both dates on the visual item, but only the dragged side
        /// on the model appointment. It then drops visual pieces of the appointment that no longer
        /// overlap its new period and re-lays out. It returns true whether or not a resize was
        /// running.
        /// </summary>
        public bool Resize(DateTime from, DateTime to)
        {
            if (IsResizing)
            {
                resizeAppointment.From = from;
                resizeAppointment.To = to;

                // One appointment can be shown as several visual items, for example one per row,
                // so all items that share the model appointment are gathered.
                List<AppointmentItem> toResize = new List<AppointmentItem>();
                foreach (AppointmentItem item in viewElement.VisualAppointments)
                {
                    if (item.Appointment.Equals(this.resizeAppointment.Appointment))
                    {
                        toResize.Add(item);
                    }
                }
                toResize.Sort(new FastDateTimeComparer());
                DateTime resFrom = toResize[0].From;
                DateTime resTo = toResize[toResize.Count - 1].To;

                // For all-day appointments the model end is stored one day before the item's end.
                if (resizeModifiesFromDate)
                    resizeAppointment.Appointment.From = from;
                else
                    if (resizeAppointment.Appointment.IsAllDay)
                    resizeAppointment.Appointment.To = to.AddDays(-1);
                else
                    resizeAppointment.Appointment.To = to;

                DateTimePeriod  period = new DateTimePeriod(resizeAppointment.Appointment.From, resizeAppointment.Appointment.To);
                    int contained = 0;
                    List<AppointmentItem> toRem = new List<AppointmentItem>();
                    // Visual pieces whose own period no longer intersects the appointment's new
                    // period are removed, and the presenter refreshes only when at least one piece
                    // was dropped.
                    foreach (AppointmentItem item in toResize)
                    {
                        DateTimePeriod  currentPeriod = new DateTimePeriod(item.From, item.To);
                        if (currentPeriod.IsIntersecting(period))
                        {
                            contained++;
                        }
                        else
                        {
                            toRem.Add(item);
                        }
                    }
                    if (contained < toResize.Count)
                    {
                        foreach (AppointmentItem item in toRem)
                        {
                            viewElement.VisualAppointments.Remove(item);
                        }
                        viewElement.RefreshAppointmentsPresenter();
                    }

                   
                    if (this.EnableRealTimeLayout)
                    {
                        viewElement.UpdateVisualAppointments();
                    }
                    else
                    {
                        viewElement.SetAppointmentDefaultBounds(resizeAppointment);
                    }
             
            }
            return true;
        }

        public void EndResizeAndUndoChanges()
        {
            ((FrameworkElement)viewElement).Cursor = Cursors.Arrow;
            this.IsResizing = false;
            UndoResize();
            this.resizeAppointment.Opacity = this.opacityBeforeResize;
            resizeAppointment = null;
        }

        private void UpdateAppointmentsAfterResize()
        {
            
                viewElement.UpdateVisualAppointments();
        }

        protected internal virtual void OnLostCapture(MouseEventArgs args)
        {
            // Losing mouse capture ends the resize like a mouse up. EndResize returns false if the
            // resize has already ended.
            EndResize();
        }

        /// <summary>
        /// Commits a finished resize. It returns false if no resize is running, if a ResizeEnding
        /// handler cancels, or if a recurring occurrence would overlap another occurrence; the last
        /// two cases roll the dates back. Otherwise it returns true.
        /// </summary>
        public bool EndResize()
        {
            if (!isResizing)
                return false;

            ((FrameworkElement)viewElement).Cursor = Cursors.Arrow;
            // IsResizing is cleared before any event is raised, so a re-entrant EndResize call
            // returns false at once.
            this.IsResizing = false;

            AppointmentItemCancelEventArgs e = new AppointmentItemCancelEventArgs(this.resizeAppointment);
            this.OnResizeEnding(e);
            if (e.Cancel)
            {
                UndoResize();
              
                return false;
            }


            // If the model dates did not change, only the opacity is restored. No ResizeEnded or
            // AppointmentEdited event is raised.
            if (this.resizeAppointment.Appointment.From == this.initialFromDate
                && this.resizeAppointment.Appointment.To == this.initialToDate)
            {
                // Opacity is restored only when the saved value is above 0.
                if (this.opacityBeforeResize > 0)
                    this.resizeAppointment.Opacity = this.opacityBeforeResize;
                resizeAppointment = null;
                return true;

            }
            // For an occurrence of a recurring appointment, the new dates are checked against the
            // other occurrences and exceptions. If the check passes, the occurrence is stored as
            // an exception.
            if (resizeAppointment.Appointment.RootAppointment != null)
            {
                bool  allow = true;
                if (viewElement.Scheduler.RecurrentAppointmentEditMode == RecurrentAppointmentEditMode.CanEditWithOccurenceDetection)
                {
                    bool weRemoveException = false;
                    // The item is taken out of the root's Exceptions while the occurrence list for
                    // the visible range is built, and put back afterwards.
                    if (resizeAppointment.Appointment.IsException)
                    {
                        weRemoveException = true;
                        resizeAppointment.Appointment.RootAppointment.Exceptions.Remove(resizeAppointment.Appointment);
                    }
                    RecurrentAppointmentsList list = new RecurrentAppointmentsList(resizeAppointment.Appointment.RootAppointment, viewElement.Scheduler.Culture.DateTimeFormat, viewElement.View.From, viewElement.View.To);
                    if (weRemoveException)
                    {
                        resizeAppointment.Appointment.RootAppointment.Exceptions.Add(resizeAppointment.Appointment);
                    }
                    if(resizeAppointment != null)
                    foreach (IAppointment app in list)
                    {
                        if (!app.IsVisible)
                            continue;
                        // Each other occurrence is widened to whole days. An end at exactly
                        // midnight counts as ending on the day before, so an occurrence ending
                        // Wednesday 00:00 covers up to the end of Tuesday.
                        DateTimePeriod period = new DateTimePeriod(app.From.Date, SchedulerUtilities.GetEndOfDay(app.To));
                        if(app.To.Equals(app.To.Date))
                            period = new DateTimePeriod(app.From.Date, SchedulerUtilities.GetEndOfDay(app.To).AddDays(-1));

                        // The occurrence that started on the original date is skipped, since it is
                        // the one being edited.
                        if (!app.From.Date.Equals(initialFromDate.Date))
                        {
                            DateTimePeriod newPeriod = new DateTimePeriod(resizeAppointment.From, resizeAppointment.To);
                            // For all-day items the new period ends one second before midnight of
                            // the item's end day, so it does not touch the next day.
                            if (resizeAppointment.Appointment.IsAllDay)
                                newPeriod = new DateTimePeriod(resizeAppointment.From, resizeAppointment.To.Date.AddSeconds(-1));
                            // The resize counts as staying in place when the start and end days of
                            // the year match the snapshot; in that case overlap is tolerated.
                            bool isSameApp = (resizeAppointment.From.DayOfYear == initialItemFromDate.DayOfYear &&
                                 resizeAppointment.To.DayOfYear == initialItemToDate.DayOfYear) ? true : false;
                            // On overlap the dates roll back and the method returns false without
                            // raising ResizeEnded or AppointmentEdited.
                            if (period.IsIntersecting(newPeriod) && !isSameApp)
                            {
                                allow = false;
                                this.UndoResize();
                                return false;
                            }
                        }
                    }


                    // The same overlap test runs against the root's other visible exceptions; the
                    // item being resized is skipped.
                    foreach (IAppointment app in resizeAppointment.Appointment.RootAppointment.Exceptions)
                    {
                        if (app.Equals(this.resizeAppointment.Appointment))
                            continue;
                        if (!app.IsVisible)
                            continue;

                        DateTimePeriod period = new DateTimePeriod(app.From.Date, SchedulerUtilities.GetEndOfDay(app.To));
                        if (app.To.Equals(app.To.Date))
                            period = new DateTimePeriod(app.From.Date, SchedulerUtilities.GetEndOfDay(app.To).AddDays(-1));

                        if (!app.From.Date.Equals(initialFromDate.Date))
                        {
                            DateTimePeriod newPeriod = new DateTimePeriod(resizeAppointment.From, resizeAppointment.To);
                            if (resizeAppointment.Appointment.IsAllDay)
                                newPeriod = new DateTimePeriod(resizeAppointment.From, resizeAppointment.To.Date.AddSeconds(-1));
                            bool isSameApp = (resizeAppointment.From.DayOfYear == initialItemFromDate.DayOfYear &&
                                 resizeAppointment.To.DayOfYear == initialItemToDate.DayOfYear) ? true : false;
                            if (period.IsIntersecting(newPeriod) && !isSameApp)
                            {
                                allow = false;
                                this.UndoResize();
                                return false;
                            }
                        }

                    }
                }
                if (allow)
                {
                    // The original date is excluded from the pattern so the series no longer
                    // produces it, unless the date is already excluded or the item is already
                    // recorded in newExceptions.
                    if (!resizeAppointment.Appointment.RootAppointment.RecurrencePattern.ExcludedDates.Contains(initialFromDate.Date))
                    {
                        if (!resizeAppointment.Appointment.RootAppointment.RecurrencePattern.newExceptions.Contains(resizeAppointment.Appointment))
                        {
                            resizeAppointment.Appointment.RootAppointment.RecurrencePattern.ExcludedDates.Add(initialFromDate.Date);
                        }
                    }

                    // The item is registered as an exception only once, and its image is refreshed
                    // when it is first added.
                    if(!resizeAppointment.Appointment.RootAppointment.Exceptions.Contains(resizeAppointment.Appointment))
                    {
                        resizeAppointment.Appointment.RootAppointment.Exceptions.Add(resizeAppointment.Appointment);
                        resizeAppointment.Appointment.RootAppointment.RecurrencePattern.newExceptions.Add(resizeAppointment.Appointment);
                        resizeAppointment.UpdateImage();
                    }

                }
            }
            // When live layout is off, the single full layout runs here instead of on each drag
            // step.
            if (!this.EnableRealTimeLayout)
            {
                UpdateAppointmentsAfterResize();
            }


            if (viewElement is DayViewArea)
            {
                DayView view = viewElement.View as DayView;
                if (view.VisibleAllDayArea)
                {
                    // In a day view whose all-day area is visible, an item that now lasts a day or
                    // more triggers an update of both the day area and the all-day area.
                    if (resizeAppointment.Appointment.Duration.TotalDays >= 1)
                    {
                        viewElement.UpdateAppointments(true);
                        (viewElement as DayViewArea).DayViewAllDayArea.UpdateAppointments(true);
                    }
                }
            }
            // The order on success is: ResizeEnded, the opacity restore, the scheduler's
            // AppointmentEdited, and finally clearing the item.
            AppointmentItemEventArgs args = new AppointmentItemEventArgs(resizeAppointment);
            this.OnResizeEnded(args);
            if(this.opacityBeforeResize > 0)
                this.resizeAppointment.Opacity = this.opacityBeforeResize;
            
            AppointmentEditEventArgs editArgs = new AppointmentEditEventArgs(resizeAppointment.Appointment, EditAction.Resize);
            viewElement.Scheduler.OnAppointmentEdited(editArgs);

            resizeAppointment = null;
            return true;


        }

        void UndoResize()
        {
          
            // Puts the model dates back from the snapshot, applying the one-day shift for all-day
            // items, then refreshes the view's appointments. It relies on resizeAppointment still
            // being set.
            this.resizeAppointment.Appointment.From = this.initialFromDate;
            if (!resizeAppointment.Appointment.IsAllDay)
                this.resizeAppointment.Appointment.To = this.initialToDate;
            else
                this.resizeAppointment.Appointment.To = this.initialToDate.Date.AddDays(-1);

            viewElement.UpdateAppointments(true);

        }
        #endregion

        #region Property changed section
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies subscribers with the given name; the name is passed through unchanged.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }
}
