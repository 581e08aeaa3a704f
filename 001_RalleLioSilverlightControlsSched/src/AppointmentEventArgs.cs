using System;
using System.ComponentModel;

namespace RalleLio.Silverlight.Controls.Scheduler
{
  /// <summary>
  /// Event data that carries a resource.
  /// </summary>
  public class ResourceEventArgs : EventArgs
  {
    public ResourceEventArgs( IResource resource )
    {
      // The resource is stored as passed, even when null.
      this.Resource = resource;
    }

    /// <summary>
    /// Gets or sets the resource.
    /// </summary>
    /// <value>The resource.</value>
    public IResource Resource
    {
      get;
      set;
    }
  }

  /// <summary>
  /// Event data that carries an appointment.
  /// </summary>
  public class AppointmentEventArgs : EventArgs
  {
    public AppointmentEventArgs( IAppointment appointment )
    {
      // The appointment is stored as passed, even when null. Handlers may replace it through the
      // public setter.
      this.Appointment = appointment;
    }

    public IAppointment Appointment
    {
      get;
      set;
    }
  }

  /// <summary>
  /// Event data for an edit of an appointment.
  /// </summary>
  public class AppointmentEditEventArgs : AppointmentEventArgs
  {
    /// <summary>
    /// Action is left at the default value of EditAction.
    /// </summary>
    public AppointmentEditEventArgs( IAppointment appointment ) : base( appointment )
    {

    }

    public AppointmentEditEventArgs( IAppointment appointment, EditAction action ) : base ( appointment )
    {
      this.Action = action;
    }

    public EditAction Action
    {
      get;
      // Only code inside this assembly can change Action after construction.
      internal set;
    }
  }

  /// <summary>
  /// Cancelable event data that carries an appointment.
  /// </summary>
  public class AppointmentCancelEventArgs : CancelEventArgs
  {
    /// <summary>
    /// Cancel starts false. Handlers set it to stop the pending action.
    /// </summary>
    public AppointmentCancelEventArgs( IAppointment appointment ) : base()
    {
      this.Appointment = appointment;
    }

    public IAppointment Appointment
    {
      get;
      set;
    }
  }

  /// <summary>
  /// Cancelable event data for an edit of an appointment.
  /// </summary>
  public class AppointmentEditCancelEventArgs : AppointmentCancelEventArgs
  {
    /// <summary>
    /// Action is left at the default value of EditAction.
    /// </summary>
    public AppointmentEditCancelEventArgs( IAppointment appointment ) : base( appointment )
    {

    }
   
    public AppointmentEditCancelEventArgs( IAppointment appointment, EditAction action ) : base ( appointment )
    {
      this.Action = action;
    }

    public EditAction Action
    {
      get;
      internal set;
    }
  }
}
