using System.Windows;
using System.Windows.Automation.Peers;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
using System;
using System.Windows.Media.Animation;
using RalleLio.Utilities;
using System.Windows.Automation;
namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// A Canvas that holds KeyTip children for ribbon elements that carry the attached Text
    /// property, and maps key releases anywhere in the application to those tips' commands.
    /// </summary>
    public class KeyTipService : Canvas
    {

        /// <summary>
        /// Identifies a dependency property of which the value indicates the input key associated with the given UIElement
        /// </summary>
        public static DependencyProperty KeyProperty = DependencyProperty.RegisterAttached("Key", typeof(Key), typeof(KeyTipService), new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Gets the input key for the specific element.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Key GetKey(DependencyObject obj)
        {
            return (Key)obj.GetValue(KeyProperty);
        }

        /// <summary>
        /// Sets the input key for the specific element.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetKey(DependencyObject obj, Key value)
        {
            obj.SetValue(KeyProperty, value);
        }

        /// <summary>
        /// Identifies a dependency property of which the value indicates the key tip text for the associated with the given UIElement
        /// </summary>
        public static DependencyProperty TextProperty = DependencyProperty.RegisterAttached("Text", typeof(string), typeof(KeyTipService), new PropertyMetadata(""));

        /// <summary>
        /// Gets the key tip text associated with the given element.
        /// </summary>
        public static string GetText(DependencyObject obj)
        {
            return (string)obj.GetValue(TextProperty);
        }

        /// <summary>
        /// Sets the key tip text for the associated with the given UIElement.
        /// </summary>
        public static void SetText(DependencyObject obj, string value)
        {
            obj.SetValue(TextProperty, value);
        }

        /// <summary>
        /// Identifies a dependency property of which the value indicates a command associated with the given UIElement.
        /// </summary>
        public static DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(KeyTipService), new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Gets a command associated with the given element.
        /// </summary>
        public static ICommand GetCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(CommandProperty);
        }

        /// <summary>
        /// Sets a command associated with the given element.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Identifies a dependency property of which the value indicates a command parameter associated with the given UIElement. 
        /// </summary>
        public static DependencyProperty CommandParameterProperty = DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(KeyTipService), new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Gets a command parameter associated with the given element.
        /// </summary>
        public static object GetCommandParameter(DependencyObject obj)
        {
            return obj.GetValue(CommandParameterProperty);
        }

        /// <summary>
        /// Sets a command parameter associated with the given element.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetCommandParameter(DependencyObject obj, object value)
        {
            obj.SetValue(CommandParameterProperty, value);
        }
        private ObservableCollection<KeyTip> keyTips = new ObservableCollection<KeyTip>();
        private RibbonBar ribbonBar;
        private UIElement applicationRoot;

        /// <summary>
        /// Gets the ribbon bar
        /// </summary>
        public RibbonBar RibbonBar
        {
            get { return ribbonBar; }
        }

        /// <summary>
        /// Refreshes current key tips
        /// </summary>
        public void Refresh()
        {
            // The tips are rebuilt only if they are showing, so hidden tips stay hidden.
            if (this.AreKeyTipsVisible)
            {
                this.Hide();
                this.Show();
            }
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public KeyTipService()
            : base()
        {
        }

        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="ribbon">Specifies the ribbon that will be associated with the key tip service.</param>
        public KeyTipService(RibbonBar ribbon)
            : base()
        {
            if (ribbon != null)
            {
                // A null ribbon leaves the service unattached, and Show() then does nothing until
                // Attach is called.
                Attach(ribbon);
            }
        }

        /// <summary>
        /// Attaches ribbon bar to the key tip service.
        /// </summary>
        /// <param name="ribbon"></param>
        public void Attach(RibbonBar ribbon)
        {
            if (ribbon == null)
                return;
            this.ribbonBar = ribbon;
            // Hooking waits for the ribbon's layout because the application root may not exist yet
            // when Attach runs.
            ribbon.LayoutUpdated += new EventHandler(ribbon_LayoutUpdated);
        }

        void ribbon_LayoutUpdated(object sender, EventArgs e)
        {
            // RootVisual can still be null when the ribbon first lays out, so hooking is retried
            // on each layout pass until a root exists, and it happens only once after that.
            if (this.applicationRoot == null)
            {
                this.applicationRoot = Application.Current.RootVisual;
                if (this.applicationRoot != null)
                {
                    // Passing true for handledEventsToo lets these handlers receive key and mouse
                    // releases even after controls inside the application have marked them
                    // handled.
                    this.applicationRoot.AddHandler(UIElement.KeyUpEvent, new KeyEventHandler(OnWindowKeyUp), true);
                    this.applicationRoot.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnWindowMouseUp), true);
                }
            }
        }

        private bool hideKeyTipsOnMouseUp = true;

        /// <summary>
        /// Indicates if the key tips will be hidden on mouse up.
        /// </summary>
        public bool HideKeyTipsOnMouseUp
        {
            get { return hideKeyTipsOnMouseUp; }
            set { hideKeyTipsOnMouseUp = value; }
        }
        private DateTime showTime;

        private void OnWindowMouseUp(object sender, MouseButtonEventArgs e)
        {
            var span = DateTime.Now - showTime;
            // Within 100 ms of Show(), a left-button release does not hide the tips, so a click
            // that coincides with showing them does not close them again at once.
            if (hideKeyTipsOnMouseUp && span.TotalMilliseconds > 100)
                Hide();
        }


        /// <summary>
        /// Detaches a ribbon from the key tip service and clears all custom key tips.
        /// </summary>
        /// <param name="ribbon"></param>
        public void Detach(RibbonBar ribbon)
        {
            if (ribbon == null)
                return;
            ribbon.LayoutUpdated -= new EventHandler(ribbon_LayoutUpdated);
            this.Children.Clear();

            if (this.applicationRoot != null)
            {
                this.applicationRoot.RemoveHandler(KeyUpEvent, new KeyEventHandler(OnWindowKeyUp));
                this.applicationRoot.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnWindowMouseUp));
                this.applicationRoot = null;
            }
        }

        private void OnWindowKeyUp(object sender, KeyEventArgs e)
        {
            // By operator precedence, Alt toggles the tips only while the ribbon is enabled and
            // not minimized, whereas F10 and the ribbon's KeyTipsActivationKey toggle them in any
            // ribbon state.
            if (!this.ribbonBar.IsMinimized && this.ribbonBar.IsEnabled && e.Key == Key.Alt ||
                (e.Key == Key.F10 || e.Key == this.ribbonBar.KeyTipsActivationKey))
            {
                // Marking the key handled keeps other handlers from also acting on the toggle key.
                e.Handled = true;
                if (!this.AreKeyTipsVisible)
                {
                    this.Show();
                }
                else
                {
                    this.Hide();
                }
            }
            else if (e.Key == this.ribbonBar.KeyTipsDeActivationKey)
            {
                e.Handled = true;
                this.Hide();
            }
            else if (this.AreKeyTipsVisible)
            {
                bool keyFound = false;
                // Every tip with a matching key runs its command, not just the first one, so
                // duplicate keys fire several commands.
                foreach (var keyTip in keyTips)
                {
                    if (keyTip.ActivationKey == e.Key)
                    {
                        keyTip.ExecuteCommand(keyTip.Command, keyTip.CommandParameter);
                        keyFound = true;
                    }
                }
                // Any matching key closes all tips, so hinted keys work one at a time, and Show()
                // must run again before the next hinted key can act.
                if (e.Key == this.ribbonBar.KeyTipsDeActivationKey || keyFound)
                {
                    this.Hide();
                }
            }
        }

        /// <summary>
        /// Adds a custom key tip to the key tip service.
        /// </summary>
        /// <param name="child"></param>
        /// <param name="text"></param>
        /// <param name="key"></param>
        /// <param name="service"></param>
        /// <returns></returns>
        protected internal virtual KeyTip AddKeyTip(UIElement child, string text, System.Windows.Input.Key key, KeyTipService service)
        {
            KeyTip item = new KeyTip(child, text, key, service);
            if (this.Children.Contains(item) == false)
            {
                this.Children.Add(item);
            }
            return item;
        }
        /// <summary>
        /// Shows all custom key tips associated with the ribbon.
        /// </summary>
        private void ShowKeyTips(UIElement element)
        {
            int count = VisualTreeHelper.GetChildrenCount(element);

            for (int i = 0; i < count; i++)
            {
                var item = VisualTreeHelper.GetChild(element, i) as UIElement;
                if (item != null)
                {
                    string text = GetText(item as DependencyObject);
                    Key key = GetKey(item as DependencyObject);

                    // An element with tip text gets a tip and its descendants are not searched;
                    // only elements without text are searched deeper.
                    if (!string.IsNullOrEmpty(text))
                    {
                        // Elements with zero width or height, such as collapsed or not yet
                        // measured ones, get no tip.
                        if (item.RenderSize.Width > 0)
                        {
                            if (item.RenderSize.Height > 0)
                            {
                                KeyTip tip = this.AddKeyTip(item, text, key, this);
                                if (this.RibbonBar != null)
                                    tip.Style = this.RibbonBar.KeyTipStyle;
                                tip.CreateNewPopup();
                                // keyTips is the list matched against pressed keys, while Children
                                // holds the tips on display, and Hide() empties both.
                                keyTips.Add(tip);
                            }
                        }
                    }
                    else
                    {
                        ShowKeyTips(item);
                    }
                }
            }
        }
        /// <summary>
        /// This becomes true only through Show() and false only through Hide().
        /// </summary>
        private bool areKeyTipsVisible = false;
        /// <summary>
        /// Gets a value that indicated whether the KeyTipService displays key tips.
        /// </summary>
        [System.ComponentModel.Category("Behavior")]
        public bool AreKeyTipsVisible
        {
            get { return this.areKeyTipsVisible; }
            internal set { this.areKeyTipsVisible = value; }
        }


        /// <summary>
        /// Hides all custom key tips shown by the key tip service.
        /// </summary>
        public void Hide()
        {
            this.Children.Clear();
            keyTips.Clear();
            this.areKeyTipsVisible = false;
        }

        /// <summary>
        /// Shows all custom key tips attached to the current ribbon bar.
        /// </summary>
        public void Show()
        {
            if (this.ribbonBar == null)
                return;
            if (this.AreKeyTipsVisible)
            {
                this.Hide();
            }
            // This time is the start of the mouse-up grace period used in OnWindowMouseUp.
            showTime = DateTime.Now;
            // The search starts at the ribbon itself, so only elements inside the ribbon's visual
            // tree can get tips.
            ShowKeyTips(this.ribbonBar);
            this.AreKeyTipsVisible = true;
        }


        /// <summary>
        /// Shows the key tips for a specific element
        /// </summary>
        /// <param name="element"></param>
        public void Show(UIElement element)
        {
            if (element == null)
                return;

            if (this.AreKeyTipsVisible)
            {
                this.Hide();
            }
            // Like Show(), this sets AreKeyTipsVisible and resets showTime.
            showTime = DateTime.Now;
            ShowKeyTips(element);
            this.AreKeyTipsVisible = true;
        }
    }
}
