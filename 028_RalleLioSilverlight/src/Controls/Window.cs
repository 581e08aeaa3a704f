using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Where a window appears when it is shown.
    /// </summary>
    public enum WindowStartupLocation
    {
        /// <summary>
        /// The window keeps the position it was given.
        /// </summary>
        Manual,

        /// <summary>
        /// The window is centred in the application's area.
        /// </summary>
        CenterScreen,

        /// <summary>
        /// The window is centred over the window that opens it.
        /// </summary>
        CenterOwner
    }

    /// <summary>
    /// A window with a header and a close button, shown and hidden in place.
    /// </summary>
    [TemplatePart(Name = Window.ElementCloseButtonName, Type = typeof(Button))]
    [Description("Represents a window with a header that can be shown and hidden.")]
    public class Window : ContentControl
    {
        public const string ElementCloseButtonName = "CloseButton";

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(Window), null);

        public static readonly DependencyProperty MinimizeButtonVisibilityProperty =
            DependencyProperty.Register("MinimizeButtonVisibility", typeof(Visibility), typeof(Window), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty MaximizeButtonVisibilityProperty =
            DependencyProperty.Register("MaximizeButtonVisibility", typeof(Visibility), typeof(Window), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty WindowStartupLocationProperty =
            DependencyProperty.Register("WindowStartupLocation", typeof(WindowStartupLocation), typeof(Window), new PropertyMetadata(WindowStartupLocation.Manual));

        private Button closeButton;

        public Window()
        {
            this.DefaultStyleKey = typeof(Window);
        }

        /// <summary>
        /// Occurs when the window is hidden.
        /// </summary>
        [Category("Action")]
        public event EventHandler Close;

        [Category("Appearance")]
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        [Category("Appearance")]
        public Visibility MinimizeButtonVisibility
        {
            get { return (Visibility)GetValue(MinimizeButtonVisibilityProperty); }
            set { SetValue(MinimizeButtonVisibilityProperty, value); }
        }

        [Category("Appearance")]
        public Visibility MaximizeButtonVisibility
        {
            get { return (Visibility)GetValue(MaximizeButtonVisibilityProperty); }
            set { SetValue(MaximizeButtonVisibilityProperty, value); }
        }

        [Category("Layout")]
        public WindowStartupLocation WindowStartupLocation
        {
            get { return (WindowStartupLocation)GetValue(WindowStartupLocationProperty); }
            set { SetValue(WindowStartupLocationProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (closeButton != null)
            {
                closeButton.Click -= new RoutedEventHandler(closeButton_Click);
            }
            closeButton = GetTemplateChild(ElementCloseButtonName) as Button;
            if (closeButton != null)
            {
                closeButton.Click += new RoutedEventHandler(closeButton_Click);
            }
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Shows the window, centred in the application's area when its start-up location says so.
        /// </summary>
        public void Show()
        {
            if (WindowStartupLocation == WindowStartupLocation.CenterScreen && Application.Current != null)
            {
                double width = double.IsNaN(Width) ? ActualWidth : Width;
                double height = double.IsNaN(Height) ? ActualHeight : Height;
                Canvas.SetLeft(this, Math.Max(0, (Application.Current.Host.Content.ActualWidth - width) / 2));
                Canvas.SetTop(this, Math.Max(0, (Application.Current.Host.Content.ActualHeight - height) / 2));
            }
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Lets go of the close button of the template.
        /// </summary>
        public void Dispose()
        {
            if (closeButton != null)
            {
                closeButton.Click -= new RoutedEventHandler(closeButton_Click);
                closeButton = null;
            }
        }

        /// <summary>
        /// Hides the window and raises Close.
        /// </summary>
        public void Hide()
        {
            Visibility = Visibility.Collapsed;
            if (Close != null)
            {
                Close(this, EventArgs.Empty);
            }
        }
    }
}
