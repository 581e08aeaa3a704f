using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a window shown over the application, which it covers with an overlay while it is
    /// open. Setting DialogResult closes it.
    /// </summary>
    [TemplatePart(Name = ChildWindow.CloseButtonName, Type = typeof(Button))]
    [Description("Represents a window shown over the application.")]
    public class ChildWindow : ContentControl
    {
        #region Fields

        private const string CloseButtonName = "CloseButton";

        /// <summary>
        /// Identifies the Title dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(ChildWindow), null);

        /// <summary>
        /// Identifies the TitleBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleBackgroundProperty = DependencyProperty.Register("TitleBackground", typeof(Brush), typeof(ChildWindow), null);

        /// <summary>
        /// Identifies the ResizeMode dependency property.
        /// </summary>
        public static readonly DependencyProperty ResizeModeProperty = DependencyProperty.Register("ResizeMode", typeof(ResizeMode), typeof(ChildWindow), new PropertyMetadata(ResizeMode.NoResize));

        /// <summary>
        /// Identifies the WindowMode dependency property.
        /// </summary>
        public static readonly DependencyProperty WindowModeProperty = DependencyProperty.Register("WindowMode", typeof(WindowMode), typeof(ChildWindow), new PropertyMetadata(WindowMode.CanClose));

        /// <summary>
        /// Identifies the WindowStartupLocation dependency property.
        /// </summary>
        public static readonly DependencyProperty WindowStartupLocationProperty = DependencyProperty.Register("WindowStartupLocation", typeof(WindowStartupLocation), typeof(ChildWindow), new PropertyMetadata(WindowStartupLocation.CenterScreen));

        private Popup popup;
        private Button closeButton;
        private bool? dialogResult;

        #endregion Fields

        /// <summary>
        /// Creates a new instance of the ChildWindow class.
        /// </summary>
        public ChildWindow()
        {
            this.DefaultStyleKey = typeof(ChildWindow);
        }

        #region Events

        /// <summary>
        /// Occurs when the window has opened.
        /// </summary>
        public event EventHandler Opened;

        /// <summary>
        /// Occurs when the window is about to close; a handler can cancel it.
        /// </summary>
        public event EventHandler<CancelEventArgs> Closing;

        /// <summary>
        /// Occurs when the window has closed.
        /// </summary>
        public event EventHandler Closed;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets or sets the title shown in the title bar.
        /// </summary>
        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background of the title bar.
        /// </summary>
        public Brush TitleBackground
        {
            get { return (Brush)GetValue(TitleBackgroundProperty); }
            set { SetValue(TitleBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the window can be resized.
        /// </summary>
        public ResizeMode ResizeMode
        {
            get { return (ResizeMode)GetValue(ResizeModeProperty); }
            set { SetValue(ResizeModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets which of the close, minimize and maximize buttons the window has.
        /// </summary>
        public WindowMode WindowMode
        {
            get { return (WindowMode)GetValue(WindowModeProperty); }
            set { SetValue(WindowModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets where the window appears.
        /// </summary>
        public WindowStartupLocation WindowStartupLocation
        {
            get { return (WindowStartupLocation)GetValue(WindowStartupLocationProperty); }
            set { SetValue(WindowStartupLocationProperty, value); }
        }

        /// <summary>
        /// Gets whether the window is open.
        /// </summary>
        public bool IsOpen { get; private set; }

        /// <summary>
        /// Gets or sets the answer of the window. Setting it closes an open window.
        /// </summary>
        public bool? DialogResult
        {
            get
            {
                return this.dialogResult;
            }
            set
            {
                this.dialogResult = value;
                if (this.IsOpen)
                {
                    this.Close();
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Opens the window over an overlay that covers the application.
        /// </summary>
        public void ShowDialog()
        {
            if (this.IsOpen)
            {
                return;
            }
            Size screen = new Size(Application.Current.Host.Content.ActualWidth, Application.Current.Host.Content.ActualHeight);
            Canvas overlay = this.Parent as Canvas;
            if (overlay == null)
            {
                overlay = new Canvas();
                overlay.Children.Add(new Border { Width = screen.Width, Height = screen.Height, Background = new SolidColorBrush(Color.FromArgb(0x40, 0, 0, 0)) });
                overlay.Children.Add(this);
                this.popup = new Popup { Child = overlay };
            }
            if (this.WindowStartupLocation == WindowStartupLocation.CenterScreen)
            {
                Canvas.SetLeft(this, Math.Max(0, (screen.Width - (double.IsNaN(this.Width) ? this.ActualWidth : this.Width)) / 2));
                Canvas.SetTop(this, Math.Max(0, (screen.Height - (double.IsNaN(this.Height) ? this.ActualHeight : this.Height)) / 2));
            }
            this.popup.IsOpen = true;
            this.IsOpen = true;
            // As in Silverlight, Opened comes once the window has opened, after ShowDialog has returned.
            this.Dispatcher.BeginInvoke(() =>
            {
                if (this.Opened != null)
                {
                    this.Opened(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// Closes the window unless a Closing handler cancels.
        /// </summary>
        private void Close()
        {
            CancelEventArgs args = new CancelEventArgs();
            this.OnClosing(args);
            if (args.Cancel)
            {
                return;
            }
            this.popup.IsOpen = false;
            this.IsOpen = false;
            if (this.Closed != null)
            {
                this.Closed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises Closing; a handler or an override can cancel the close.
        /// </summary>
        protected virtual void OnClosing(CancelEventArgs e)
        {
            if (this.Closing != null)
            {
                this.Closing(this, e);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.closeButton != null)
            {
                this.closeButton.Click -= new RoutedEventHandler(closeButton_Click);
            }
            this.closeButton = GetTemplateChild(CloseButtonName) as Button;
            if (this.closeButton != null)
            {
                this.closeButton.Click += new RoutedEventHandler(closeButton_Click);
            }
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #endregion Methods
    }
}
