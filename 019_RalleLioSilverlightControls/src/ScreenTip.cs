using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a screen tip: a tool tip with a title, a text and a help topic. Set it as an element's
    /// ToolTipService.ToolTip; it shows while the pointer is over the element, and F1 pressed while it
    /// shows asks for its help topic (HelpRequested).
    /// </summary>
    public class ScreenTip : ToolTip
    {
        /// <summary>
        /// Identifies the Title dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ScreenTip), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the Text dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ScreenTip), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the HelpTopic dependency property.
        /// </summary>
        public static readonly DependencyProperty HelpTopicProperty =
            DependencyProperty.Register("HelpTopic", typeof(object), typeof(ScreenTip), new PropertyMetadata(null));

        private UIElement root;

        /// <summary>
        /// Initializes a new instance of the ScreenTip class.
        /// </summary>
        public ScreenTip()
        {
            DefaultStyleKey = typeof(ScreenTip);
            Opened += (sender, e) =>
            {
                root = Application.Current == null ? null : Application.Current.RootVisual;
                if (root != null)
                {
                    root.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(OnRootKeyDown), true);
                }
            };
            Closed += (sender, e) =>
            {
                if (root != null)
                {
                    root.RemoveHandler(UIElement.KeyDownEvent, new KeyEventHandler(OnRootKeyDown));
                    root = null;
                }
            };
        }

        /// <summary>
        /// Occurs when help is asked for while the screen tip shows.
        /// </summary>
        [Category("Action")]
        public event EventHandler<ScreenTipHelpEventArgs> HelpRequested;

        /// <summary>
        /// Gets or sets the title of the screen tip.
        /// </summary>
        [Category("Appearance")]
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text of the screen tip.
        /// </summary>
        [Category("Appearance")]
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the help topic that help is asked for; with none, F1 asks for nothing.
        /// </summary>
        [Category("Behavior")]
        public object HelpTopic
        {
            get { return GetValue(HelpTopicProperty); }
            set { SetValue(HelpTopicProperty, value); }
        }

        /// <summary>
        /// Raises HelpRequested for the help topic.
        /// </summary>
        protected virtual void OnHelpRequested(ScreenTipHelpEventArgs args)
        {
            if (HelpRequested != null)
            {
                HelpRequested(this, args);
            }
        }

        private void OnRootKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1 && IsOpen && HelpTopic != null)
            {
                e.Handled = true;
                OnHelpRequested(new ScreenTipHelpEventArgs(HelpTopic));
            }
        }
    }
}
