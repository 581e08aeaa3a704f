/*
 * Shows the resources of a View as tabs and keeps the tab selection and the View's selected
 * resource in step. Setting View subscribes to its PropertyChanged, and resource collection or
 * property changes rebuild every tab through UpdateResources. Each tab keeps its resource in Tag,
 * which GetSelectedResource, UnSelectResources and OnSelectionChanged read back. A selection
 * change highlights the new tab and calls View.SelectResource for its resource. A click that does
 * not change the selection unselects everything.
 */
using System.ComponentModel;
using System.Windows;
namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Represents a custom tab control that is used for resource navigation
    /// </summary>
    public class ResourceNavigation : TabControl,INotifyPropertyChanged
    {
        #region VARS
        private Scheduler scheduler;
        private View view;
        /// <summary>
        /// Set by OnSelectionChanged so that OnItemClicked can tell a click that changed the
        /// selection from a click on the tab that was already selected.
        /// </summary>
        bool changingSelection = false;
        #endregion
        #region CTOR
        /// <summary>
        /// Creates a new instance of ResourceNavigator
        /// </summary>
        public ResourceNavigation()
        {
            // Makes the control pick up the default style keyed by this type rather than the base
            // TabControl style.
            DefaultStyleKey = typeof(ResourceNavigation);
        }
        #endregion
        #region PUBLIC
        /// <summary>
        /// the Scheduler container
        /// </summary>
        public Scheduler Scheduler
        {
            get
            {
                return this.scheduler;
            }
            internal set
            {
                this.scheduler = value;
            }
        }
        /// <summary>
        /// the View container
        /// </summary>
        public View View
        {
            get
            {
                return this.view;
            }
            set
            {
                if (value != this.View)
                {
                    // Unwire
                    this.Unwire();
                    // Records whether there was no previous view, because tabs are built here only
                    // on that first assignment of a non-null view.
                    bool loaded = view == null;
                    this.view = value;
                    // Wire
                    this.Wire();
                    if (view != null)
                    {
                        if (loaded)
                            UpdateResources();
                    }
                    OnPropertyChanged("View");
                }

            }
        }
        #endregion
        #region PROTECTED+INTERNAL
        /// <summary>
        /// The handler has to be removed before the field is replaced, or the old view would keep
        /// rebuilding this control's tabs.
        /// </summary>
        private void Unwire()
        {
            if (view != null)
            {
                this.view.PropertyChanged -= new PropertyChangedEventHandler(value_PropertyChanged);
            }
        }
        private void Wire()
        {
            if (view != null)
            {
                this.view.PropertyChanged += new PropertyChangedEventHandler(value_PropertyChanged);
            }
        }

        void value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two notifications trigger a rebuild; any other property name from the
            // view is ignored.
            if ((e.PropertyName == "ResourcesCollectionChanged") || (e.PropertyName == "ResourcesPropertyChanged"))
            {
                UpdateResources();
            }
        }

        /// <summary>
        /// Updates the resources.
        /// </summary>
        /// <returns></returns>
        public virtual void UpdateResources()
        {
            // Both references are needed; until Scheduler is set, nothing is cleared or built.
            if (this.View == null || this.Scheduler == null)
                return;
            this.Items.Clear();
            // The whole strip is hidden when there are no resources or resource grouping is off,
            // but the tabs are still created below.
            if (this.View.Resources.Count == 0 ||
                !this.Scheduler.IsResourceGroupingEnabled)
            {
                this.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.Visibility = Visibility.Visible;
            }
            foreach (IResource resource in this.View.Resources)
            {
                ResourceNavigationItem navItem = new ResourceNavigationItem();
                if (!resource.IsVisible)
                    navItem.Visibility = Visibility.Collapsed;
                // The resource stored in Tag is what the selection methods cast back to IResource.
                navItem.Tag = resource;
                navItem.Margin = new Thickness(3, 5, 3, 0);
                navItem.Name = resource.Id.Key.ToString();
                navItem.BorderBrush = resource.Style.BorderBrush;
                // Highlight and pressed brushes repeat the normal ones, so a tab keeps its
                // resource colours on hover and press.
                navItem.BorderBrushHighlight = resource.Style.BorderBrush;
                navItem.BorderBrushPressed = resource.Style.BorderBrush;
                navItem.Background = resource.Style.Background;
                navItem.BackgroundHighlight = resource.Style.Background;
                navItem.BackgroundPressed = resource.Style.Background;
                navItem.BorderThickness = resource.Style.BorderThickness;
                navItem.Header = resource.Name;
                navItem.HeaderTemplate = resource.DataTemplate;
                // With a header template, the header becomes the resource's DataContext, or the
                // resource itself when that is null, so the template binds to data instead of the
                // name string.
                if (navItem.HeaderTemplate != null)
                {
                    if (resource.DataContext != null)
                    {
                        navItem.DataContext = resource.DataContext;
                        navItem.Header = resource.DataContext;
                    }
                    else
                        navItem.Header = resource;
                }
                // add the navigation item
                this.Items.Add(navItem);
            }
        }
        /// <summary>
        /// Gets the selected resource.
        /// </summary>
        /// <returns></returns>
        public IResource GetSelectedResource()
        {
            // Returns null with no selection, when the selected item is not a
            // ResourceNavigationItem, or when its Tag is null or not an IResource.
            if (this.SelectedIndex < 0)
                return null;
            ResourceNavigationItem navItem = this.SelectedItem as ResourceNavigationItem;
            if (navItem != null)
            if (navItem.Tag != null)
            {
                return (navItem.Tag as IResource);
            }
            return null;
        }
        #endregion
        #region OVERRIDES
        protected override void OnItemClicked(TabItemEventArgs args)
        {
            base.OnItemClicked(args);
            // When a selection change came with this click, the flag is cleared and the new
            // selection is kept. Otherwise the click was on the current tab, so every resource is
            // unselected and the tab selection is cleared.
            if (changingSelection)
            {
                changingSelection = false;
                return;
            }
            UnSelectResources();
            this.SelectedItem = null;
        }
        /// <summary>
        /// unselects all the resources
        /// </summary>
        public void UnSelectResources()
        {
            if (this.View == null || this.Scheduler == null)
                return;
            foreach (object item in this.Items)
            {
                // A direct cast, relying on every item having been created by UpdateResources.
                ResourceNavigationItem navItem = (ResourceNavigationItem)item;
                IResource resource = navItem.Tag as IResource;
                navItem.VerticalAlignment = VerticalAlignment.Stretch;
                navItem.FontWeight = FontWeights.Normal;
                // Restore default padding
                navItem.Padding = new Thickness(6, 6, 6, 6);
                this.View.UnSelectResource(resource);
            }
        }
        /// <summary>
        /// indicates that the selection of the tabs has changed
        /// </summary>
        /// <param name="args"></param>
        protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs args)
        {
            // Without a view or scheduler, the base handler is skipped as well, so no selection
            // change is processed.
            if (this.View == null || this.Scheduler == null)
                return;
            this.changingSelection = true;
            base.OnSelectionChanged(args);
            // Every resource is unselected first, so at most the newly selected tab's resource
            // stays selected in the View.
            UnSelectResources();
            ResourceNavigationItem navItem = this.SelectedItem as ResourceNavigationItem;
            if (navItem != null)
            {

                navItem.Padding = new Thickness(8);
                navItem.FontWeight = FontWeights.Bold;
                IResource resource = navItem.Tag as IResource;
                
                    this.View.SelectResource(resource);
                
            }
        }
        #endregion

        #region PropertyChanged

        /// <summary>
        /// Indicates that the object has changed a property
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
