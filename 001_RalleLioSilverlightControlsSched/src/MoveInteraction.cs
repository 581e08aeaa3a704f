using System;
using System.Windows;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Drives moving of appointment items by dragging them. A press on an item and a move of the
    /// pointer start the move; the item's copy follows the cell under the pointer and the release
    /// drops the appointment there. Escape undoes the move.
    /// </summary>
    public class MoveInteraction
    {
        #region Properties

        SchedulerViewElement viewElement;

        AppointmentItem moveAppointment;

        AppointmentItem pressedAppointment;

        SchedulerCell targetCell;

        TimeSpan duration;

        Point startLocation;

        double grabOffset;

        bool isMoving;

        #endregion

        #region Constructor

        public MoveInteraction(SchedulerViewElement viewElement)
        {
            this.viewElement = viewElement;
        }
        #endregion

        #region Methods

        public bool IsMoving
        {
            get
            {
                return isMoving;
            }
            private set
            {
                isMoving = value;
            }
        }

        /// <summary>
        /// Starts moving the item, when its appointment may be moved and AppointmentEditing does not cancel.
        /// </summary>
        private bool BeginMove(AppointmentItem appointment)
        {
            if (appointment == null || IsMoving)
                return false;
            if ((appointment.Appointment.Interaction & Interaction.CanMove) != Interaction.CanMove)
                return false;
            if (appointment.Appointment.RootAppointment != null)
                if (viewElement.Scheduler.RecurrentAppointmentEditMode == RecurrentAppointmentEditMode.CannotEdit)
                    return false;
            if (appointment.Scheduler.IsReadOnly)
                return false;

            AppointmentEditCancelEventArgs editArgs = new AppointmentEditCancelEventArgs(appointment.Appointment, EditAction.Move);
            viewElement.Scheduler.OnAppointmentEditing(editArgs);
            if (editArgs.Cancel)
                return false;

            IsMoving = true;
            moveAppointment = appointment;
            targetCell = null;
            duration = appointment.Appointment.Duration;
            viewElement.CaptureMouse();
            return true;
        }

        /// <summary>
        /// Shows the moved item's copy over the given cell, where EndMove drops it.
        /// </summary>
        private bool Move(SchedulerCell cell)
        {
            if (!IsMoving || cell == null)
                return false;
            targetCell = cell;
            if (viewElement is MonthViewArea)
                ((MonthViewArea)viewElement).ShowFeedback(moveAppointment, cell, duration);
            else if (FeedbackArea != null)
                FeedbackArea.ShowFeedback(moveAppointment, cell, duration);
            return true;
        }

        /// <summary>
        /// Drops the appointment on the last cell it was moved to; without one the move is undone.
        /// </summary>
        private bool EndMove()
        {
            if (!IsMoving)
                return false;
            IsMoving = false;
            AppointmentItem item = moveAppointment;
            if (targetCell == null)
            {
                HideFeedback(item, true);
                moveAppointment = null;
                return false;
            }
            HideFeedback(item, false);
            moveAppointment = null;
            viewElement.Scheduler.OnAppointmentEdited(new AppointmentEditEventArgs(item.Appointment, EditAction.Move));
            return true;
        }

        private void EndMoveAndReleaseCapture()
        {
            this.viewElement.ReleaseMouseCapture();
            this.EndMove();
        }

        public void EndMoveAndUndoChanges()
        {
            if (!IsMoving)
                return;
            IsMoving = false;
            HideFeedback(moveAppointment, true);
            moveAppointment = null;
            this.viewElement.ReleaseMouseCapture();
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// A press on an appointment is remembered; the move begins once the pointer moves away.
        /// The item keeps the height at which it was taken, so its top decides the target cell.
        /// </summary>
        protected internal virtual void OnMouseDown(MouseButtonEventArgs args)
        {
            if (viewElement.VisualAppointmentsContainer == null)
                return;
            startLocation = args.GetPosition(viewElement.VisualAppointmentsContainer);
            pressedAppointment = viewElement.HitTestAppointment(startLocation);
            if (pressedAppointment != null)
                grabOffset = startLocation.Y - pressedAppointment.Bounds.Top;
        }

        protected internal virtual void OnMouseMove(MouseEventArgs args)
        {
            if (viewElement.VisualAppointmentsContainer == null)
                return;
            Point point = args.GetPosition(viewElement.VisualAppointmentsContainer);
            if (!IsMoving)
            {
                if (pressedAppointment == null
                    || (Math.Abs(point.X - startLocation.X) < 3 && Math.Abs(point.Y - startLocation.Y) < 3))
                    return;
                AppointmentItem pressed = pressedAppointment;
                pressedAppointment = null;
                if (!BeginMove(pressed))
                    return;
            }
            Move(viewElement.HitTestCell(new Point(point.X, point.Y - grabOffset)));
        }

        protected internal virtual void OnMouseUp(MouseButtonEventArgs args)
        {
            pressedAppointment = null;
            if (IsMoving)
                this.EndMoveAndReleaseCapture();
        }

        protected internal virtual void OnKeyDown(KeyEventArgs args)
        {
            if (IsMoving && args.Key == Key.Escape)
                this.EndMoveAndUndoChanges();
        }

        protected internal virtual void OnMouseEnter(MouseEventArgs args)
        {
        }

        protected internal virtual void OnMouseLeave(MouseEventArgs args)
        {
        }

        protected internal virtual void OnLostCapture(MouseEventArgs args)
        {
            EndMove();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The day view area shows the copy for its timed cells and for its all-day band.
        /// </summary>
        private DayViewArea FeedbackArea
        {
            get
            {
                DayViewAllDayArea allDayArea = viewElement as DayViewAllDayArea;
                return allDayArea != null ? allDayArea.ParentDayViewElement : viewElement as DayViewArea;
            }
        }

        private void HideFeedback(AppointmentItem item, bool isUndo)
        {
            if (viewElement is MonthViewArea)
                ((MonthViewArea)viewElement).HideFeedback(item, duration, isUndo);
            else if (FeedbackArea != null)
                FeedbackArea.HideFeedback(item, duration, isUndo);
        }

        #endregion

    }
}
