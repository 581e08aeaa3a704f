using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents a single resource in <see cref="RalleLio.Silverlight.Controls.Scheduler"/> object
    /// </summary>
    public class Resource : IResource, System.ComponentModel.INotifyPropertyChanged
    {

        #region Private members

        DataTemplate header;

        PartID id;

        bool isVisible;

        string name;

        object boundField;

        object dataContext;

        StylePart style = new StylePart();

        IList<IResource> resources = new List<IResource>();

        #endregion

        #region Public members

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="background"></param>
        /// <param name="borderBrush"></param>
        /// <param name="borderThickness"></param>
        public Resource(string name, Brush background, Brush borderBrush, Thickness borderThickness)
        {
            this.Name = name;
            // This constructor writes into the default StylePart in place, so no "Style" change is
            // raised for these brush and thickness values.
            this.Style.Background = background;
            this.Style.BorderBrush = borderBrush;
            this.Style.BorderThickness = borderThickness;
            // Only this constructor builds the id from a fresh Guid; the parameterless one uses
            // PartID.NewPartID instead.
            this.id = new PartID(Guid.NewGuid());
            this.isVisible = true;
        } // Resource(...)

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id"></param>
        public Resource(PartID id)
        {
            this.id = id;
            this.isVisible = true;
            this.Name = "Resource";
        } // Resource(...)

        /// <summary>
        /// Constructor 
        /// </summary>
        public Resource()
        {
            this.id = PartID.NewPartID();
            this.isVisible = true;
            this.Name = "Resource";
        } // Resource(...)

        /// <summary>
        /// Gets or sets a value for the <see cref="BoundField"/> property        
        /// </summary>
        public object BoundField
        {
            get
            {
                return boundField;
            }
            set
            {
                // Unlike the other setters, this one raises BoundField even when the value is
                // unchanged.
                boundField = value;
                OnPropertyChanged("BoundField");
            }
        } // BoundField

        /// <summary>
        /// Gets or sets a value for a DataContext
        /// </summary>
        public object DataContext
        {
            get
            {
                return dataContext;
            }
            set
            {
                // Object != compares references here, so an equal but distinct object still counts
                // as a change and is raised.
                if (value != dataContext)
                {
                    dataContext = value;
                    OnPropertyChanged("DataContext");
                }
            }
        } // DataContext

        /// <summary>
        /// Gets or sets a value of a <see cref="DataTemplate"/> used to display 
        /// the resource header
        /// </summary>
        public DataTemplate DataTemplate
        {
            get
            {
                return header;
            }
            set
            {
                if (value != header)
                {
                    this.header = value;
                    OnPropertyChanged("HeaderTemplate");
                }
            }
        } // HeaderTemplate

        /// <summary>
        /// Gets or sets a value for the <see cref="Name"/> property
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                // Strings compare by value, so assigning an equal name raises nothing.
                if (value != this.name)
                {
                    this.name = value;
                    OnPropertyChanged("Name");
                }
            }
        } // Name

        /// <summary>
        /// Gets or sets a value to shorted the link <see cref="PartID"/>     
        /// </summary>
        public PartID Id
        {
            get
            {
                return id;
            }
            set
            {
                // Changing the id raises no PropertyChanged, so listeners are not told of it.
                id = value;
            }
        } // Id

        /// <summary>
        /// Gets or sets a value determining if the resource is visible or not
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }
            set
            {
                if (value != this.isVisible)
                {
                    this.isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        } // IsVisible

        /// <summary>
        /// Gets or sets a value for the <see cref="Style"/> property
        /// </summary>
        public StylePart Style
        {
            get
            {
                return style;
            }
            set
            {
                if (value != this.style)
                {
                    style = value;
                    OnPropertyChanged("Style");
                }
            }
        } // Style

        /// <summary>
        /// Informs the attached handlers for a property changed event
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            } // if
        } // OnPropertyChanged(...)

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region IResource Members

        public IList<IResource> Resources
        {
            get
            {
                // The list itself cannot be replaced, but its contents can be changed freely, and
                // no notification is raised for that.
                return this.resources;
            }
        }

        #endregion

        #endregion
    }
}
