/*
 * Base for scheduler views: it holds a date range starting at From, copies the parent scheduler's
 * visible resources and matching appointments into its own collections, and tracks which resources
 * are selected. Setting From or changing the resource selection calls Update, which rebuilds
 * Appointments through UpdateView and then raises PropertyChanged so listeners can redraw. Render
 * hands drawing over to the scheduler's view element. Subclasses supply ViewMode and may override
 * To, TimeslotMinutes and the navigation methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace RalleLio.Silverlight.Controls.Scheduler
{
	public abstract class View : INotifyPropertyChanged
	{
		protected DateTime from;
		protected DateTime to;

		// Summary:
		//     Gets parent scheduler.
		protected Scheduler scheduler;

        private SchedulerAppointmentCollection appointments;
		private ObservableCollection<IResource> resources;
		private ObservableCollection<IResource> selectedResources;

		public View(Scheduler scheduler)
			: this(scheduler, DateTime.Now.Date)
		{
		}
		
		/// <summary>
		/// Assigning From here goes through the setter, which calls Update. When the start date
		/// differs from the default DateTime this rebuilds Appointments at once, or returns early
		/// if scheduler is null.
		/// </summary>
		public View(Scheduler scheduler, DateTime startDate)
		{
			this.scheduler = scheduler;
			this.appointments = new SchedulerAppointmentCollection();
			this.resources = new ObservableCollection<IResource>();
			this.selectedResources = new ObservableCollection<IResource>();
			this.From = startDate;
		}
		
		public abstract ViewMode ViewMode
		{
			get;
		}

		public virtual int TimeslotMinutes
		{
			get
			{
				return 60;
			}
		}
		
		/// <summary>
		/// Selection is recursive: children are selected before their parent, each inserted at
		/// index 0, so the parent ends up first. For a parent P with children A and B the list
		/// becomes [P, B, A]. A resource is skipped if it is already selected or is not in this
		/// view's Resources, and a null argument clears the whole selection.
		/// </summary>
		private bool InternalSelectResource(IResource resource)
		{
			if (resource == null)
			{
				this.ClearResourcesSelection();
				return false;
			}
			
			if (this.selectedResources.Contains(resource))
			{
				return false;
			}
			
			if (!this.resources.Contains(resource))
			{
				return false;
			}
			if (resource.Resources.Count > 0)
			{
				foreach (IResource childResource in resource.Resources)
				{
					this.InternalSelectResource(childResource);
				}
			}
			
			this.selectedResources.Insert(0, resource);
			return true;			
		}
		
		/// <summary>
		/// A null argument clears the selection but returns false, so in that case
		/// selectedResources changes without Update being called or ResourceSelectionChanged being
		/// raised.
		/// </summary>
		public void SelectResource(IResource resource)
		{
			if (!this.InternalSelectResource(resource))
			{
				return;
			}
			
			this.Update(NotifyCollectionChangedAction.Reset);
			
			this.OnPropertyChanged("ResourceSelectionChanged");
		}
		
		public void ClearResourcesSelection()
		{
			this.selectedResources.Clear();
		}
		
		/// <summary>
		/// Children are deselected through the public UnSelectResource, so each child that was
		/// selected triggers its own Update and notification before the parent's.
		/// </summary>
		private bool InternalUnSelectResource(IResource resource)
		{
			if (resource == null)
			{
				this.selectedResources.Clear();
				return false;
			}
			
			if (!this.selectedResources.Contains(resource))
			{
				return false;
			}
			
			this.selectedResources.Remove(resource);
			
			foreach (IResource childResource in resource.Resources)
			{
				this.UnSelectResource(childResource);
			}			
			
			return true;
		}
		
		public void UnSelectResource(IResource resource)
		{
			if (!this.InternalUnSelectResource(resource))
			{
				return;
			}
			this.Update(NotifyCollectionChangedAction.Reset);
			this.OnPropertyChanged("ResourceSelectionChanged");
		}
		
		/// <summary>
		/// The resource most recently passed to SelectResource sits at index 0, because selection
		/// inserts at the front.
		/// </summary>
		public IResource SelectedResource
		{
			get
			{
				if (this.selectedResources.Count > 0)
				{
					return this.selectedResources[0];
				}
				return null;
			}
		}
		
		public void Render()
		{
			if (DesignerProperties.IsInDesignTool)
			{
				return;
			}
			if (this.scheduler == null || scheduler.ViewElement == null)
			{
				return;
			}
			if (this.scheduler.ViewElement != null)
			{
				this.scheduler.ViewElement.Render();
			}
		}
		
		/// <summary>
		/// Returns null rather than an empty array when nothing is selected; otherwise it returns a
		/// new array, so callers cannot change the selection through it.
		/// </summary>
		public IResource[] SelectedResources
		{
			get
			{
				if (this.selectedResources.Count == 0) return null;

				IResource[] resources = new IResource[selectedResources.Count];
				this.selectedResources.CopyTo(resources, 0);
				return resources;
			}
		}
		
		public ObservableCollection<IResource> Resources
		{
			get
			{
				return this.resources;
			}
		}
		
		public SchedulerAppointmentCollection Appointments
		{
			get
			{
				return this.appointments;
			}
		}
		
		public virtual DateTime From
		{
			get
			{
				return this.from;
			}
			set
			{
				if (value != this.From)
				{
					this.from = value;
					this.OnPropertyChanged("From");
				}
			}
		}
		
		public virtual DateTime To
		{
			get
			{
				return this.to;				
			}
		}
		
		/// <summary>
		/// An appointment passes if it overlaps the view, or, when it is recurring, if it has an
		/// occurrence between From and To or an exception that overlaps the view. Invisible
		/// non-recurring appointments fail. When resources are selected, a passing appointment must
		/// also carry the Id of at least one of them, and appointments without resource ids are
		/// then rejected.
		/// </summary>
		protected virtual bool IsValidAppointment(IAppointment appointment)
		{
			DateTimePeriod period = new DateTimePeriod(appointment.From, appointment.To);
			// The view range ends one second before To, so the instant To itself is left out of
			// the overlap test. For From 08:00 and To 09:00 the tested range is 08:00:00 to
			// 08:59:59.
			DateTimePeriod viewPeriod = new DateTimePeriod(this.From, this.To.AddSeconds(-1));
			bool allow = false;

			if (appointment.RecurrencePattern != null)
			{ 
				IEnumerable<IAppointment> list = RecurrentAppointmentsList.GetOccurrences(appointment, this.From, this.To);
				foreach (IAppointment inst in list)
				{
					allow = true;
					break;
				}

				foreach (IAppointment exception in appointment.Exceptions)
				{
					DateTimePeriod exceptionPeriod = new DateTimePeriod(exception.From, exception.To);
					bool isInterSecting = exceptionPeriod.IsIntersecting(viewPeriod);
					if (isInterSecting)
					{
						allow = true;
						break;
					}
				}
			}

			if (period.IsIntersecting(viewPeriod))
			{
				allow = true;
			}
			
			// This check applies only to non-recurring appointments; a recurring one stays allowed
			// whatever its own IsVisible says.
			if (!appointment.IsVisible && appointment.RecurrencePattern == null)
			{
				allow = false;
			}

			if (selectedResources.Count > 0)
			{
				if (appointment.ResourceIds.Count > 0)
				{
					foreach (IResource resource in this.selectedResources)
					{
						if (appointment.ResourceIds.Contains(resource.Id))
						{
							if (allow)
							{
								return true;
							}
						}
					}
				}

				return false;
			}
			else
			{
				return allow;
			}
		}
		
		public virtual void NavigateBack()
		{

		}
		
		public virtual void NavigateForward()
		{

		}
		
		public virtual void NavigateBack(int step)
		{

		}
		
		public virtual void NavigateForward(int step)
		{

		}
		
		/// <summary>
		/// The view's Resources are rebuilt for any action, but only the four listed actions raise
		/// ResourcesCollectionChanged.
		/// </summary>
		public virtual void UpdateResources(NotifyCollectionChangedAction action)
		{
			if (this.scheduler == null)
			{
				return;
			}
			this.UpdateViewResources();
			switch (action)
			{
				case NotifyCollectionChangedAction.Add:
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Reset:
					this.OnPropertyChanged("ResourcesCollectionChanged");
					break;
			}
		}
		
		internal void UpdateViewResources()
		{
			this.resources.Clear();
			// Only resources with IsVisible set are copied, and selectedResources is left
			// unchanged.
			foreach (IResource resource in scheduler.Resources)
			{
				if (resource.IsVisible)
				{
					this.resources.Add(resource);
				}
			}
		}
		
		/// <summary>
		/// Appointments are rebuilt for any action, but only the four listed actions raise
		/// CollectionChanged.
		/// </summary>
		public virtual void Update(NotifyCollectionChangedAction action)
		{
			if (this.scheduler == null)
			{
				return;
			}
			this.UpdateView();
			switch (action)
			{
				case NotifyCollectionChangedAction.Add:
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Reset:
					this.OnPropertyChanged("CollectionChanged");
					break;
			}
		}
		
		/// <summary>
		/// Recurring appointments are never added themselves. They are replaced by their
		/// occurrences between From and To, plus each exception that passes IsValidAppointment on
		/// its own.
		/// </summary>
		internal void UpdateView()
		{
			this.appointments.Clear();
			foreach (IAppointment appointment in scheduler.Appointments)
			{
				bool validAppointment = this.IsValidAppointment(appointment);
				if (validAppointment)
				{
					if (appointment.RecurrencePattern != null)
					{
						IEnumerable<IAppointment> list = RecurrentAppointmentsList.GetOccurrences(appointment, this.From, this.To);
						foreach (IAppointment appointmentInstance in list)
						{
							appointments.Add(appointmentInstance);
						}
						if (appointment.Exceptions.Count > 0)
						{
							foreach (IAppointment exception in appointment.Exceptions)
							{
								bool validException = this.IsValidAppointment(exception);
								if (validException)
								{
									appointments.Add(exception);
								}
							}
						}
					}
					else
					{
						appointments.Add(appointment);
					}
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A change to From first rebuilds the appointments through Update, so subscribers to From
        /// already see the new Appointments. Update in turn raises CollectionChanged through this
        /// same method.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {

            if (propertyName == "From")
            {
                this.Update(NotifyCollectionChangedAction.Reset);
            }
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
