using System;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Specifies how an end-user can interact with an appointment; moving or resizing it, deleting it, 
    /// editing its properties or editing recurrence.
    /// </summary>
    [Flags]
    public enum Interaction
    {
        /// <summary>
        /// Appointment can be moved by a drag-and-drop operation.
        /// </summary>
        CanMove = 1,
        /// <summary>
        /// Appointment can be resized by a drag operation.
        /// </summary>
        CanResize = 2,
        /// <summary>
        /// Appointment can be deleted.
        /// </summary>
        CanDelete = 4,
        /// <summary>
        /// Appointment can be edited via the appointment form.
        /// </summary>
        CanEdit = 8,
        /// <summary>
        /// Used in a Recurring Appointment - edit/delete options for the appointment
        /// are available.
        /// </summary>
        CanRepeat = 16,
        /// <summary>
        /// Appointment can be selected.
        /// </summary>
        CanSelect = 32,
        /// <summary>
        /// Appointment can be resized and moved, deleted and edited.
        /// </summary>
        All = 63
    }
}
