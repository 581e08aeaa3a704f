using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Base for view elements. It routes mouse and key input to the resize and move interactions.
    /// Hit testing, navigation, rendering and selection are virtual and do nothing by default,
    /// returning null, false or 0.
    /// </summary>
    public class SchedulerViewElement : Control, ISchedulerElement
    {
        protected Scheduler scheduler;
        protected View view;

        /// <summary>
        /// Gets the Appointment visual item which is selected
        /// </summary>
        /// <returns></returns>
        public virtual IAppointment GetSelectedAppointment()
        {
            return null;
        }

        /// <summary>
        /// Determines if the specified cell is selected
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        public bool IsSelected(SchedulerCell cell)
        {
            return cell.IsSelected;
        }

        /// <summary>
        /// Determines if this cell is a part of its ViewElement.Cells
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        public bool ContainsCell(SchedulerCell cell)
        {
            return this.cells.Contains(cell);
        }


        /// <summary>
        /// Renders the view element
        /// </summary>
        public virtual void Render()
        {

        }

        /// <summary>
        /// Gets all the selected Cells in this ViewElement
        /// </summary>
        public SchedulerCell[] SelectedCells
        {
            get { return this.selectedCells.ToArray(); }
        }


        protected internal Panel visualAppointmentsContainer;
        protected internal bool isSelecting;

        protected List<AppointmentItem> appointments = new List<AppointmentItem>();
        protected ResizeInteraction resizeInteraction;
        protected MoveInteraction moveInteraction;
        protected bool isLayoutSuspended = false;
        protected List<SchedulerCell> cells;
        protected List<SchedulerCell> selectedCells;


        /// <summary>
        /// The interactions are created here. The other constructor chains to this one, so every
        /// instance has them.
        /// </summary>
        public SchedulerViewElement()
        {
            this.resizeInteraction = new ResizeInteraction(this);
            this.moveInteraction = new MoveInteraction(this);
            this.selectedCells = new List<SchedulerCell>();
        }

        /// <param name="scheduler"></param>
        /// <param name="view"></param>
        public SchedulerViewElement(Scheduler scheduler, View view)
            : this()
        {
            this.scheduler = scheduler;
            this.view = view;
            this.selectedCells = new List<SchedulerCell>();
        }




        #region Public Poperties

        /// <summary>
        /// Gets the visual appointments of this view element
        /// </summary>
        public List<AppointmentItem> VisualAppointments
        {
            get
            {
                return appointments;
            }
        }


        #region Compatibility With Old Scheduler

        public virtual void RefreshAppointmentsPresenter()
        {
            
        }

        public Panel VisualAppointmentsContainer
        {
            get { return visualAppointmentsContainer; }
        }


        #endregion

        #region Methods


        /// <summary>
        /// Clears the appointments selection
        /// </summary>
        public virtual void ClearAppointmentsSelection()
        {
        }


        /// <param name="appointment"></param>
        public virtual void SelectAppointment(IAppointment appointment)
        {
        }


        /// <summary>
        /// Gets the main resize interaction object
        /// </summary>
        public virtual ResizeInteraction ResizeInteraction
        {
            get
            {
                return resizeInteraction;
            }
        }

        /// <summary>
        /// Gets the main move interaction object.
        /// </summary>
        public virtual MoveInteraction MoveInteraction
        {
            get
            {
                return moveInteraction;
            }
        }

        #endregion



        /// <summary>
        /// Called when element needs to perform a hit test for a cell on
        /// the specified location
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public virtual SchedulerCell HitTestCell(System.Windows.Point point)
        {
            return null;
        }


        public virtual AppointmentItem HitTestAppointment(Point point)
        {
            return null;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// The base handler runs before the interactions, unlike the other input handlers below.
        /// Resize gets the press first unless a move is under way. IsResizing is read after the
        /// resize call, so a press that starts a resize is not also passed to move.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            if (!this.MoveInteraction.IsMoving)
                this.ResizeInteraction.OnMouseDown(e);

            if (!this.ResizeInteraction.IsResizing)
                this.MoveInteraction.OnMouseDown(e);
        }

        /// <summary>
        /// Both interactions are told about lost capture whatever their state, so neither is left
        /// mid-operation.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            this.ResizeInteraction.OnLostCapture(e);
            this.MoveInteraction.OnLostCapture(e);

            base.OnLostMouseCapture(e);
        }

        /// <summary>
        /// This uses the same gating as the button press, so only one interaction acts on an event
        /// while the other is active. The base handler runs after them.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!this.MoveInteraction.IsMoving)
                this.ResizeInteraction.OnMouseMove(e);

            if (!this.ResizeInteraction.IsResizing)
                this.MoveInteraction.OnMouseMove(e);

            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            if (!this.MoveInteraction.IsMoving)
                this.ResizeInteraction.OnMouseLeave(e);

            if (!this.ResizeInteraction.IsResizing)
                this.MoveInteraction.OnMouseLeave(e);

            base.OnMouseLeave(e);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            if (!this.MoveInteraction.IsMoving)
                this.ResizeInteraction.OnMouseEnter(e);

            if (!this.ResizeInteraction.IsResizing)
                this.MoveInteraction.OnMouseEnter(e);

            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!this.MoveInteraction.IsMoving)
                this.ResizeInteraction.OnMouseUp(e);

            if (!this.ResizeInteraction.IsResizing)
                this.MoveInteraction.OnMouseUp(e);

            base.OnMouseLeftButtonUp(e);
        }


        /// <summary>
        /// Keys follow the same rule, so an active move or resize takes the keys without the other
        /// interaction reacting.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (!this.MoveInteraction.IsMoving)
                this.ResizeInteraction.OnKeyDown(e);

            if (!this.ResizeInteraction.IsResizing)
                this.MoveInteraction.OnKeyDown(e);

            base.OnKeyDown(e);
        }

        #endregion



        public virtual void UpdateVisualAppointments()
        {
        }

        /// <param name="shouldRecreate"></param>
        public virtual void UpdateAppointments(bool shouldRecreate)
        {
        }


        /// <summary>
        /// True only when fast navigation is enabled and the scheduler is navigating at that
        /// moment.
        /// </summary>
        internal bool IsFastNavigating
        {
            get
            {
                if (!this.Scheduler.EnableFastNavigation)
                {
                    return false;
                }

                return this.Scheduler.IsNavigating;
            }
        }

        /// <summary>
        /// Navigates the cells from right to left.
        /// Returns true when the scheduler should bring the item in view
        /// </summary>
        /// <param name="cell">The currently selected cell</param>
        /// <returns></returns>
        public virtual bool NavigateLeft(SchedulerCell cell)
        {
            return false;
        }

        /// <summary>
        /// Navigates the cells from left to right.
        /// Returns true when the scheduler should bring the item in view
        /// </summary>
        /// <param name="cell">The currently selected cell</param>
        /// <returns></returns>
        public virtual bool NavigateRight(SchedulerCell cell)
        {
            return false;
        }

        /// <summary>
        /// Navigates the cells from bottom to top.
        /// Returns true when the scheduler should bring the item in view
        /// </summary>
        /// <param name="cell">The currently selected cell</param>
        /// <returns></returns>
        public virtual bool NavigateUp(SchedulerCell cell)
        {
            return false;
        }

        /// <summary>
        /// Navigates the cells from top to bottom.
        /// Returns true when the scheduler should bring the item in view
        /// </summary>
        /// <param name="cell">The currently selected cell</param>
        /// <returns></returns>
        public virtual bool NavigateDown(SchedulerCell cell)
        {
            return false;
        }

        #region Implementatin og ISchdeulerElement

        /// <summary>
        /// Gets the scheduler
        /// </summary>
        public virtual Scheduler Scheduler
        {
            get { return scheduler; }
            // Only the assembly can change the scheduler. Unlike View, no change notification is
            // raised.
            internal set
            {
                if (value != scheduler)
                {
                    scheduler = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the view for this ViewElement
        /// </summary>
        public virtual View View
        {
            get
            {
                return view;
            }
            set
            {
                // PropertyChanged is raised only when the view really changes, so setting the same
                // view again is silent.
                if (value != this.View)
                {
                    view = value;
                    
                    OnPropertyChanged("View");
                }
            }
        }

        #endregion



        public virtual bool IsSelecting
        {
            get { return isSelecting; }
        }

        /// <param name="rowIndex"></param>
        /// <param name="rowHeight"></param>
        internal virtual void SetRowHeight(int rowIndex, double rowHeight)
        {
        }

        /// <param name="rowIndex"></param>
        /// <returns></returns>
        public virtual double GetRowHeight(int rowIndex)
        {
            return 0;
        }

        /// <param name="columnIndex"></param>
        /// <param name="columnWidth"></param>
        internal virtual void SetColumnWidth(int columnIndex, double columnWidth)
        {
        }

        /// <param name="columnIndex"></param>
        /// <returns></returns>
        public virtual double GetColumnWidth(int columnIndex)
        {
            return 0;
        }

        protected internal virtual void SetAppointmentDefaultBounds(AppointmentItem item)
        {
        }


        /// <param name="cell"></param>
        public virtual bool UnSelectCell(SchedulerCell cell)
        {
            return false;
        }

        /// <param name="cell"></param>
        public virtual bool SelectCell(SchedulerCell cell)
        {
            return false;
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// The class raises this but does not declare INotifyPropertyChanged itself. Whether
        /// binding sees it depends on ISchedulerElement.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when one of the properties is set
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this,
                    new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
