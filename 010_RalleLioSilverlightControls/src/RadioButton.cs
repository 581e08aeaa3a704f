/*
 * A Silverlight radio button that recolours its mark to show pressed, checked, hover and disabled
 * states, and can place the mark to the left of, right of, above or below its content.
 * OnApplyTemplate looks up three named template parts, subscribes to Checked, Unchecked and
 * IsEnabledChanged, and then lays out the parts. Check changes, enable changes, mouse events and
 * changes to the pressed or highlight brushes all lead to SynchronizeRadioMarkBrushs, which is the
 * method that writes RadioMarkBrush. A change to RadioAlignment lays the parts out again, but only
 * once the template parts have been found. Key presses raise EditorKeyPressed before the base key
 * handling runs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a button that allows a user to select a single option from a group of options.
    /// </summary>
    [System.ComponentModel.Description("Represents a button that allows a user to select a single option from a group of options.")]
    public class RadioButton : System.Windows.Controls.RadioButton, IEditorBase
    {
        #region Variables
        /// <summary>
        /// Names of the template parts that OnApplyTemplate looks up. If the template lacks any of
        /// them, the matching property stays null and ApplyRadioAlignment leaves the layout
        /// untouched.
        /// </summary>
        public const string GridName = "Layout";      
        public const string RadioName = "Radio";
        public const string ContentName = "Content";
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Gray by default. Its change callback does not resynchronize, so a new value is read the
        /// next time SynchronizeRadioMarkBrushs runs.
        /// </summary>
        public static readonly DependencyProperty RadioMarkBrushDisabledProperty = DependencyProperty.Register("RadioMarkBrushDisabled", typeof(System.Windows.Media.Brush), typeof(RadioButton), new PropertyMetadata(new System.Windows.Media.SolidColorBrush(Colors.Gray), new PropertyChangedCallback(RadioMarkBrushDisabledPropertyChanged)));

        private static void RadioMarkBrushDisabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadioButton logicalObject = d as RadioButton;


        }

        public System.Windows.Media.Brush RadioMarkBrushDisabled
        {
            get { return (System.Windows.Media.Brush)GetValue(RadioMarkBrushDisabledProperty); }
            set { SetValue(RadioMarkBrushDisabledProperty, value); }
        }

        /// <summary>
        /// Defaults to null. SynchronizeRadioMarkBrushs overwrites this brush as the state changes,
        /// so a value set here directly is replaced at the next state change.
        /// </summary>
        public static readonly DependencyProperty RadioMarkBrushProperty = DependencyProperty.Register("RadioMarkBrush", typeof(System.Windows.Media.Brush), typeof(RadioButton), new PropertyMetadata(null, new PropertyChangedCallback(RadioMarkBrushPropertyChanged)));

        private static void RadioMarkBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadioButton logicalObject = d as RadioButton;

           
        }

        public System.Windows.Media.Brush RadioMarkBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(RadioMarkBrushProperty); }
            set { SetValue(RadioMarkBrushProperty, value); }
        }


        /// <summary>
        /// Resynchronizes on change, so a new pressed brush shows at once if the button is already
        /// pressed or checked.
        /// </summary>
        public static readonly DependencyProperty RadioMarkBrushPressedProperty = DependencyProperty.Register("RadioMarkBrushPressed", typeof(System.Windows.Media.Brush), typeof(RadioButton), new PropertyMetadata(null, new PropertyChangedCallback(RadioMarkBrushPressedPropertyChanged)));

        private static void RadioMarkBrushPressedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadioButton logicalObject = d as RadioButton;

            if (logicalObject != null)
                logicalObject.SynchronizeRadioMarkBrushs();


        }
        public System.Windows.Media.Brush RadioMarkBrushPressed
        {
            get { return (System.Windows.Media.Brush)GetValue(RadioMarkBrushPressedProperty); }
            set { SetValue(RadioMarkBrushPressedProperty, value); }
        }

        /// <summary>
        /// Resynchronizes on change, so a new hover brush shows at once while the pointer is over
        /// the button.
        /// </summary>
        public static readonly DependencyProperty RadioMarkBrushHighlightProperty = DependencyProperty.Register("RadioMarkBrushHighlight", typeof(System.Windows.Media.Brush), typeof(RadioButton), new PropertyMetadata(null, new PropertyChangedCallback(RadioMarkBrushHighlightPropertyChanged)));

        private static void RadioMarkBrushHighlightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadioButton logicalObject = d as RadioButton;

            if (logicalObject != null)
                logicalObject.SynchronizeRadioMarkBrushs();
          
        }

        public System.Windows.Media.Brush RadioMarkBrushHighlight
        {
            get { return (System.Windows.Media.Brush)GetValue(RadioMarkBrushHighlightProperty); }
            set { SetValue(RadioMarkBrushHighlightProperty, value); }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the instance of the radio button Grid.
        /// </summary>
        public Grid Radio
        {
            // Set by OnApplyTemplate and null until the template is applied.
            get;
            internal set;
        }
        /// <summary>
        /// Gets the instance of the ContentPresenter.
        /// </summary>
        public ContentPresenter ContentPresenter
        {
            get;
            internal set;
        }
        /// <summary>
        /// Gets the instance of the Grid.
        /// </summary>
        public Grid Layout
        {
            get;
            internal set;
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the RadioButton class.
        /// </summary>
        public RadioButton()
        {
            // Makes the framework look up the default style keyed by this derived type rather than
            // the base RadioButton style.
            this.DefaultStyleKey = typeof(RadioButton);
        }

        /// <summary>
        /// The template parts are fetched before the layout is applied. A RadioAlignment set
        /// earlier, for example in XAML, ran its callback while the parts were still null and
        /// returned early, so the layout is applied here again.
        /// </summary>
        public override void OnApplyTemplate()
        {


            base.OnApplyTemplate();
            Layout = base.GetTemplateChild(GridName) as Grid;          
            Radio = base.GetTemplateChild(RadioName) as Grid;
            ContentPresenter = base.GetTemplateChild(ContentName) as ContentPresenter;
            this.Checked += new RoutedEventHandler(RadioButton_Checked);
            this.Unchecked += new RoutedEventHandler(RadioButton_Unchecked);
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(RadioBox_IsEnabledChanged);

            ApplyRadioAlignment(this);
        }

        void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // The licensing check is skipped inside the design tool and otherwise runs on every
            // transition to checked.
            if (!System.ComponentModel.DesignerProperties.IsInDesignTool)
            {
                Licensing.LICheck(this);
            }

            SynchronizeRadioMarkBrushs();
        }

        private void RadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            SynchronizeRadioMarkBrushs();
        }
         void RadioBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SynchronizeRadioMarkBrushs();
        }

        #region Radio Alignment
        /// <summary>
        /// Gets or sets the alignment of the radio indicator.
        /// </summary>
        public AnchorStyles RadioAlignment
        {
            get { return (AnchorStyles)GetValue(RadioAlignmentProperty); }
            set { SetValue(RadioAlignmentProperty, value); }
        }

        /// <summary>
        /// Identifies the RadioAlignment dependency property.
        /// </summary>
        public static readonly DependencyProperty RadioAlignmentProperty = DependencyProperty.Register("RadioAlignment", typeof(AnchorStyles), typeof(RadioButton), new PropertyMetadata(AnchorStyles.Left, new PropertyChangedCallback(OnRadioAlignmentPropertyChanged)));

        /// <summary>
        /// Also runs when the property is set before the template exists; ApplyRadioAlignment then
        /// returns without doing anything.
        /// </summary>
        private static void OnRadioAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadioButton button = d as RadioButton;

            ApplyRadioAlignment(button);
        }

        /// <summary>
        /// Rearranges a layout grid that must have at least two columns and two rows. The mark
        /// takes a fixed 16-pixel track and the content takes the rest. Left and None put both in
        /// columns that span both rows, while Top and Bottom put both in rows that span both
        /// columns.
        /// </summary>
        private static void ApplyRadioAlignment(RadioButton RadioButton)
        {
            if (RadioButton != null)
            {

                if (RadioButton.Layout == null)
                    return;
                if (RadioButton.ContentPresenter == null || RadioButton.Radio == null)
                    return;
                // Combined flags such as Left|Top match none of the five cases, so the current
                // layout is left as it is.
                if (RadioButton.RadioAlignment != AnchorStyles.None && RadioButton.RadioAlignment != AnchorStyles.Left && RadioButton.RadioAlignment != AnchorStyles.Top && RadioButton.RadioAlignment != AnchorStyles.Right && RadioButton.RadioAlignment != AnchorStyles.Bottom)
                    return;

                if (RadioButton.RadioAlignment == AnchorStyles.Left || (RadioButton.RadioAlignment == AnchorStyles.None))
                {
                    // Left or None: column 0 is 16 px wide for the mark, column 1 is star-sized
                    // for the content, and both rows are Auto. With a 200 px wide control, the
                    // content therefore gets 184 px.
                    RadioButton.Layout.ColumnDefinitions[0].Width = new GridLength(16, GridUnitType.Pixel);
                    RadioButton.Layout.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                    // A default GridLength is an Auto length, so each row sizes to its content.
                    RadioButton.Layout.RowDefinitions[0].Height = new GridLength();
                    RadioButton.Layout.RowDefinitions[1].Height = new GridLength();
                    RadioButton.Radio.SetValue(Grid.ColumnProperty, 0);
                    RadioButton.Radio.SetValue(Grid.RowSpanProperty, 2);
                    RadioButton.Radio.SetValue(Grid.RowProperty, 0);

                    RadioButton.ContentPresenter.SetValue(Grid.ColumnProperty, 1);
                    RadioButton.ContentPresenter.SetValue(Grid.RowSpanProperty, 2);
                    RadioButton.ContentPresenter.SetValue(Grid.RowProperty, 0);
                }
                if (RadioButton.RadioAlignment == AnchorStyles.Right)
                {
                    // This mirrors the Left case: column 1 becomes the 16 px mark track and column
                    // 0 gives the content the rest of the width.
                    RadioButton.Layout.ColumnDefinitions[1].Width = new GridLength(16, GridUnitType.Pixel);
                    RadioButton.Layout.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                    RadioButton.Layout.RowDefinitions[0].Height = new GridLength();
                    RadioButton.Layout.RowDefinitions[1].Height = new GridLength();
                    RadioButton.Radio.SetValue(Grid.ColumnProperty, 1);

                    RadioButton.Radio.SetValue(Grid.RowProperty, 0);
                    RadioButton.Radio.SetValue(Grid.RowSpanProperty, 2);
                    RadioButton.ContentPresenter.SetValue(Grid.RowProperty, 0);
                    RadioButton.ContentPresenter.SetValue(Grid.ColumnProperty, 0);
                    RadioButton.ContentPresenter.SetValue(Grid.RowSpanProperty, 2);
                }
                if (RadioButton.RadioAlignment == AnchorStyles.Top)
                {
                    // Both columns become Auto, and the column spans of 2 below let the mark and
                    // the content stretch across the full width.
                    RadioButton.Layout.ColumnDefinitions[1].Width = new GridLength();
                    RadioButton.Layout.ColumnDefinitions[0].Width = new GridLength();
                    // GridLength(16) is a pixel length, so the mark row is 16 px tall above a
                    // star-sized content row.
                    RadioButton.Layout.RowDefinitions[0].Height = new GridLength(16);
                    RadioButton.Layout.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                    RadioButton.Radio.SetValue(Grid.ColumnProperty, 0);
                    RadioButton.Radio.SetValue(Grid.RowSpanProperty, 1);
                    RadioButton.Radio.SetValue(Grid.RowProperty, 0);
                    RadioButton.Radio.SetValue(Grid.ColumnSpanProperty, 2);
                    RadioButton.ContentPresenter.SetValue(Grid.RowProperty, 1);
                    RadioButton.ContentPresenter.SetValue(Grid.ColumnProperty, 0);
                    RadioButton.ContentPresenter.SetValue(Grid.RowSpanProperty, 1);
                    RadioButton.ContentPresenter.SetValue(Grid.ColumnSpanProperty, 2);
                }
                if (RadioButton.RadioAlignment == AnchorStyles.Bottom)
                {
                    RadioButton.Layout.ColumnDefinitions[1].Width = new GridLength();
                    RadioButton.Layout.ColumnDefinitions[0].Width = new GridLength();
                    // This mirrors the Top case: the 16 px row is row 1 at the bottom, and the
                    // content fills row 0.
                    RadioButton.Layout.RowDefinitions[1].Height = new GridLength(16);
                    RadioButton.Layout.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                    RadioButton.Radio.SetValue(Grid.ColumnProperty, 0);
                    RadioButton.Radio.SetValue(Grid.RowSpanProperty, 1);
                    RadioButton.Radio.SetValue(Grid.RowProperty, 1);
                    RadioButton.Radio.SetValue(Grid.ColumnSpanProperty, 2);
                    RadioButton.ContentPresenter.SetValue(Grid.RowProperty, 0);
                    RadioButton.ContentPresenter.SetValue(Grid.ColumnProperty, 0);
                    RadioButton.ContentPresenter.SetValue(Grid.RowSpanProperty, 1);
                    RadioButton.ContentPresenter.SetValue(Grid.ColumnSpanProperty, 2);
                }
            }
        }
        #endregion

        /// <summary>
        /// Toggles RadioButtons state
        /// </summary>
        public void Toggle()
        {
            // This relies on the base class OnToggle to move the check state along, which in turn
            // raises Checked or Unchecked and so resynchronizes the mark brush.
            this.OnToggle();
        }

        /// <summary>
        /// Updates the radio mark brush from the pressed, highlight and disabled brushes.
        /// </summary>
        protected virtual void SynchronizeRadioMarkBrushs()
        {
            // Later checks overwrite earlier ones, so precedence is disabled, then hover, then
            // pressed or checked. When none applies the local brush is cleared, so the styled or
            // default brush shows again.
            if (this.IsPressed || (this.IsChecked.HasValue && this.IsChecked.Value))
            {
                // Example: the button is checked and hovered. RadioMarkBrush is first set to the
                // pressed brush, then replaced by the highlight brush. When the pointer leaves,
                // OnMouseLeave runs this method again and the pressed brush comes back.
                this.RadioMarkBrush = this.RadioMarkBrushPressed;
            }
            if (this.IsMouseOver)
            {
                this.RadioMarkBrush = this.RadioMarkBrushHighlight;
            }
            if (!this.IsEnabled)
            {
                this.RadioMarkBrush = this.RadioMarkBrushDisabled;
            }
            if (this.IsEnabled && !this.IsMouseOver && !this.IsPressed && !(this.IsChecked.HasValue && this.IsChecked.Value))
            {
                // ClearValue removes the local value instead of assigning null, so a style setter,
                // or the null default, takes effect again.
                this.ClearValue(RadioMarkBrushProperty);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Subscribers see the key before the base handling runs.
            this.OnEditorKeyPressed(e);
            base.OnKeyDown(e);

        }

        /// <summary>
        /// Raised from OnKeyDown for every key that reaches this control, with the same event
        /// arguments.
        /// </summary>
        public event EventHandler<KeyEventArgs> EditorKeyPressed;


        protected virtual void OnEditorKeyPressed(KeyEventArgs args)
        {
            if (EditorKeyPressed != null)
                EditorKeyPressed(this, args);

        }

        /// <summary>
        /// Each mouse override calls base first, so the state that the base class tracks, such as
        /// IsMouseOver and IsPressed, is current when the brush is chosen.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            this.SynchronizeRadioMarkBrushs();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.SynchronizeRadioMarkBrushs();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.SynchronizeRadioMarkBrushs();
        }

        /// <summary>
        /// Resynchronizing on move keeps the brush in step with any state change that happens while
        /// the pointer stays over the control.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            this.SynchronizeRadioMarkBrushs();
        }

        /// <summary>
        /// The right button does not press a radio button, so this resync mostly reapplies the
        /// hover brush.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            this.SynchronizeRadioMarkBrushs();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // IsPressed is cleared by the base handling here, so a button that is not checked
            // falls back to the highlight brush while hovered.
            base.OnMouseLeftButtonUp(e);
            this.SynchronizeRadioMarkBrushs();
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            this.SynchronizeRadioMarkBrushs();
        }
    }
}
