/*
 * Implements a drop-down color picker: a toggle button shows the current color, and the popup
 * holds a vertical stack of Palette panels, while a reset button is exposed through
 * DefaultHeaderContent. When a palette's selection changes, its color is copied into
 * SelectedColor. The SelectedColor callback then clears the other palettes, rebuilds the toggle
 * content, raises SelectionChanged and closes the drop-down. RefreshView rebuilds the popup
 * content and is driven by appearance properties, palette-collection changes, size changes and
 * OnApplyTemplate, which must run first so the template parts exist. Mouse, toggle-button and
 * drop-down events update a few shared flags and then call ChangeVisualState, and
 * CalculatePopupBounds sizes and places the popup inside the plug-in host, correcting for zoom.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a control that allows the user to pick a color from a popup control.
    /// </summary>
    [Description("Represents a control that allows the user to pick a color from a popup control.")]
    public class ColorPicker : PopupBase
    {
        /// <summary>
        /// Template part names looked up in OnApplyTemplate through GetTemplateChild; if a template
        /// lacks a part, the matching field stays null and the code that uses it is skipped by its
        /// null checks.
        /// </summary>
        private const string ButtonName = "Button";
        private const string ContentPresenterBorderName = "ContentPresenterBorder";
        private const string ContentPresenterName = "ContentPresenter";
        private const string LayoutName = "Layout";

        /// <summary>
        /// Set when the inner toggle button reports a press; on release it tells
        /// toggleButton_ButtonStateChanged that this press also owns isPressed and must clear it.
        /// </summary>
        private bool isTogglePressed;
        /// <summary>
        /// Plain field rather than a dependency property, so changing it triggers no refresh; while
        /// true, ApplyToggleButtonContent returns at once and ToggleButtonContent keeps whatever
        /// the caller put there.
        /// </summary>
        private bool useCustomDisplayMode;
        /// <summary>
        /// Captured from the content presenter's template-supplied content when the template is
        /// applied.
        /// </summary>
        private FrameworkElement emptyContent;
        private ContentPresenter contentPresenter;
        private FrameworkElement contentPresenterBorder;
        private ToggleButton toggleButton;
        /// <summary>
        /// Control-level pressed flag set by the control's own mouse handlers and checked events;
        /// ChangeVisualState treats it like the toggle's IsPressed or an open drop-down.
        /// </summary>
        private bool isPressed;
        private Grid layout;
        /// <summary>
        /// Stamped each time closing is requested in OnIsDropDownOpenChanged; OnMouseLeftButtonUp
        /// ignores a release within 200 ms of it, so the same click that closed the popup does not
        /// reopen it.
        /// </summary>
        private DateTime closedDateTime;
        /// <summary>
        /// True from a left-button press on the control or its toggle until release; it lets
        /// OnMouseEnter and OnMouseMove restore isPressed when the pointer comes back while still
        /// held.
        /// </summary>
        private bool isMouseDown;
        /// <summary>
        /// Reference to the header RefreshView last built itself, compared by reference so a later
        /// refresh can tell its own header apart from content a caller supplied.
        /// </summary>
        private object builtInHeader;
        /// <summary>
        /// Pointer-inside flag kept by OnMouseEnter, OnMouseMove and OnMouseLeave; it selects the
        /// MouseOver state in ChangeVisualState.
        /// </summary>
        private bool isMouseOvered;
        private bool isPartMouseOvered;
        private Border be;

        #region Public Properties/Events

        /// <summary>
        /// Define a custom event that is fired when the selection in <see cref="RalleLio.Silverlight.Controls.ColorPicker"/> control changes.
        /// </summary>
        [Category("Action")]
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Identifies the SelectedColor dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPicker), new PropertyMetadata(Color.FromArgb(255, 0, 0, 0), OnSelectedColorPropertyChanged));

        /// <summary>
        /// Runs only when the stored color actually changes, since dependency-property callbacks do
        /// not fire for an equal value; picking the color that is already selected therefore
        /// neither raises SelectionChanged nor closes the drop-down through this path.
        /// </summary>
        private static void OnSelectedColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = d as ColorPicker;

            if (cp != null)
            {
                // Each palette whose own selection differs from the new color loses its highlight,
                // so after a pick only the palette holding that color stays marked; with two
                // palettes, choosing in the first clears the second.
                foreach (Palette panel in cp.Palettes)
                {
                    if (!panel.SelectedColor.Equals(cp.SelectedColor))
                    {
                        panel.ClearSelection();
                    }
                }

                // The toggle display is rebuilt before the event is raised, so SelectionChanged
                // handlers already find the new color shown.
                cp.ApplyToggleButtonContent();

                cp.OnSelectionChanged();

                // Closing here covers programmatic sets as well as palette clicks: assigning
                // SelectedColor from code also closes an open drop-down.
                cp.IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// Gets or sets if the custom display mode should be used when the color picker shows the selected color.
        /// </summary>
        public bool UseCustomDisplayMode
        {
            // Read by ApplyToggleButtonContent at each rebuild; setting it does not itself redraw
            // anything.
            get { return this.useCustomDisplayMode; }
            set { this.useCustomDisplayMode = value; }
        }
        


        /// <summary>
        /// Identifies the <see cref="ColorPicker.DisplayMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register("DisplayMode", typeof(ColorPickerDisplayMode), typeof(ColorPicker), new PropertyMetadata(ColorPickerDisplayMode.Default, OnColorPickerDisplayModePropertyChanged));

        /// <summary>
        /// A new display mode triggers a full RefreshView, which ends by calling
        /// ApplyToggleButtonContent, so the toggle shows the chosen format at once.
        /// </summary>
        private static void OnColorPickerDisplayModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = d as ColorPicker;

            if (cp != null)
            {
                cp.RefreshView();
            }
        }

        /// <summary>
        /// Gets or sets how the ColorPicker displays the selected color.
        /// </summary>
        [Category("Appearance")]
        public virtual ColorPickerDisplayMode DisplayMode
        {
            get { return (ColorPickerDisplayMode)GetValue(DisplayModeProperty); }
            set { SetValue(DisplayModeProperty, value); }
        }
        
        /// <summary>
        /// Identifies the <see cref="ColorPicker.DefaultHeaderContentTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultHeaderContentTemplateProperty = DependencyProperty.Register("DefaultHeaderContentTemplate", typeof(DataTemplate), typeof(ColorPicker), new PropertyMetadata((DataTemplate)null, OnDefaultHeaderContentTemplatePropertyChanged));

        /// <summary>
        /// Changing the template does no work here; RefreshView reads the value the next time it
        /// runs, and any non-null template stops it from building its own header.
        /// </summary>
        private static void OnDefaultHeaderContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = d as ColorPicker;            
        }

        /// <summary>
        /// Gets or sets the Default Header Data Template of the ColorPicker
        /// </summary>
        public virtual DataTemplate DefaultHeaderContentTemplate
        {
            get { return (DataTemplate)GetValue(DefaultHeaderContentTemplateProperty); }
            set { SetValue(DefaultHeaderContentTemplateProperty, value); }
        }
         
        
        /// <summary>
        /// Identifies the <see cref="ColorPicker.DefaultHeaderContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultHeaderContentProperty = DependencyProperty.Register("DefaultHeaderContent", typeof(object), typeof(ColorPicker), new PropertyMetadata((object)null, OnDefaultHeaderContentPropertyChanged));

        /// <summary>
        /// Nothing is rebuilt here; RefreshView checks the value by reference against
        /// builtInHeader, so content set by a caller is left in place on later refreshes.
        /// </summary>
        private static void OnDefaultHeaderContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = d as ColorPicker;            
        }

        /// <summary>
        /// Gets or sets the content of the default header of the ColorPicker.
        /// </summary>
        public virtual object DefaultHeaderContent
        {
            get { return (object)GetValue(DefaultHeaderContentProperty); }
            set { SetValue(DefaultHeaderContentProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ColorPicker.DefaultColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultColorProperty = DependencyProperty.Register("DefaultColor", typeof(Color), typeof(ColorPicker), new PropertyMetadata(Color.FromArgb(255, 0, 0, 0), OnDefaultColorPropertyChanged));

        /// <summary>
        /// Refreshing rebuilds the built-in header so its 14-pixel box shows the new color; a
        /// caller-supplied header is not touched, and button_Click resets SelectedColor to this
        /// value.
        /// </summary>
        private static void OnDefaultColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = d as ColorPicker;

            if (cp != null)
            {
                cp.RefreshView();
            }
        }

        /// <summary>
        /// Identifies the <see cref="ColorPicker.ShowColorBox"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowColorBoxProperty = DependencyProperty.Register("ShowColorBox", typeof(bool), typeof(ColorPicker), new PropertyMetadata(true, OnShowColorBoxPropertyChanged));

        /// <summary>
        /// The color box appears only in the toggle content, so the refresh matters through its
        /// final ApplyToggleButtonContent call.
        /// </summary>
        private static void OnShowColorBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = d as ColorPicker;

            if (cp != null)
            {
                cp.RefreshView();
            }
        }

        /// <summary>
        /// Gets or sets whether a box filled with the selected color is shown.
        /// </summary>
        public bool ShowColorBox
        {
            get { return (bool)GetValue(ShowColorBoxProperty); }
            set { SetValue(ShowColorBoxProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ColorPicker.DefaultHeaderBorderBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultHeaderBorderBrushProperty = DependencyProperty.Register("DefaultHeaderBorderBrush", typeof(Brush), typeof(ColorPicker), new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 226, 228, 231)), OnDefaultHeaderBorderBrushPropertyChanged));

        /// <summary>
        /// The brush is read only while RefreshView builds the header box, so a new value shows
        /// after the next refresh that builds the header.
        /// </summary>
        private static void OnDefaultHeaderBorderBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = d as ColorPicker;            
        }

        /// <summary>
        /// Identifies the <see cref="ColorPicker.DefaultHeaderVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultHeaderVisibilityProperty = DependencyProperty.Register("DefaultHeaderVisibility", typeof(Visibility), typeof(ColorPicker), new PropertyMetadata(Visibility.Visible, OnDefaultHeaderVisibilityPropertyChanged));

        private static void OnDefaultHeaderVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Palette panel = d as Palette;            
        }

        /// <summary>
        /// Set up the visibility of the default header.
        /// </summary>
        public Visibility DefaultHeaderVisibility
        {
            get { return (Visibility)GetValue(DefaultHeaderVisibilityProperty); }
            set { SetValue(DefaultHeaderVisibilityProperty, value); }
        }
        

        /// <summary>
        /// Gets or sets the Default Header Border Brush of the ColorPicker
        /// </summary>
        public Brush DefaultHeaderBorderBrush
        {
            get { return (Brush)GetValue(DefaultHeaderBorderBrushProperty); }
            set { SetValue(DefaultHeaderBorderBrushProperty, value); }
        }
       

        /// <summary>
        /// Gets or sets the Default color in the Default Header content - the color he will reset to.
        /// </summary>
        public Color DefaultColor
        {
            get { return (Color)GetValue(DefaultColorProperty); }
            set { SetValue(DefaultColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ColorPicker.DefaultText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultTextProperty = DependencyProperty.Register("DefaultText", typeof(string), typeof(ColorPicker), new PropertyMetadata("Automatic", OnDefaultTextPropertyChanged));

        /// <summary>
        /// The text is placed in the built-in header's TextBlock, so it shows only while the header
        /// is built by RefreshView and not supplied by the caller.
        /// </summary>
        private static void OnDefaultTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = d as ColorPicker;

            if (cp != null)
            {
                cp.RefreshView();
            }
        }

        /// <summary>
        /// Gets or sets the text in the Default Header
        /// </summary>
        public string DefaultText
        {
            get { return (string)GetValue(DefaultTextProperty); }
            set { SetValue(DefaultTextProperty, value); }
        }
        

        /// <summary>
        /// Raises the <see cref="RalleLio.Silverlight.Controls.ColorPicker.SelectionChanged"/> event.
        /// </summary>
        protected virtual void OnSelectionChanged()
        {
            // Handlers see EventArgs.Empty; the new value is read from SelectedColor.
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the selected color.
        /// </summary>
        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ColorPicker.PanelsVerticalSpacing"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PanelsVerticalSpacingProperty = DependencyProperty.Register("PanelsVerticalSpacing", typeof(double), typeof(ColorPicker), new PropertyMetadata((double)0, OnPanelsVerticalSpacingPropertyChanged));

        /// <summary>
        /// Any spacing change causes a full RefreshView, like the other layout properties.
        /// </summary>
        private static void OnPanelsVerticalSpacingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = d as ColorPicker;

            if (cp != null)
            {
                cp.RefreshView();
            }
        }
        
        /// <summary>
        /// Gets or sets the vertical spacing from one panel to another.
        /// </summary>
        public double PanelsVerticalSpacing
        {
            get { return (double)GetValue(PanelsVerticalSpacingProperty); }
            set { SetValue(PanelsVerticalSpacingProperty, value); }
        }



        /// <summary>
        /// Creates new instance of <see cref="RalleLio.Silverlight.Controls.ColorPicker"/>.
        /// </summary>
        public ColorPicker()
        {
            // Makes the runtime use the default style and template keyed to this type;
            // OnApplyTemplate depends on that template supplying the named parts.
            this.DefaultStyleKey = typeof(ColorPicker);

            // Enabling or disabling the control switches between Disabled and the other visual
            // states without transitions.
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(ColorPicker_IsEnabledChanged);
        }

        void ColorPicker_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.ChangeVisualState(false);
        }

        /// <summary>
        /// Backing list for Palettes, created lazily on first read of the property.
        /// </summary>
        ObservableCollection<Palette> panels;
        /// <summary>
        /// Gets the collection instance of <see cref="RalleLio.Silverlight.Controls.Palette"/>.
        /// </summary>
        public ObservableCollection<Palette> Palettes
        {
            get
            {
                // First access builds two default palettes: the first holds the fixed list of
                // sixty colors below under the header "Theme Colors", and the second keeps
                // whatever its constructor puts in Colors.
                if (panels == null)
                {
                    panels = new ObservableCollection<Palette>();
            
                    Palette pp1 = new Palette();
                    // Emptied first, so the first palette holds only the colors listed below.
                    pp1.Colors.Clear();
                    pp1.HeaderText = "Theme Colors";
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFFFFFFF"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF000000"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFEEECE1"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF1F497D"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF4F81BD"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFC0504D"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF9BBB59"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF8064A2"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF4BACC6"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFF79646"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFF2F2F2"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF7F7F7F"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFDDD9C3"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFC6D9F0"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFDBE5F1"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFF2DCDB"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFEBF1DD"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFE5E0EC"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFDBEEF3"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFFDEADA"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFD8D8D8"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF595959"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFC4BD97"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF8DB3E2"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFB8CCE4"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFE5B9B7"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFD7E3BC"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFCCC1D9"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFB7DDE8"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFFBD5B5"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFBFBFBF"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF3F3F3F"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF938953"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF548DD4"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF95B3D7"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFD99694"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFC3D69B"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFB2A2C7"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF92CDDC"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFFAC08F"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFA5A5A5"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF262626"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF494429"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF17365D"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF366092"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF953734"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF76923C"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF5F497A"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF31859B"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FFE36C09"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF7F7F7F"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF0C0C0C"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF1D1B10"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF0F243E"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF244061"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF632423"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF4F6128"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF3F3151"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF205867"));
                    pp1.Colors.Add(ColorUtility.FromHtml("#FF974806"));

                    Palette pp2 = new Palette();

                    panels.Add(pp1);
                    panels.Add(pp2);

                    // Subscribed only after both defaults are added, so those initial Adds do not
                    // call RefreshView, which itself reads Palettes while the list is still being
                    // built.
                    panels.CollectionChanged += new NotifyCollectionChangedEventHandler(panels_CollectionChanged);
                }

                // Runs on every read, so palettes added later by callers are wired on the next
                // access; removing before adding keeps a palette from being subscribed twice,
                // because delegate removal matches the same target and method.
                foreach (Palette panel in panels)
                {
                    panel.SelectionChanged -= new EventHandler(panel_SelectionChanged);
                    panel.SelectionChanged += new EventHandler(panel_SelectionChanged);
                }

                return panels;
            }            
        }

        /// <summary>
        /// Called first, before the palette color is taken.
        /// </summary>
        void panel_SelectionChanged(object sender, EventArgs e)
        {
            Licensing.LICheck(this);

            Palette panel = sender as Palette;
            // Copies the palette's color into the control, which starts the SelectedColor callback
            // chain; if the color equals the current value, that chain does not run.
            this.SelectedColor = panel.SelectedColor;
        }

        


        /// <summary>
        /// Identifies the DefaultButtonStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultButtonStyleProperty = DependencyProperty.Register("DefaultButtonStyle", typeof(Style), typeof(ColorPicker), new PropertyMetadata((Style)null, OnDefaultButtonStylePropertyChanged));

        /// <summary>
        /// This style is applied to the header button RefreshView builds, so the refresh is needed
        /// to restyle it.
        /// </summary>
        private static void OnDefaultButtonStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = d as ColorPicker;

            if (cp != null)
            {
                cp.RefreshView();
            }
        }

        /// <summary>
        /// Gets or sets the Default Button style of the ColorPicker
        /// </summary>
        public Style DefaultButtonStyle
        {
            get { return (Style)GetValue(DefaultButtonStyleProperty); }
            set { SetValue(DefaultButtonStyleProperty, value); }
        }


        /// <summary>
        /// Any add, remove or replace in Palettes rebuilds the popup stack, so new palettes appear
        /// in order.
        /// </summary>
        private void panels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.RefreshView();
        }

        /// <summary>
        /// Call it when there is a reason to refresh the whole view.
        /// </summary>
        void RefreshView()
        {
            // Clearing first drops the previous stack before a new one is built.
            this.Content = null;

            // The built-in header is created only while neither content nor template is supplied.
            // A header built here is rebuilt on each refresh, while content supplied by the caller
            // is kept.
            if ((this.DefaultHeaderContent == null || object.ReferenceEquals(this.DefaultHeaderContent, this.builtInHeader)) && this.DefaultHeaderContentTemplate == null)
            {
                // Built header: a transparent, left-aligned button containing a 14 by 14 box
                // filled with DefaultColor and DefaultText beside it, with black foreground;
                // clicking it resets SelectedColor to DefaultColor.
                Button header = new Button();
                header.Style = this.DefaultButtonStyle;
                header.BackgroundOpacity = 0;
                header.HorizontalContentAlignment = HorizontalAlignment.Left;
                StackPanel headerPanel = new StackPanel();
                headerPanel.Orientation = Orientation.Horizontal;
                header.Content = headerPanel;
                header.Foreground = new SolidColorBrush(Colors.Black);
                header.ForegroundNormal = new SolidColorBrush(Colors.Black);
                Border box = new Border();
                box.Width = 14;
                box.Height = 14;
                box.Background = new SolidColorBrush(this.DefaultColor);
                box.BorderThickness = new Thickness(1);
                box.BorderBrush = this.DefaultHeaderBorderBrush;
                header.Click += button_Click;
                headerPanel.Children.Add(box);
                TextBlock tb = new TextBlock();
                tb.Text = DefaultText;
                tb.VerticalAlignment = VerticalAlignment.Center;
                tb.Margin = new Thickness(2, 0, 0, 0);
                headerPanel.Children.Add(tb);
                // The reference is stored before being published, so the check above recognizes
                // this button as the built-in header next time and replaces it instead of keeping
                // it as caller content.
                this.builtInHeader = header;
                DefaultHeaderContent = header;
            }
            
            StackPanel panel = new StackPanel();

            // An element can have only one parent, so each palette is first detached from the
            // panel holding it, usually the stack from the previous refresh; adding it while still
            // attached would throw. Only Panel parents are detached.
            foreach (Palette p in Palettes)
            {
                Panel panelParent = p.Parent as Panel;

                if (panelParent != null)
                {
                    panelParent.Children.Remove(p);
                }

                panel.Children.Add(p);
            }

            this.Content = panel;
            this.SetValue(ContentProperty, Content);
            this.SetValue(ContentTemplateProperty, this.ContentTemplate);
            
            // Done last so the toggle content reflects the current ActualWidth, palette brush and
            // color after the rebuild.
            this.ApplyToggleButtonContent();
        }
        void button_Click(object sender, RoutedEventArgs e)
        {
            // SelectedColor goes through its callback, so resetting also clears palette
            // highlights, raises SelectionChanged and closes the drop-down, unless the color is
            // already DefaultColor.
            this.SelectedColor = DefaultColor;
        }

        /// <summary>
        /// Raises the DropDownOpened event.
        /// </summary>
        /// <param name="e">The e <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        protected override void OnDropDownOpened(EventArgs e)
        {
            // Before the opened event, each palette re-syncs its highlight with SelectedColor: one
            // containing the color reapplies its selection and the rest reset, so a color set from
            // code while closed shows correctly on opening.
            foreach (Palette p in Palettes)
            {
                if (p.Contains(this.SelectedColor))
                {
                    p.ApplySelectedColor();
                }
                else 
                {
                    p.ResetSelection();
                }
            }

            base.OnDropDownOpened(e);
        }


        /// <summary>
        /// Builds a new StackPanel each call and assigns it to ToggleButtonContent; a DisplayMode
        /// value matching no case below leaves the previous content in place.
        /// </summary>
        void ApplyToggleButtonContent()
        {
            if (this.UseCustomDisplayMode)
            {
                return;
            }
            
            StackPanel panel = new StackPanel();

            Border border = new Border();

            TextBlock text = new TextBlock();

            switch (DisplayMode)
            {
                case ColorPickerDisplayMode.Default:
                    // Default mode: an icon over a 4-pixel color bar as wide as the control.
                    // ActualWidth is 0 before the first layout, so the bar has no width until a
                    // later refresh, such as the one SizeChanged triggers.
                    Image img = new Image();
                    Uri targetUri = new Uri("/RalleLio.Silverlight.Editors;component/ColorPicker/FontDialogImage.png", UriKind.Relative);
                    BitmapImage targetImage = new BitmapImage(targetUri);
                    img.Source = targetImage;
                    img.Width = 12;
                    img.Height = 12;
                    img.HorizontalAlignment = HorizontalAlignment.Center;
                    panel.Children.Add(img);
                    
                    panel.HorizontalAlignment = HorizontalAlignment.Center;
                    panel.VerticalAlignment = VerticalAlignment.Center;

                    if (this.ShowColorBox)
                    {
                        border.Height = 4;
                        border.Width = this.ActualWidth;
                        // The border brush comes from the first palette when there is one; with no
                        // palettes the border keeps its default brush.
                        if (Palettes.Count > 0) border.BorderBrush = Palettes[0].BorderBrush;
                        border.Background = new SolidColorBrush(this.SelectedColor);
                        panel.Children.Add(border);
                    }

                    this.ToggleButtonContent = panel;
                    break;
                // ARGB mode: a 12-pixel box and the four channels as decimal numbers; a color with
                // A=255, R=31, G=73, B=125 displays "255, 31, 73, 125".
                case ColorPickerDisplayMode.ARGB:
                    panel.Orientation = Orientation.Horizontal;

                    if (this.ShowColorBox)
                    {
                        border.Height = 12;
                        border.Width = 12;
                        border.BorderThickness = new Thickness(1);
                        if (Palettes.Count > 0) border.BorderBrush = Palettes[0].BorderBrush;
                        border.Background = new SolidColorBrush(this.SelectedColor);
                        panel.Children.Add(border);
                        border.Margin = new Thickness(0, 0, 4, 0);
                    }

                    text.VerticalAlignment = VerticalAlignment.Center;
                    text.Text = SelectedColor.A + ", " + SelectedColor.R + ", " + SelectedColor.G + ", " + SelectedColor.B;
                    panel.Children.Add(text);

                    this.ToggleButtonContent = panel;
                    break;
                // RGB mode drops alpha, so the same color displays "31, 73, 125".
                case ColorPickerDisplayMode.RGB:
                    panel.Orientation = Orientation.Horizontal;

                    if (this.ShowColorBox)
                    {
                        border.Height = 12;
                        border.Width = 12;
                        border.BorderThickness = new Thickness(1);
                        if (Palettes.Count > 0) border.BorderBrush = Palettes[0].BorderBrush;
                        border.Background = new SolidColorBrush(this.SelectedColor);
                        panel.Children.Add(border);
                        border.Margin = new Thickness(0, 0, 4, 0);
                    }

                    text.VerticalAlignment = VerticalAlignment.Center;
                    text.Text = SelectedColor.R + ", " + SelectedColor.G + ", " + SelectedColor.B;
                    panel.Children.Add(text);

                    this.ToggleButtonContent = panel;
                    break;
                // Html mode shows the text ColorUtility.ToHtml returns for SelectedColor, next to
                // the same optional 12-pixel box.
                case ColorPickerDisplayMode.Html:
                    panel.Orientation = Orientation.Horizontal;

                    if (this.ShowColorBox)
                    {
                        border.Height = 12;
                        border.Width = 12;
                        border.BorderThickness = new Thickness(1);
                        if (Palettes.Count > 0) border.BorderBrush = Palettes[0].BorderBrush;
                        border.Background = new SolidColorBrush(this.SelectedColor);
                        panel.Children.Add(border);
                        border.Margin = new Thickness(0, 0, 4, 0);
                    }

                    text.VerticalAlignment = VerticalAlignment.Center;
                    text.Text = ColorUtility.ToHtml(SelectedColor);
                    panel.Children.Add(text);

                    this.ToggleButtonContent = panel;
                    break;
            }
        }

        /// <summary>
        /// Identifies the BackgroundOpacity dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundOpacityProperty = DependencyProperty.Register("BackgroundOpacity", typeof(double), typeof(ColorPicker), new PropertyMetadata((double)1, OnBackgroundOpacityPropertyChanged));

        /// <summary>
        /// Has effect only after the template is applied, because toggleButton is null before that;
        /// OnApplyTemplate re-applies the zero case for values set earlier.
        /// </summary>
        private static void OnBackgroundOpacityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker d1 = d as ColorPicker;
            if (d1 != null && d1 != null && d1.toggleButton != null)
            {
                // The opacity value itself is passed only to the toggle button; the control's own
                // brushes are switched below between fully transparent and fully opaque.
                d1.toggleButton.BackgroundOpacity = d1.BackgroundOpacity;
                // At exactly 0, BorderBrush and Background become solid brushes with alpha 0 that
                // keep their RGB; a gradient collapses to its first stop's color, so switching
                // back later yields a solid brush rather than the gradient.
                if (d1.BackgroundOpacity == 0)
                {
                    SolidColorBrush b = d1.BorderBrush as SolidColorBrush;
                    if (b != null) { d1.BorderBrush = new SolidColorBrush(Color.FromArgb(0, b.Color.R, b.Color.G, b.Color.B)); }
                    else if (d1.BorderBrush is LinearGradientBrush)
                    {
                        LinearGradientBrush lb = d1.BorderBrush as LinearGradientBrush;
                        d1.BorderBrush = new SolidColorBrush(Color.FromArgb(0, lb.GradientStops[0].Color.R, lb.GradientStops[0].Color.G, lb.GradientStops[0].Color.B));
                    }
                    SolidColorBrush c = d1.Background as SolidColorBrush;
                    // The return after Background is the final step of this branch, so nothing
                    // else is skipped.
                    if (c != null) { d1.Background = new SolidColorBrush(Color.FromArgb(0, c.Color.R, c.Color.G, c.Color.B)); return; }
                    else if (d1.Background is LinearGradientBrush)
                    {
                        LinearGradientBrush lb = d1.Background as LinearGradientBrush;
                        d1.Background = new SolidColorBrush(Color.FromArgb(0, lb.GradientStops[0].Color.R, lb.GradientStops[0].Color.G, lb.GradientStops[0].Color.B));
                        return;
                    }
                }
                else if (d1.BackgroundOpacity > 0)
                {
                    SolidColorBrush b = d1.BorderBrush as SolidColorBrush;
                    if (b != null) { d1.BorderBrush = new SolidColorBrush(Color.FromArgb(255, b.Color.R, b.Color.G, b.Color.B)); }
                    else if (d1.BorderBrush is LinearGradientBrush)
                    {
                        LinearGradientBrush lb = d1.BorderBrush as LinearGradientBrush;
                        d1.BorderBrush = new SolidColorBrush(Color.FromArgb(255, lb.GradientStops[0].Color.R, lb.GradientStops[0].Color.G, lb.GradientStops[0].Color.B));
                    }
                    SolidColorBrush c = d1.Background as SolidColorBrush;
                    if (c != null) { d1.Background = new SolidColorBrush(Color.FromArgb(255, c.Color.R, c.Color.G, c.Color.B)); return; }
                    else if (d1.Background is LinearGradientBrush)
                    {
                        LinearGradientBrush lb = d1.Background as LinearGradientBrush;
                        d1.Background = new SolidColorBrush(Color.FromArgb(255, lb.GradientStops[0].Color.R, lb.GradientStops[0].Color.G, lb.GradientStops[0].Color.B));
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the background opacity of the standard button.
        /// </summary>
        [Category("Appearance")]
        public double BackgroundOpacity
        {
            get { return (double)GetValue(BackgroundOpacityProperty); }
            set { SetValue(BackgroundOpacityProperty, value); }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes call <see cref="T:System.Windows.FrameworkElement.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Parts are fetched after the base template work; every later member tests these
            // fields for null, since a custom template may omit any of them.
            base.OnApplyTemplate();
            Licensing.LICheck(this);
            
            be = GetTemplateChild(PopupBorderName) as Border;
            // The popup's child border is fetched by its literal name; CalculatePopupBounds sizes
            // and positions it and does nothing while it is null.
            popupChild = GetTemplateChild("PopupBorderChild") as Border;
            layout = GetTemplateChild(LayoutName) as Grid;
            // Set before the toggle button is fetched, so the drop-down starts closed after every
            // template application.
            this.IsDropDownOpen = false;
            toggleButton = GetTemplateChild(ButtonName) as ToggleButton;
            contentPresenterBorder = GetTemplateChild(ContentPresenterBorderName) as FrameworkElement;
            contentPresenter = GetTemplateChild(ContentPresenterName) as ContentPresenter;

            if (this.contentPresenter != null)
            {
                this.emptyContent = this.contentPresenter.Content as FrameworkElement;
            }

            if (toggleButton != null)
            {
                // Transparent brushes and no tab stop on the inner button: the picker itself takes
                // keyboard focus, and the control's own Background is what shows.
                toggleButton.BackgroundPressed = new SolidColorBrush(Colors.Transparent);
                toggleButton.BackgroundHighlight = new SolidColorBrush(Colors.Transparent);
                toggleButton.Background = new SolidColorBrush(Colors.Transparent);
                     
                toggleButton.IsTabStop = false;
                // Handlers are attached on each template application to the toggle found in that
                // template.
                toggleButton.Click += new RoutedEventHandler(ToggleButton_Click);
                toggleButton.Unchecked += new EventHandler(toggleButton_Unchecked);
                toggleButton.Checked += new EventHandler(toggleButton_Checked);
                toggleButton.ButtonStateChanged += new EventHandler(toggleButton_ButtonStateChanged);

                toggleButton.MouseEnter += new MouseEventHandler(toggleButton_MouseEnter);
                toggleButton.MouseLeave += new MouseEventHandler(toggleButton_MouseLeave);

                toggleButton.MouseLeftButtonDown += toggleButton_MouseLeftButtonDown;
            }

            // Repeats the zero-opacity conversion from OnBackgroundOpacityPropertyChanged, whose
            // callback skips all work while toggleButton was still null; without this, a
            // BackgroundOpacity of 0 set in markup before the template loads would never reach the
            // brushes.
            if (toggleButton != null)
            {
                toggleButton.BackgroundOpacity = this.BackgroundOpacity;
                if (this.BackgroundOpacity == 0)
                {
                    SolidColorBrush brush1 = this.BorderBrush as SolidColorBrush;
                    if (brush1 != null) { this.BorderBrush = new SolidColorBrush(Color.FromArgb(0, brush1.Color.R, brush1.Color.G, brush1.Color.B)); }
                    else if (this.BorderBrush is LinearGradientBrush)
                    {
                        LinearGradientBrush lb = this.BorderBrush as LinearGradientBrush;
                        this.BorderBrush = new SolidColorBrush(Color.FromArgb(0, lb.GradientStops[0].Color.R, lb.GradientStops[0].Color.G, lb.GradientStops[0].Color.B));
                    }
                    SolidColorBrush brush2 = this.Background as SolidColorBrush;
                    if (brush2 != null) { this.Background = new SolidColorBrush(Color.FromArgb(0, brush2.Color.R, brush2.Color.G, brush2.Color.B)); }
                    else if (this.Background is LinearGradientBrush)
                    {
                        LinearGradientBrush lb = this.Background as LinearGradientBrush;
                        this.Background = new SolidColorBrush(Color.FromArgb(0, lb.GradientStops[0].Color.R, lb.GradientStops[0].Color.G, lb.GradientStops[0].Color.B));
                    }
                }
            }
            
            // First full build of the popup stack and toggle display, done only after the parts
            // exist so ApplyToggleButtonContent can use ActualWidth and the palettes.
            RefreshView();

            // Resizing rebuilds the view so the Default-mode color bar follows ActualWidth.
            this.SizeChanged += new SizeChangedEventHandler(ColorPicker_SizeChanged);
        }

        void toggleButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing on the toggle moves to its visual state with a transition right away,
            // before Click or Checked arrive.
            this.ChangeVisualState(true);
        }
        void ColorPicker_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Each size change rebuilds both the popup stack and the toggle content.
            this.RefreshView();
        }

        /// <summary>
        /// The event is fired when the primary button is clicked but only when the PrimaryButtonContent property is set
        /// </summary>
        public event EventHandler PrimaryButtonClick;

        /// <summary>
        /// The event is fired when the button in the edit part of the ColorPicker is clicked.
        /// </summary>
        public event EventHandler ButtonClick;
        /// <summary>
        /// Raises the PrimaryButtonClick.
        /// </summary>
        protected virtual void OnPrimaryButtonClick()
        {
            // Raised from primaryButton_Click, and only while the control is enabled.
            if (PrimaryButtonClick != null) PrimaryButtonClick(this, EventArgs.Empty);
        }
        /// <summary>
        /// Raises the ButtonClick event.
        /// </summary>
        protected virtual void OnButtonClick()
        {
            // Raised after the drop-down state has been toggled by a click on the inner toggle
            // button.
            if (ButtonClick != null) ButtonClick(this, EventArgs.Empty);
        }

        /// <summary>
        /// This event is fired when the ButtonPosition has been changed.
        /// </summary>
        public event EventHandler ButtonPositionChanged;
        /// <summary>
        /// Raises the ButtonPosionChanged event.
        /// </summary>
        protected virtual void OnButtonPositionChanged()
        {
            // Raised by OnButtonPositionPropertyChanged after the layout grid has been re-docked.
            if (ButtonPositionChanged != null) ButtonPositionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Identifies the CornerRadius dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ColorPicker), new PropertyMetadata(new CornerRadius(3), OnCornerRadiusPropertyChanged));

        private static void OnCornerRadiusPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = d as ColorPicker;
        }

        /// <summary>
        /// Gets or sets the corner radius of the ColorPicker.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Identifies the ArrowBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty ArrowBrushProperty = DependencyProperty.Register("ArrowBrush", typeof(Brush), typeof(ColorPicker), new PropertyMetadata((Brush)null, ArrowBrushPropertyChanged));

        private static void ArrowBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Identifies the ButtonPosition dependency property.
        /// </summary>
        public static readonly DependencyProperty ButtonPositionProperty = DependencyProperty.Register("ButtonPosition", typeof(Position), typeof(ColorPicker), new PropertyMetadata(Controls.Position.Right, OnButtonPositionPropertyChanged));

        /// <summary>
        /// Re-docks the layout part as a 16-pixel strip on the chosen side, with the other
        /// dimension set to NaN (auto). The 16 matches the hit strip OnMouseLeftButtonUp tests, and
        /// nothing is changed or raised until the template supplies the layout part.
        /// </summary>
        private static void OnButtonPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = d as ColorPicker;
            if (cp != null)
            {
                if (cp.layout != null)
                {
                    switch (cp.ButtonPosition)
                    {
                        case Position.Top:
                            cp.layout.Height = 16;
                            cp.layout.Width = double.NaN;
                            cp.layout.SetValue(DockPanel.DockProperty, Dock.Top);
                            break;
                        case Position.Left:
                            cp.layout.Width = 16;
                            cp.layout.Height = double.NaN;
                            cp.layout.SetValue(DockPanel.DockProperty, Dock.Left);
                            break;
                        case Position.Right:
                            cp.layout.Width = 16;
                            cp.layout.Height = double.NaN;
                            cp.layout.SetValue(DockPanel.DockProperty, Dock.Right);
                            break;
                        case Position.Bottom:
                            cp.layout.Height = 16;
                            cp.layout.Width = double.NaN;
                            cp.layout.SetValue(DockPanel.DockProperty, Dock.Bottom);
                            break;
                    }

                    cp.OnButtonPositionChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the location of the button inside the ColorPicker.
        /// </summary>
        public Position ButtonPosition
        {
            get { return (Position)GetValue(ButtonPositionProperty); }
            set { SetValue(ButtonPositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the foreground brush of the arrow inside the button.
        /// </summary>
        public Brush ArrowBrush
        {
            get { return (Brush)GetValue(ArrowBrushProperty); }
            set { SetValue(ArrowBrushProperty, value); }
        }

        /// <summary>
        /// True while either the control-level or the part-level pointer flag is set.
        /// </summary>
        internal bool IsMouseOver
        {
            get { return this.isMouseOvered || this.isPartMouseOvered; }
        }

        /// <summary>
        /// Identifies the <see cref="RalleLio.Silverlight.Controls.ColorPicker.ToggleButtonContentTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonContentTemplateProperty = DependencyProperty.Register("ToggleButtonContentTemplate", typeof(DataTemplate), typeof(ColorPicker), new PropertyMetadata((DataTemplate)null, OnToggleButtonContentTemplatePropertyChanged));

        private static void OnToggleButtonContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = d as ColorPicker;
        }

        /// <summary>
        /// Gets or sets the Data Template used for the ToggleButton.
        /// </summary>
        public virtual DataTemplate ToggleButtonContentTemplate
        {
            get { return (DataTemplate)GetValue(ToggleButtonContentTemplateProperty); }
            set { SetValue(ToggleButtonContentTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="RalleLio.Silverlight.Controls.ColorPicker.ToggleButtonContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonContentProperty = DependencyProperty.Register("ToggleButtonContent", typeof(object), typeof(ColorPicker), new PropertyMetadata((object)null, OnToggleButtonContentPropertyChanged));

        private static void OnToggleButtonContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = d as ColorPicker;
        }

        /// <summary>
        /// Gets or sets the content of the ToggleButton.
        /// </summary>
        public virtual object ToggleButtonContent
        {
            get { return (object)GetValue(ToggleButtonContentProperty); }
            set { SetValue(ToggleButtonContentProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="RalleLio.Silverlight.Controls.ColorPicker.ContentTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ColorPicker), new PropertyMetadata((DataTemplate)null, OnContentTemplatePropertyChanged));

        private static void OnContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = d as ColorPicker;            
        }

        /// <summary>
        /// Gets or sets the Data Template used for the actual content.
        /// </summary>
        public virtual DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="RalleLio.Silverlight.Controls.ColorPicker.Content"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ColorPicker), new PropertyMetadata((object)null, OnContentPropertyChanged));

        private static void OnContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = d as ColorPicker;            
        }

        /// <summary>
        /// Gets or sets the content which will be displayed inside the popup.
        /// </summary>
        public virtual object Content
        {
            get { return (object)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Calculates the real size of the popup in order to be accurately positioned above or below the ColorPicker.
        /// </summary>        
        protected override void CalculatePopupBounds()
        {
            // Runs only when the popup, its child border, the content presenter border and
            // OutsidePopup all exist; otherwise it leaves the popup as it is.
            if (popup != null && popupChild != null && contentPresenterBorder != null && this.OutsidePopup != null)
            {
                // Host size in screen pixels; zero values, as before the host is laid out, skip
                // all placement below.
                Content silverlightHost = Application.Current.Host.Content;
                double screenWidth = silverlightHost.ActualWidth;
                double screenHeight = silverlightHost.ActualHeight;

                // Resetting to NaN lets the child take its natural size, so the ActualWidth and
                // ActualHeight read next come from content rather than from an earlier forced
                // size.
                popupChild.Height = double.NaN;
                popupChild.Width = double.NaN;

                double maxWidth = popupChild.ActualWidth;
                double maxHeight = popupChild.ActualHeight;

                if (screenHeight != 0 && screenWidth != 0)
                {
                    GeneralTransform layoutRoot = null;

                    try
                    {
                        // TransformToVisual throws when the element is not in the visual tree; in
                        // that case the drop-down is closed and layoutRoot stays null, so no
                        // placement happens.
                        layoutRoot = contentPresenterBorder.TransformToVisual(null);
                    }
                    catch { this.IsDropDownOpen = false; }

                    if (layoutRoot != null)
                    {
                        // Handle zooming
                        Point transformPoint0 = new Point(0, 0);
                        // Mapping unit points along x and y measures the zoom: at 150 percent,
                        // (1,0) lands 1.5 pixels from (0,0), giving xScale 1.5, which converts
                        // between layout units and host pixels below.
                        Point transformPoint1 = new Point(1, 0);
                        Point transformPoint2 = new Point(0, 1);

                        Point transformValue0 = layoutRoot.Transform(transformPoint0);
                        Point transformValue1 = layoutRoot.Transform(transformPoint1);
                        Point transformValue2 = layoutRoot.Transform(transformPoint2);

                        double x = transformValue0.X;
                        double y = transformValue0.Y;


                        double xScale = Math.Abs(transformValue1.X - transformValue0.X);
                        double yScale = Math.Abs(transformValue2.Y - transformValue0.Y);

                        // The control's size in host pixels; a collapsed control with either size
                        // 0 skips placement entirely.
                        double comboBoxActualHeight = ActualHeight * yScale;
                        double comboBoxActualWidth = ActualWidth * xScale;


                        if (comboBoxActualHeight != 0 && comboBoxActualWidth != 0)
                        {
                            maxWidth = maxWidth * xScale;
                            maxHeight = maxHeight * yScale;

                            double OutsidePopupMaxHeight = this.MaxDropDownHeight;

                            // With no finite MaxDropDownHeight, the cap becomes three fifths of
                            // the host height outside the control: host 800 and control 20 give
                            // (800 - 20) * 3 / 5 = 468.
                            if (double.IsInfinity(OutsidePopupMaxHeight) || double.IsNaN(OutsidePopupMaxHeight))
                                OutsidePopupMaxHeight = (screenHeight - comboBoxActualHeight) * 3 / 5;
                            // Width is clamped to the host, raised to at least the control width,
                            // then capped by MaxDropDownWidth, which wins over the control width
                            // when smaller.
                            maxWidth = Math.Min(maxWidth, screenWidth);
                            maxHeight = Math.Min(maxHeight, OutsidePopupMaxHeight);

                            maxWidth = Math.Max(comboBoxActualWidth, maxWidth);

                            if (maxWidth >= this.MaxDropDownWidth)
                            {
                                maxWidth = this.MaxDropDownWidth;
                            }

                            double horizontalOffset = 0;

                            // Left-to-right: if the popup would pass the right edge, shift it left
                            // by the overflow; host 1000, x 900 and width 300 give 1000 - 1200 =
                            // -200.
                            if (this.FlowDirection == FlowDirection.LeftToRight)
                            {
                                if (screenWidth < x + maxWidth)
                                {
                                    horizontalOffset = screenWidth - (maxWidth + x);
                                }
                            }
                            else
                            {
                                // Right-to-left: if x - width is negative the offset becomes x -
                                // width; x 100 and width 300 give -200.
                                if (0 > x - maxWidth)
                                {
                                    horizontalOffset = -(maxWidth - x);
                                }
                            }

                            bool isBelow = true;

                            double verticalOffset = y + comboBoxActualHeight;

                            // Prefer below; if that overflows the bottom try above, and if above
                            // starts before the top edge, choose below when the control sits in
                            // the upper half of the free height, otherwise keep above.
                            if (screenHeight < verticalOffset + maxHeight)
                            {
                                isBelow = false;
                                verticalOffset = y - maxHeight;

                                if (verticalOffset < 0)
                                {
                                    if (y < (screenHeight - comboBoxActualHeight) / 2)
                                    {
                                        isBelow = true;
                                        verticalOffset = y + comboBoxActualHeight;
                                    }
                                    else
                                    {
                                        isBelow = false;
                                        verticalOffset = y - maxHeight;
                                    }
                                }
                            }

                            // The height cap shrinks to the room on the chosen side: from the
                            // popup top to the host bottom when below, or the control's y when
                            // above.
                            if (maxHeight != 0)
                            {
                                if (isBelow)
                                {
                                    OutsidePopupMaxHeight = Math.Min(screenHeight - verticalOffset, OutsidePopupMaxHeight);
                                }
                                else
                                {
                                    OutsidePopupMaxHeight = Math.Min(y, OutsidePopupMaxHeight);
                                }
                            }

                            // Popup offsets are zeroed; the OutsidePopup layer is sized to the
                            // whole host in layout units and translated by -x and -y (scaled
                            // back), so placement is done with Canvas coordinates below.
                            popup.HorizontalOffset = 0;
                            popup.VerticalOffset = 0;

                            (this.OutsidePopup as FrameworkElement).Width = (screenWidth) / xScale;
                            (this.OutsidePopup as FrameworkElement).Height = (screenHeight) / yScale;

                            Matrix matrix = Matrix.Identity;
                            matrix.OffsetX = matrix.OffsetX - x / xScale;
                            matrix.OffsetY = matrix.OffsetY - y / yScale;

                            MatrixTransform tf = new MatrixTransform();
                            tf.Matrix = matrix;

                            this.OutsidePopup.RenderTransform = tf;

                            // The popup is at least as wide and tall as the control in layout
                            // units; MaxWidth lies between that minimum and the host width, then
                            // capped by MaxDropDownWidth, and MaxHeight is kept non-negative.
                            double minPopupWidth = (comboBoxActualWidth) / xScale;

                            popupChild.MinWidth = minPopupWidth;
                            popupChild.MaxWidth = Math.Max(minPopupWidth, screenWidth / xScale);
                            popupChild.MaxWidth = Math.Min(popupChild.MaxWidth, this.MaxDropDownWidth);
                            popupChild.MinHeight = (comboBoxActualHeight) / yScale;
                            popupChild.MaxHeight = Math.Max(0, OutsidePopupMaxHeight / yScale);
                            popupChild.HorizontalAlignment = HorizontalAlignment.Left;
                            popupChild.VerticalAlignment = VerticalAlignment.Top;

                            // An explicit PopupPosition overrides the automatic choice: Left and
                            // Right align the popup top with the control and put it beside it,
                            // while Top and Bottom change only the vertical offset and keep the
                            // horizontal shift computed above.
                            switch (this.PopupPosition)
                            {
                                case PopupPosition.Left:
                                    horizontalOffset = -(maxWidth);
                                    verticalOffset = y;
                                    break;
                                case PopupPosition.Right:
                                    horizontalOffset = comboBoxActualWidth;
                                    verticalOffset = y;
                                    break;
                                case PopupPosition.Top:
                                    verticalOffset = y - maxHeight;
                                    break;
                                case PopupPosition.Bottom:
                                    verticalOffset = y + comboBoxActualHeight;
                                    break;
                            }

                            // Offsets are turned back into layout units and the top is measured
                            // from the control: below with y 100 and control height 20 gives (120
                            // - 100) / 1 = 20, just under the control.
                            Canvas.SetLeft(popupChild, horizontalOffset / xScale);
                            Canvas.SetTop(popupChild, (verticalOffset - y) / yScale);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks up from the focused element and returns true if this control is an ancestor; with
        /// nothing focused it returns false.
        /// </summary>
        internal bool HasFocus()
        {
            DependencyObject child = FocusManager.GetFocusedElement() as DependencyObject;

            while (child != null) 
            {
                if (object.ReferenceEquals(child, this))
                {
                    return true;
                }
                
                // When the visual parent is null, as at the root of popup content, the logical
                // Parent continues the walk, so focus inside the drop-down still counts as inside
                // the control.
                DependencyObject vtParent = VisualTreeHelper.GetParent(child);
                if (vtParent == null)
                {
                    FrameworkElement feParent = child as FrameworkElement;
                    if (feParent != null)
                    {
                        vtParent = feParent.Parent;
                    }
                }
                child = vtParent;
            }

            return false;
        }

        void toggleButton_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ChangeVisualState(true);
        }

        void toggleButton_MouseEnter(object sender, MouseEventArgs e)
        {
            this.ChangeVisualState(true);
        }

        /// <summary>
        /// A press on the toggle captures the mouse so the release is seen even outside; on release
        /// the capture is dropped, and isPressed is cleared only if this toggle press was in
        /// progress.
        /// </summary>
        void toggleButton_ButtonStateChanged(object sender, EventArgs e)
        {
            if (toggleButton.IsPressed)
            {
                this.isTogglePressed = true;
                toggleButton.CaptureMouse();
                this.isMouseDown = true;
            }
            else
            {
                toggleButton.ReleaseMouseCapture();

                this.isMouseDown = false;

                if (this.isTogglePressed)
                {
                    this.isPressed = false;
                    this.isTogglePressed = false;
                }
            }

            this.ChangeVisualState(true);
        }

        void toggleButton_Checked(object sender, EventArgs e)
        {
            // Checked and Unchecked drive isPressed, so the control keeps its Pressed look while
            // the toggle is checked.
            this.isPressed = true;
            this.ChangeVisualState(true);
        }

        void toggleButton_Unchecked(object sender, EventArgs e)
        {
            this.isPressed = false;
            this.ChangeVisualState(true);
        }

        /// <summary>
        /// Called before the KeyDown event occurs.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Escape closes the drop-down, and the key still goes to the base handler.
            if (e.Key == Key.Escape)
            {
                this.IsDropDownOpen = false;
            }

            base.OnKeyDown(e);
        }

        void primaryButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsEnabled)
            {
                OnPrimaryButtonClick();
            }
        }

        void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsEnabled)
            {
                // The click has already flipped IsChecked, so ToggleOpenedState reads the new
                // value; ButtonClick is raised after the open state changes.
                this.ToggleOpenedState();
                this.OnButtonClick();
            }
        }

        /// <summary>
        /// Toggles the open state of the ColorPicker.
        /// </summary>
        void ToggleOpenedState()
        {
            // Focus is taken first so keyboard input, such as Escape, reaches the control while
            // the popup is open; a null IsChecked counts as closed.
            Focus();
            this.IsDropDownOpen = this.toggleButton.IsChecked ?? false;
        }

        /// <summary>
        /// Called before the GotFocus event occurs.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Passes whether focus is on this control or anywhere below it, popup content
            // included, as HasFocus determines.
            FocusChanged(this.HasFocus());
        }

        /// <summary>
        /// Raises the <see cref="E:IsDropDownOpenChanged"/> event.
        /// </summary>
        /// <param name="isDropDownOpen">if set to <c>true</c> if the pop-up control is open.</param>
        protected override void OnIsDropDownOpenChanged(bool isDropDownOpen)
        {

            if (isDropDownOpen == true)
            {
                // Bounds are computed before the cancellable opening event so the popup is already
                // sized and placed when shown; if a handler cancels, neither the popup nor the
                // toggle is touched.
                CalculatePopupBounds();

                //raise event
                CancelEventArgs e = new CancelEventArgs();
                this.OnDropDownOpening(e);
                if (e.Cancel == false)
                {
                    if (popup != null)
                    {
                        popup.IsOpen = true;
                    }

                    if (this.toggleButton != null)
                    {
                        this.toggleButton.IsChecked = true;
                    }

                    // This calls the override above, so palettes re-sync with SelectedColor after
                    // the popup is open.
                    this.OnDropDownOpened(EventArgs.Empty);
                }
            }
            else
            {
                //raise event
                closedDateTime = DateTime.Now;
                CancelEventArgs e = new CancelEventArgs();

                this.OnDropDownClosing(e);

                if (e.Cancel == false)
                {
                    if (this.toggleButton != null)
                    {
                        this.toggleButton.IsChecked = false;
                    }

                    if (popup != null)
                    {
                        popup.IsOpen = false;
                    }

                    this.OnDropDownClosed(EventArgs.Empty);
                }
            }

            // Runs whether or not either event was cancelled, so the visual state follows
            // IsDropDownOpen.
            this.ChangeVisualState(true);
        }

        /// <summary>
        /// Called before the System.Windows.UIElement.MouseEnter event occurs.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            // While the toggle is held, its own state handler manages the flags, so entering is
            // ignored.
            if (this.toggleButton.IsPressed)
            {
                return;
            }

            isMouseOvered = true;
            if (isMouseDown) isPressed = true;

            this.ChangeVisualState(true);
        }

        /// <summary>
        /// Called before the System.Windows.UIElement.MouseMove event occurs.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The mouse may be captured, so moves outside the control still arrive; a point such
            // as X = -3 clears isPressed, and a point inside restores it while the button is held.
            Point p = e.GetPosition(this);
            this.isMouseOvered = false;
            if (p.X < 0 || p.X > ActualWidth || p.Y < 0 || p.Y > ActualHeight) isPressed = false;
            if (p.X >= 0 && p.X <= ActualWidth && p.Y >= 0 && p.Y <= ActualHeight)
            {
                isMouseOvered = true;
                if (isMouseDown) isPressed = true;
            }

            this.ChangeVisualState(true);
        }

        /// <summary>
        /// Called when an unhandled System.Windows.UIElement.MouseLeave routed event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.isMouseOvered = false;
            if (isMouseDown) isPressed = false;

            this.ChangeVisualState(true);
        }

        /// <summary>
        /// Called before the MouseLeftButtonUp event occurs.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Capture taken in OnMouseLeftButtonDown is released here, whether or not the release
            // ends up opening the popup.
            this.ReleaseMouseCapture();
            this.isMouseDown = false;

            // A release already handled, for example by the inner toggle button, does not reach
            // the hit test below.
            if (!e.Handled)
            {
                TimeSpan ts = DateTime.Now - closedDateTime;

                // A release within 200 ms of closing is ignored, so the click that closed the
                // drop-down does not reopen it at once.
                if (ts.TotalMilliseconds < 200)
                {
                    isPressed = false;
                    this.ChangeVisualState(true);
                    return;
                }

                Point p = e.GetPosition(this);

                e.Handled = true;
                Focus();

                bool openPopup = false;

                // Opens only for a release inside the 16-pixel strip on the ButtonPosition side;
                // with Right and width 120, X from 104 to 120 opens it. Any position value not
                // listed leaves it closed.
                switch (this.ButtonPosition)
                {
                    case Position.Right:
                        if (p.X >= this.ActualWidth - 16 && p.X <= this.ActualWidth && p.Y >= 0 && p.Y <= this.ActualHeight)
                        {
                            openPopup = true;
                        }
                        break;
                    case Position.Left:
                        if (p.X >= 0 && p.X <= 16 && p.Y >= 0 && p.Y <= this.ActualHeight)
                        {
                            openPopup = true;
                        }
                        break;
                    case Position.Top:
                        if (p.X >= 0 && p.X <= this.ActualWidth && p.Y >= 0 && p.Y <= 16)
                        {
                            openPopup = true;
                        }
                        break;
                    case Position.Bottom:
                        if (p.X >= 0 && p.X <= this.ActualWidth && p.Y >= this.ActualHeight - 16 && p.Y <= this.ActualHeight)
                        {
                            openPopup = true;
                        }
                        break;
                }

                if (openPopup)
                {
                    IsDropDownOpen = true;
                }
            }

            isPressed = false;
            this.ChangeVisualState(true);
        }

        /// <summary>
        /// Called before the MouseLeftButtonDown event occurs.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // The press sets both flags and captures the mouse, so OnMouseMove and
            // OnMouseLeftButtonUp keep tracking the button even outside the control.
            isPressed = true;
            this.isMouseDown = true;
            CaptureMouse();
            this.ChangeVisualState(true);
        }

        /// <summary>
        /// Picks one state by priority: Disabled, then Pressed (toggle pressed, isPressed or
        /// drop-down open), then MouseOver, then Pressed for a checked toggle, else Normal. The
        /// toggle gets the same state except Disabled, and nothing happens before the template
        /// supplies the toggle.
        /// </summary>
        private void ChangeVisualState(bool useTransitions)
        {
            if (toggleButton == null) return;            

            if (!this.IsEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
            }
            else if (this.toggleButton.IsPressed || this.isPressed || this.IsDropDownOpen)
            {
                VisualStateManager.GoToState(this, "Pressed", useTransitions);
                VisualStateManager.GoToState(this.toggleButton, "Pressed", useTransitions);
            }
            else if (this.isMouseOvered || this.toggleButton.IsMouseOver)
            {
                VisualStateManager.GoToState(this, "MouseOver", useTransitions);
                VisualStateManager.GoToState(this.toggleButton, "MouseOver", useTransitions);
            }
            else if (this.toggleButton.IsPressed || this.toggleButton.IsChecked.Value)
            {
                VisualStateManager.GoToState(this, "Pressed", useTransitions);
                VisualStateManager.GoToState(this.toggleButton, "Pressed", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Normal", useTransitions);
                VisualStateManager.GoToState(this.toggleButton, "Normal", useTransitions);
            }
        }

        #endregion      
    }
}
