using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using RalleLio.Utilities;
using System.Collections.Generic;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The RalleLio Palette control.
    /// </summary>
    [TemplatePart(Name = GridName, Type = typeof(Grid))]
    public class Palette : Control
    {
        #region Fields

        /// <summary>
        /// The layout grid template part.
        /// </summary>
        private const string GridName = "LayoutGrid";

        /// <summary>
        /// The size of the color boxes.
        /// </summary>
        private Size colorBoxSize = new Size(12, 12);

        /// <summary>
        /// The border of the colors boxes list.
        /// </summary>
        private List<Border> colorBorders = new List<Border>();

        /// <summary>
        /// The colors' collection.
        /// </summary>
        private ObservableCollection<Color> colors;

        #endregion Fields


        #region Delegates / Events

        /// <summary>
        /// Raised when the selected color is changed.
        /// </summary>
        public event EventHandler SelectionChanged;

        #endregion Delegates / Events


        #region PROPERTIES

        /// <summary>
        /// Occurs when the selected border brush is changed.
        /// </summary>
        /// <param name="d">The target class.</param>
        /// <param name="e">The arguments</param>
        private static void OnSelectedBorderBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Palette textBox = d as Palette;
            if (textBox != null)
            {
                // A change of the selected border brush is reported as a selection change, even
                // though the selected color stays the same.
                textBox.OnSelectionChanged();
            }
        }
        /// <summary>
        /// The selected border brush dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedBorderBrushProperty =
            DependencyProperty.Register
    ("SelectedBorderBrush",
    typeof(Brush),
    typeof(Palette),
    new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 0, 0, 0)),
    OnSelectedBorderBrushPropertyChanged));

        /// <summary>
        /// Gets the color value of the selected border.
        /// </summary>
        public Brush SelectedBorderBrush
        {
            get { return (Brush)GetValue(SelectedBorderBrushProperty); }
            set { SetValue(SelectedBorderBrushProperty, value); }
        }



        /// <summary>
        /// Occurs when the selected color is changed.
        /// </summary>
        /// <param name="d">The target class.</param>
        /// <param name="e">The arguments</param>
        private static void OnSelectedColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Palette palette = (d as Palette);
            if(palette != null)
            {
                // The highlight is applied before the event is raised, so SelectionChanged
                // handlers already see the new swatch marked.
                palette.ApplySelectedColor();
                // ClearSelection sets this flag while it resets the color, so clearing does not
                // raise SelectionChanged.
                if (!palette.StopSelectionEvents)
                {
                    palette.OnSelectionChanged();
                }
            }
        }
        internal void ApplySelectedColor()
        {
            // Every swatch is returned to the normal brush first, so at most one swatch shows the
            // selected brush after this runs.
            this.ResetSelection();
            foreach (Border border in colorBorders)
            {
                // Each swatch Border built by RefreshView holds a Canvas whose Background is a
                // SolidColorBrush, so both casts resolve for borders in this list.
                SolidColorBrush backgroundBrush = (border.Child as Canvas).Background as SolidColorBrush;

                if (backgroundBrush != null)
                {
                    // Only the first swatch matching SelectedColor is highlighted; the break
                    // leaves any later duplicate of the same color with the normal border.
                    if (backgroundBrush.Color.Equals(this.SelectedColor))
                    {
                        Canvas canvasLocal = (border.Child as Canvas);
                        canvasLocal.Margin = new Thickness(0);
                        border.BorderThickness = new Thickness(1);
                        border.BorderBrush = this.SelectedBorderBrush;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// The selected color dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register
    ("SelectedColor",
    typeof(Color),
    typeof(Palette),
    new PropertyMetadata(Color.FromArgb(0, 0, 0, 0),
    OnSelectedColorPropertyChanged));

        /// <summary>
        /// Gets the selected color.
        /// </summary>
        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }



        /// <summary>
        /// occurs when the color horizontal spacing is changed.
        /// </summary>
        /// <param name="d">The target class.</param>
        /// <param name="e">The arguments</param>
        private static void OnColorHorizontalSpacingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Palette palette = (d as Palette);
            if (palette != null)
            {
                palette.RefreshView();
            }
        }
        /// <summary>
        /// The color horizontal spacing dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorHorizontalSpacingProperty =
            DependencyProperty.Register
    ("ColorHorizontalSpacing",
    typeof(double),
    typeof(Palette),
    new PropertyMetadata((double)4,
    OnColorHorizontalSpacingPropertyChanged));

        /// <summary>
        /// Gets or sets the horizontal spacing of the single colors.
        /// </summary>
        public double ColorHorizontalSpacing
        {
            get { return (double)GetValue(ColorHorizontalSpacingProperty); }
            set { SetValue(ColorHorizontalSpacingProperty, value); }
        }



        /// <summary>
        /// Occurs when the color vertical spacing is changed.
        /// </summary>
        /// <param name="d">The target class.</param>
        /// <param name="e">The arguments</param>
        private static void OnColorVerticalSpacingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Palette palette = (d as Palette);
            if (palette != null)
            {
                palette.RefreshView();
            }
        }
        /// <summary>
        /// The color vertical spacing dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorVerticalSpacingProperty =
            DependencyProperty.Register
    ("ColorverticalSpacing",
    typeof(double),
    typeof(Palette),
    new PropertyMetadata((double)0,
    OnColorVerticalSpacingPropertyChanged));

        /// <summary>
        /// Gets or sets the vertical spacing of the single colors.
        /// </summary>
        public double ColorVerticalSpacing
        {
            get { return (double)GetValue(ColorVerticalSpacingProperty); }
            set { SetValue(ColorVerticalSpacingProperty, value); }
        }



        /// <summary>
        /// Occurs when the palette row spacing is changed.
        /// </summary>
        /// <param name="d">The target class.</param>
        /// <param name="e">The arguments</param>
        private static void OnPaletteRowSpacingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Palette palette = (d as Palette);
            if (palette != null)
            {
                palette.RefreshView();
            }
        }

        /// <summary>
        /// The palette row spacing dependency property.
        /// </summary>
        public static readonly DependencyProperty PaletteRowSpacingProperty =
            DependencyProperty.Register
    ("PaletteRowSpacing",
    typeof(double),
    typeof(Palette),
    new PropertyMetadata((double)0,
    OnPaletteRowSpacingPropertyChanged));

        /// <summary>
        /// Gets or sets the vertical spacing between the rows.
        /// </summary>
        public double PaletteRowSpacing
        {
            get { return (double)GetValue(PaletteRowSpacingProperty); }
            set { SetValue(PaletteRowSpacingProperty, value); }
        }



        /// <summary>
        /// Occurs when the palette first row spacing is changed.
        /// </summary>
        /// <param name="d">The target class.</param>
        /// <param name="e">The arguments</param>
        private static void OnPaletteFirstRowSpacingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Palette palette = (d as Palette);
            if (palette != null)
            {
                palette.RefreshView();
            }
        }

        /// <summary>
        /// The palette first row spacing dependency property.
        /// </summary>
        public static readonly DependencyProperty PaletteFirstRowSpacingProperty =
            DependencyProperty.Register
    ("PaletteFirstRowSpacing",
    typeof(double),
    typeof(Palette),
    new PropertyMetadata((double)5,
    OnPaletteFirstRowSpacingPropertyChanged));

        /// <summary>
        /// Gets or sets the vertical spacing between the first row and the header of the control.
        /// </summary>
        public double PaletteFirstRowSpacing
        {
            get { return (double)GetValue(PaletteFirstRowSpacingProperty); }
            set { SetValue(PaletteFirstRowSpacingProperty, value); }
        }



        /// <summary>
        /// Occurs when the palette columns are changed.
        /// </summary>
        /// <param name="d">The target class.</param>
        /// <param name="e">The arguments</param>
        private static void OnPaletteColumnsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Palette palette = (d as Palette);
            if (palette != null)
            {
                // Values below 1 are replaced with 1. Setting the property again re-enters this
                // callback, and that second call refreshes the view, so the return avoids a second
                // refresh. This also keeps the division and modulo-style row math in RefreshView
                // from seeing zero.
                if ((int)e.NewValue < 1)
                {
                    palette.PaletteColumns = 1;
                    return;
                }

                palette.RefreshView();
            }
        }

        /// <summary>
        /// The palette columns dependency property.
        /// </summary>
        public static readonly DependencyProperty PaletteColumnsProperty =
            DependencyProperty.Register
    ("PaletteColumns",
    typeof(int),
    typeof(Palette),
    new PropertyMetadata(10,
    OnPaletteColumnsPropertyChanged));

        /// <summary>
        /// Gets or sets the number of palette columns.
        /// </summary>
        public int PaletteColumns
        {
            get { return (int)GetValue(PaletteColumnsProperty); }
            set { SetValue(PaletteColumnsProperty, value); }
        }



        /// <summary>
        /// Occurs when the header background is changed.
        /// </summary>
        /// <param name="d">The target class.</param>
        /// <param name="e">The arguments</param>
        private static void OnHeaderBackgroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Palette palette = (d as Palette);
        }
        /// <summary>
        /// The header background dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty =
            DependencyProperty.Register
    ("HeaderBackground",
    typeof(Brush),
    typeof(Palette),
    new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
    OnHeaderBackgroundPropertyChanged));

        /// <summary>
        /// Gets or sets the Header background.
        /// </summary>
        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }




        /// <summary>
        /// Occurs when the IsHeaderVisible is changed.
        /// </summary>
        /// <param name="d">The target class.</param>
        /// <param name="e">The arguments</param>
        private static void OnHeaderVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Palette palette = (d as Palette);
        }
        /// <summary>
        /// The IsHeaderVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderVisibilityProperty =
            DependencyProperty.Register
    ("HeaderVisibility",
    typeof(Visibility),
    typeof(Palette),
    new PropertyMetadata(Visibility.Visible,
    OnHeaderVisibilityPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating if the header will be visible.
        /// </summary>
        public Visibility HeaderVisibility
        {
            get { return (Visibility)GetValue(HeaderVisibilityProperty); }
            set { SetValue(HeaderVisibilityProperty, value); }
        }



        /// <summary>
        /// Occurs when the Header text is changed.
        /// </summary>
        /// <param name="d">The target class.</param>
        /// <param name="e">The arguments</param>
        private static void OnHeaderTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Palette palette = (d as Palette);
        }
        /// <summary>
        /// The Header text dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderTextProperty =
            DependencyProperty.Register
    ("HeaderText",
    typeof(string),
    typeof(Palette),
    new PropertyMetadata("Standard Colors",
    OnHeaderTextPropertyChanged));

        /// <summary>
        /// Gets or sets the header text.
        /// </summary>
        public string HeaderText
        {
            get { return (string)GetValue(HeaderTextProperty); }
            set { SetValue(HeaderTextProperty, value); }
        }

        #endregion PROPERTIES


        #region METHODS

        /// <summary>
        /// Determines whether the element contains the specified color.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <returns>
        /// 	<c>true</c> if [contains] [the specified color]; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(Color color)
        {
            // Colors never returns null, because its getter creates the collection on first use,
            // so this guard only protects against changes to that getter.
            if (this.Colors == null)
            {
                return false;
            }

            return this.Colors.Contains(color);
        }




        /// <summary>
        /// Gets or sets the size of the color box.
        /// </summary>
        /// <value>The size of the color box.</value>
        public Size ColorBoxSize
        {
            // This is a plain field, not a dependency property, so changing it does not rebuild
            // the layout until the next refresh.
            get { return colorBoxSize; }
            set { colorBoxSize = value; }
        }



        #endregion METHODS


        #region OTHERS

        /// <summary>
        /// Indicates whether the selection changed event is suppressed.
        /// </summary>
        internal bool StopSelectionEvents;

        /// <summary>
        /// Gets or sets the layout grid.
        /// </summary>
        /// <value>The layout grid.</value>
        private StackPanel LayoutGrid { get; set; }


        /// <summary>
        /// Handles the <see cref="E:System.Windows.Controls.Control.ApplyTemplate"/> event.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The direct cast throws if the template's LayoutGrid part is not a StackPanel, even
            // though the TemplatePart attribute declares it as a Grid. If the part is missing, the
            // value is null and RefreshView does nothing.
            LayoutGrid = (StackPanel)this.GetTemplateChild(GridName);


            RefreshView();
        }


        /// <summary>
        /// Refreshes the layout with the new settings.
        /// </summary>
        protected virtual void RefreshView()
        {
            // Property callbacks can fire before the template is applied; the layout is then built
            // later by OnApplyTemplate.
            if (LayoutGrid == null)
            {
                return;
            }

            // Reading through the property makes sure the default colors exist and are observed
            // before the layout is built.
            ObservableCollection<Color> data = this.Colors;

            int totalControls = data.Count;
            // Whole rows only, e.g. 25 colors in 10 columns gives 2; a partial last row is not
            // counted here.
            int columnRows = totalControls / this.PaletteColumns;

            int tempCount = 0;
            int rowCount = 0;
            int columnCount = 0;

            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;

            // Everything is rebuilt from scratch, so swatch borders, margins and handlers from an
            // earlier layout never survive a refresh.
            LayoutGrid.Children.Clear();
            LayoutGrid.Children.Add(sp);

            // colorBorders must stay in the same order as the swatches on screen, because the
            // edge-row checks below and in canvas_MouseLeave use list positions as grid positions.
            colorBorders.Clear();
            foreach (var dataCtrl in (ObservableCollection<Color>)data)
            {
                // A new row starts after every PaletteColumns items. With 10 columns, item 10
                // opens row 1 and item 20 opens row 2.
                if (tempCount >= this.PaletteColumns * (rowCount + 1))
                {
                    rowCount = rowCount + 1;

                    columnCount = 0;
                    sp = new StackPanel();
                    sp.Orientation = Orientation.Horizontal;
                    // Only the gap under the first row uses PaletteFirstRowSpacing; every later
                    // row uses PaletteRowSpacing.
                    if (rowCount == 1)
                    {
                        sp.Margin = new Thickness(0, this.PaletteFirstRowSpacing, 0, 0);
                    }
                    else
                    {
                        sp.Margin = new Thickness(0, this.PaletteRowSpacing, 0, 0);
                    }

                    LayoutGrid.Children.Add(sp);
                }


                Canvas canvas = new Canvas();
                SolidColorBrush backColor = new SolidColorBrush((Color)dataCtrl);
                canvas.Background = backColor;

                Border c = new Border();

                c.Width = this.ColorBoxSize.Width;
                c.Height = this.ColorBoxSize.Height;

                c.BorderThickness = new Thickness(1);
                c.BorderBrush = this.BorderBrush;
                if (((Color)dataCtrl).Equals(this.SelectedColor))
                {
                    c.BorderBrush = this.SelectedBorderBrush;
                }
                c.Child = canvas;
                colorBorders.Add(c);

                // The first swatch of each row gets no left margin, so rows stay aligned on the
                // left edge.
                if (columnCount >= 1)
                {
                    c.Margin = new Thickness(
                        this.ColorHorizontalSpacing,
                            this.ColorVerticalSpacing,
                            0,
                            0);
                }


                canvas.Margin = new Thickness(0, 0, 0, 0);

                sp.Children.Add(c);

                // The handlers are attached to fresh canvases on each refresh. The old canvases
                // are dropped with the cleared children, so handlers are not stacked.
                canvas.MouseEnter += new MouseEventHandler(canvas_MouseEnter);
                canvas.MouseLeave += new MouseEventHandler(canvas_MouseLeave);
                canvas.MouseLeftButtonDown += new MouseButtonEventHandler(canvas_MouseLeftButtonDown);
                tempCount++;
                columnCount++;
            }
            foreach (Border c in colorBorders)
            {
                // IndexOf searches the list on each pass, so this loop costs time that grows with
                // the square of the swatch count.
                int index = colorBorders.IndexOf(c);
                // Swatches in the first PaletteColumns positions and in the last PaletteColumns
                // positions keep a full border. Inner swatches drop the bottom edge so that
                // stacked rows do not draw a doubled line. With 25 colors and 10 columns, indexes
                // 0-9 and 15-24 get a full border.
                if (index < this.PaletteColumns || index >= colorBorders.Count - this.PaletteColumns)
                {
                    c.BorderThickness = new Thickness(1);
                }
                else
                {
                    c.BorderThickness = new Thickness(1, 1, 1, 0);
                }
            }
        }

        /// <summary>
        /// The on selection changed method.
        /// </summary>
        protected virtual void OnSelectionChanged()
        {
            // The delegate is read twice here, so a handler removed on another thread between the
            // check and the call could cause a null call.
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Clears the selection.
        /// </summary>
        internal void ResetSelection()
        {
            // Before the template is applied there are no swatches to reset.
            if (this.LayoutGrid == null)
            {
                return;
            }
            foreach (Border c in colorBorders)
            {
                Canvas canvasLocal = (c.Child as Canvas);
                canvasLocal.Margin = new Thickness(0);
                c.BorderBrush = this.BorderBrush;
            }
        }

        /// <summary>
        /// The method used to clear the selection.
        /// </summary>
        public void ClearSelection()
        {
            StopSelectionEvents = true;
            // new Color() is transparent black, the same value as the property default, so after a
            // clear no palette swatch matches unless the collection holds that color.
            SelectedColor = new Color();
            // Called explicitly, because setting a value equal to the current one fires no
            // property-change callback.
            ResetSelection();
            StopSelectionEvents = false;
        }
        #endregion OTHERS


        #region EVENTS HANDLING

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the canvas control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Canvas canvas = sender as Canvas;
            // Selecting goes through the SelectedColor property, so the highlight and the
            // SelectionChanged event both come from its change callback. Clicking the color that
            // is already selected changes nothing and raises no event.
            SelectedColor = (canvas.Background as SolidColorBrush).Color;
        }
        /// <summary>
        /// Handles the MouseLeave event of the canvas control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        void canvas_MouseLeave(object sender, MouseEventArgs e)
        {
            Canvas canvas = sender as Canvas;
            Border parent = canvas.Parent as Border;

            Color bgColor = (canvas.Background as SolidColorBrush).Color;

            canvas.Margin = new Thickness(0);

            // The selected swatch keeps its highlight after hover and skips the normal-border
            // restore below.
            if (bgColor.Equals(this.SelectedColor))
            {
                parent.BorderThickness = new Thickness(1);
                parent.BorderBrush = this.SelectedBorderBrush;
                return;
            }

            int index = colorBorders.IndexOf(parent);
            // This restores the same edge rule that RefreshView applies, so a swatch the pointer
            // leaves gets back the border thickness it had before.
            if (index < PaletteColumns || index >= colorBorders.Count - PaletteColumns)
            {
                parent.BorderThickness = new Thickness(1);
            }
            else
            {
                parent.BorderThickness = new Thickness(1, 1, 1, 0);
            }


            parent.BorderBrush = this.BorderBrush;

        }
        /// <summary>
        /// Handles the MouseEnter event of the canvas control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        void canvas_MouseEnter(object sender, MouseEventArgs e)
        {
            Canvas canvas = sender as Canvas;
            Border parent = (canvas.Parent as Border);
            // The 1-pixel inset together with the forced full border gives the hover frame;
            // canvas_MouseLeave undoes both.
            canvas.Margin = new Thickness(1);
            parent.BorderThickness = new Thickness(1);
            parent.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 168, 81));
        }
        /// <summary>
        /// Handles the <see cref="E:System.Windows.UIElement.MouseMove"/> event.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point ePt = e.GetPosition(this);
            base.OnMouseMove(e);
        }

        #endregion EVENTS HANDLING


        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Palette"/> class.
        /// </summary>
        public Palette()
        {
            this.DefaultStyleKey = typeof(Palette);
        }
        #endregion Constructor



        #region Colors

        /// <summary>
        /// Gets the color collection.
        /// </summary>
        /// <value>The color collection.</value>
        public ObservableCollection<Color> Colors
        {
            get
            {
                // The collection is created lazily with the predefined colors, and the handler is
                // attached once, so edits made through Colors trigger a layout rebuild.
                if (this.colors == null)
                {
                    this.colors = this.GetColors();
                    this.colors.CollectionChanged += new NotifyCollectionChangedEventHandler(colors_CollectionChanged);
                }

                return this.colors;
            }
        }
        void colors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes made before the template exists are picked up later by the RefreshView call
            // in OnApplyTemplate.
            if (this.LayoutGrid == null)
            {
                return;
            }

            this.LayoutGrid.Children.Clear();

            this.RefreshView();
        }
        /// <summary>
        /// Gets a collection containing some predefined colors.
        /// </summary>
        /// <returns>A collection containing some predefined colors.</returns>
        public ObservableCollection<Color> GetColors()
        {
            // Each call returns a new collection; only the one first stored by the Colors getter
            // is observed for changes.
            ObservableCollection<Color> col = new ObservableCollection<Color>();
            col.Add(ColorUtility.FromHtml("#FFC00000"));
            col.Add(ColorUtility.FromHtml("#FFFF0000"));
            col.Add(ColorUtility.FromHtml("#FFFFC000"));
            col.Add(ColorUtility.FromHtml("#FFFFFF00"));
            col.Add(ColorUtility.FromHtml("#FF92D050"));
            col.Add(ColorUtility.FromHtml("#FF00B050"));
            col.Add(ColorUtility.FromHtml("#FF00B0F0"));
            col.Add(ColorUtility.FromHtml("#FF0070C0"));
            col.Add(ColorUtility.FromHtml("#FF002060"));
            col.Add(ColorUtility.FromHtml("#FF7030A0"));

            return col;
        }

        #endregion
    }
}
