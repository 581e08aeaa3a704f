/*
 * Groups RibbonGalleryItem entries under an optional header inside a RibbonGallery, and forwards
 * each child item's Checked event to the gallery found through ParentItemsControl so the gallery
 * can update its item states. Handlers are attached and detached in OnItemsChanged as items are
 * added and removed, and Dispose detaches them from any items still present. OnApplyTemplate looks
 * up the header border and items presenter from the control template, and ShowHeader toggles that
 * border's visibility. SetParentGroup can empty this group into another one, whose own
 * OnItemsChanged then takes over the event wiring.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using RalleLio.Silverlight.Utilities;


namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents groups in the RibbonGallery item
    /// </summary>
    public class RibbonGalleryGroup : HeaderedItemsControl, IDisposable
    {
        #region Fields

        /// <summary>
        /// Template part names looked up in OnApplyTemplate; the control template must use these
        /// exact names, or the matching fields stay null.
        /// </summary>
        private const string ItemsPresenterName = "ItemsHost";
        private const string HeaderBackgroundName = "HeaderBorder";

        /// <summary>
        /// Group that received this group's items in SetParentGroup; null until that call.
        /// </summary>
        internal RibbonGalleryGroup parentGroup;
        private System.Windows.Controls.ItemsControl parentItemsControl;
        /// <summary>
        /// Set in OnApplyTemplate and null before the template is applied or when the template has
        /// no part named ItemsHost.
        /// </summary>
        internal ItemsPresenter itemsPresenter;
        /// <summary>
        /// Header part whose Visibility follows ShowHeader; while null, ShowHeader changes have no
        /// visible effect.
        /// </summary>
        private Border headerBorder;

        #endregion

        #region Internal Methods

        /// <summary>
        /// Sets the parent group
        /// </summary>
        internal void SetParentGroup(RibbonGalleryGroup group)
        {
            // With a null group only the field is cleared and the items stay where they are.
            this.parentGroup = group;
            // Items are copied first because Clear below empties the collection that is being
            // read.
            List<object> items = new List<object>();
            if (this.parentGroup != null)
            {
                for (int i = 0; i < this.Items.Count; i++)
                {
                    items.Add(this.Items[i]);
                }
                // Removing the items here raises a Remove change, so this group's Checked handlers
                // are detached before the items join the parent.
                this.Items.Clear();
                foreach (object entry in items)
                {
                    RibbonGalleryItem item = entry as RibbonGalleryItem;
                    if (item != null)
                    {
                        // Each moved item keeps this group as its RibbonGalleryGroup even though
                        // it now lives in the parent's Items.
                        item.RibbonGalleryGroup = this;
                    }
                    // Adding to the parent raises the parent's Add change, which attaches the
                    // parent's Checked handler; for three items the parent gains them at its end
                    // in their original order and this group is left with none.
                    this.parentGroup.Items.Add(entry);
                }
            }
        }

        #endregion

        #region FilterItemHeaderTemplateProperty

        /// <summary>
        /// Header template and content for a filter entry; both default to null and nothing in this
        /// class reads them.
        /// </summary>
        public static readonly DependencyProperty FilterItemHeaderTemplateProperty =
            DependencyProperty.Register("FilterItemHeaderTemplate", typeof(DataTemplate),
            typeof(RibbonGalleryGroup), new PropertyMetadata(null));

        [Browsable(false)]
        public DataTemplate FilterItemHeaderTemplate
        {
            get { return (DataTemplate)GetValue(FilterItemHeaderTemplateProperty); }
            set { SetValue(FilterItemHeaderTemplateProperty, value); }
        }
        #endregion

        #region FilterItemHeader

        public static readonly DependencyProperty FilterItemHeaderProperty =
            DependencyProperty.Register("FilterItemHeader", typeof(object),
            typeof(RibbonGalleryGroup), new PropertyMetadata(null));

        [Browsable(false)]
        public object FilterItemHeader
        {
            get { return (object)GetValue(FilterItemHeaderProperty); }
            set { SetValue(FilterItemHeaderProperty, value); }
        }
        #endregion

        #region HeaderProperty section

        /// <summary>
        /// Identifies the "ShowHeader" dependency property and provides information about it's registration.
        /// </summary>
        public static readonly DependencyProperty ShowHeaderProperty = DependencyProperty.Register(
            "ShowHeader",
            typeof(bool),
            typeof(RibbonGalleryGroup),
            new PropertyMetadata(false, new PropertyChangedCallback(OnShowHeaderPropertyChanged)));

        /// <summary>
        /// Gets or sets a value indicating whether to show the header.
        /// </summary>
        [Category("Appearance")]
        [Description("Gets or sets a value indicating whether to show the header.")]
        public virtual bool ShowHeader
        {
            get { return (bool)GetValue(ShowHeaderProperty); }
            set { SetValue(ShowHeaderProperty, value); }
        }

        /// <summary>
        /// The default brushes, thickness and corner radius are single instances in the metadata,
        /// shared by every group that does not set its own value.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register(
            "HeaderBackground",
            typeof(Brush),
            typeof(RibbonGalleryGroup),
            new PropertyMetadata(new SolidColorBrush(Colors.White)));

        [Category("Appearance")]
        public virtual System.Windows.Media.Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }

        public static readonly DependencyProperty HeaderBorderBrushProperty = DependencyProperty.Register(
            "HeaderBorderBrush",
            typeof(Brush),
            typeof(RibbonGalleryGroup),
            new PropertyMetadata(new SolidColorBrush(Colors.Black)));

        [Category("Appearance")]
        public virtual System.Windows.Media.Brush HeaderBorderBrush
        {
            get { return (Brush)GetValue(HeaderBorderBrushProperty); }
            set { SetValue(HeaderBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty HeaderBorderThicknessProperty = DependencyProperty.Register(
            "HeaderBorderThickness",
            typeof(Thickness),
            typeof(RibbonGalleryGroup),
            new PropertyMetadata(new Thickness(1)));

        [Category("Appearance")]
        public virtual Thickness HeaderBorderThickness
        {
            get { return (Thickness)GetValue(HeaderBorderThicknessProperty); }
            set { SetValue(HeaderBorderThicknessProperty, value); }
        }

        public static readonly DependencyProperty HeaderBorderCornerRadiusProperty = DependencyProperty.Register(
            "HeaderBorderCornerRadius",
            typeof(CornerRadius),
            typeof(RibbonGalleryGroup),
            new PropertyMetadata(new CornerRadius(1)));

        [Category("Appearance")]
        public virtual CornerRadius HeaderBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(HeaderBorderCornerRadiusProperty); }
            set { SetValue(HeaderBorderCornerRadiusProperty, value); }
        }

        /// <summary>
        /// ShowHeaderPropertyChanged PropertyChanged Callback
        /// </summary>
        private static void OnShowHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Callbacks only run when the value actually changes; objects of other types are
            // ignored.
            RibbonGalleryGroup mySender = d as RibbonGalleryGroup;
            if (mySender != null)
            {
                mySender.UpdateHeaderVisibility();
            }
        }

        private void UpdateHeaderVisibility()
        {
            // Called before the template is applied, the header part is not yet known;
            // OnApplyTemplate calls this again so the current value still takes effect.
            if (this.headerBorder == null)
            {
                return;
            }
            // ShowHeader defaults to false, so the header is collapsed unless a value of true is
            // set.
            if (this.ShowHeader)
            {
                this.headerBorder.Visibility = Visibility.Visible;
            }
            else
            {
                this.headerBorder.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates new instance of the RibbonGalleryGroup class
        /// </summary>
        public RibbonGalleryGroup()
        {
            // Tells the framework to pick the default style keyed on this type from the theme.
            this.DefaultStyleKey = typeof(RibbonGalleryGroup);

            // The helper is created once per instance and used when preparing item containers.
            this.ItemsControlHelper = new ItemsControlHelper(this);
        }

        #endregion

        #region Properties

        internal ItemsControlHelper ItemsControlHelper
        {
            get;
            private set;
        }

        #endregion

        #region Overriden Methods

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            
            // Only Add and Remove actions change handler subscriptions; removing a delegate built
            // from the same target and method matches the one attached earlier.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null)
                {
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        RibbonGalleryItem item = e.OldItems[i] as RibbonGalleryItem;
                        if (item != null)
                        {
                            item.Checked -= new EventHandler(item_Checked);
                        }
                    }
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                // Only items that are themselves RibbonGalleryItem get the handler; plain data
                // items wrapped in generated containers are not subscribed here.
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    RibbonGalleryItem item = e.NewItems[i] as RibbonGalleryItem;
                    if (item != null)
                    {
                        item.Checked += new EventHandler(item_Checked);
                    }
                }
            }
        }

        #endregion

        internal System.Windows.Controls.ItemsControl ParentItemsControl
        {
            get { return parentItemsControl; }
            set
            {
                // Assigning the same reference again leaves the field untouched.
                if (parentItemsControl == value) return;
                parentItemsControl = value;
            }
        }

        /// <summary>
        /// Gets the parent RibbonGallery
        /// </summary>
        public RibbonGallery RibbonGallery
        {
            get
            {
                // The local named parentGroup is this group, not the parentGroup field, so the
                // result comes from ParentItemsControl and is null when that is unset or is not a
                // RibbonGallery.
                RibbonGalleryGroup parentGroup = this;
                RibbonGallery galleryContainer = parentGroup.ParentItemsControl as RibbonGallery;
                if (galleryContainer != null)
                {
                    return galleryContainer;
                }
                return null;
            }
        }

        private void item_Checked(object sender, EventArgs e)
        {
            // A check that happens while the group is not attached to a RibbonGallery is ignored.
            if (this.RibbonGallery != null)
            {
                RibbonGalleryItem item = sender as RibbonGalleryItem;
                // The sender is passed through the as cast, so a sender of another type reaches
                // the gallery as null.
                this.RibbonGallery.UpdateGalleryItemStates(item);
            }
        }

        /// <summary>
        /// Gets all RibbonGalleryItems within the group
        /// </summary>
        public List<RibbonGalleryItem> GetRibbonGalleryItems()
        {
            List<RibbonGalleryItem> childs = new List<RibbonGalleryItem>();
            for (int i = 0; i < this.Items.Count; i++)
            {
                // An entry that is not an item itself is looked up through its generated
                // container; entries whose container has not been generated are left out, so the
                // list can be shorter than Items.
                RibbonGalleryItem item = this.Items[i] as RibbonGalleryItem;
                if (item == null)
                {
                    item = this.ItemContainerGenerator.ContainerFromIndex(i) as RibbonGalleryItem;
                }
                if (item != null)
                {
                    childs.Add(item);
                }
            }
            return childs;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Either part may be missing from a custom template, in which case the field is null.
            this.itemsPresenter = this.GetTemplateChild(ItemsPresenterName) as ItemsPresenter;
            this.headerBorder = this.GetTemplateChild(HeaderBackgroundName) as Border;
            // Applies a ShowHeader value that was set before the template existed.
            this.UpdateHeaderVisibility();
        }

        #region IsInPopupProperty

        /// <summary>
        /// Defaults to true; the setter is internal, so only code in this assembly can change it,
        /// and each change raises IsInPopupChanged.
        /// </summary>
        public static readonly DependencyProperty IsInPopupProperty =
            DependencyProperty.Register("IsInPopup", typeof(bool), typeof(RibbonGalleryGroup), new PropertyMetadata(true, new PropertyChangedCallback(OnIsInPopupPropertyChanged)));

        [Category("Behavior")]
        [Description("Gets or sets a value indicating whether the RibbonGallery is expanded.")]
        public virtual bool IsInPopup
        {
            get { return (bool)GetValue(IsInPopupProperty); }
            internal set { SetValue(IsInPopupProperty, value); }
        }

        #region IsInPopupChanged event

        [Category("Action")]
        public event EventHandler IsInPopupChanged;

        protected virtual void OnIsInPopupChanged()
        {
            // The handler is read again for the call, so a handler removed between the check and
            // the call leaves null to be invoked.
            if (this.IsInPopupChanged != null)
                IsInPopupChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// IsInPopupPropertyChanged PropertyChanged Callback
        /// </summary>
        private static void OnIsInPopupPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonGalleryGroup mySender = d as RibbonGalleryGroup;
            if (mySender != null)
            {
                mySender.OnIsInPopupChanged();
            }
        }
        #endregion

        #endregion

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // A RibbonGalleryItem is displayed directly; any other item gets a new
            // RibbonGalleryItem as its container.
            return (item is RibbonGalleryItem);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RibbonGalleryItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // The item container style is handed to the helper before the base preparation runs.
            ItemsControlHelper.PrepareContainerForItemOverride(element, this.ItemContainerStyle);
            base.PrepareContainerForItemOverride(element, item);
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
        }

        public void Dispose()
        {
            // Only entries that are RibbonGalleryItem themselves are detached, matching the
            // entries OnItemsChanged subscribed; the items remain in the collection.
            for (int i = 0; i < this.Items.Count; i++)
            {
                RibbonGalleryItem item = this.Items[i] as RibbonGalleryItem;
                if (item != null)
                {
                    item.Checked -= new EventHandler(item_Checked);
                }
            }
        }
    }
}
