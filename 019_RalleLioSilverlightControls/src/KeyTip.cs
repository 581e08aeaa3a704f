using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Represents a visual element that appears directly above RalleLioRibbon ribbon Tab Item or Button, 
    /// indicating which key you must press to activate that button or Tab Item. 
    /// KeyTips are equivalents of Access Keys, which are visible only when 
    /// the user presses the Alt or F10 key.
    /// </summary>
    public class KeyTip : Control
    {
        /// <summary>
        /// Creates new instance of the KeyTip class
        /// </summary>
        /// <param name="element">Element that the KeyTip is bound to</param>
        /// <param name="text">Text of the KeyTip</param>
        /// <param name="activationKey">Activation key</param>
        /// <param name="service">KeyTip service</param>
        public KeyTip(
            UIElement element,
            string text,
            Key activationKey,
            KeyTipService service)
            : this()
        {
            this.element = element;
            this.keyTipText = text;
            this.activationKey = activationKey;
            this.keyTipService = service;

            // The template is normally not applied yet when the constructor runs, so this is
            // usually skipped and OnApplyTemplate copies the text in later.
            if (textBlock != null)
                textBlock.Text = text;

            if (element != null)
            {
                Control elementAsControl = element as Control;
                if (elementAsControl != null)
                {
                    // The brush is picked once, from the enabled state at construction; a later
                    // change of IsEnabled on the element does not recolor this KeyTip.
                    if (elementAsControl.IsEnabled)
                    {
                        base.Foreground = ForegroundNormal;
                    }
                    else
                    {
                        base.Foreground = ForegroundDisabled;
                    }
                }
                // Command and parameter are read once from the attached KeyTipService properties
                // here, so later changes on the element are not picked up by this KeyTip.
                this.commandParameter = KeyTipService.GetCommandParameter(element);
                this.command = KeyTipService.GetCommand(element);
            }
        }

        /// <summary>
        /// Creates new instance of the RalleLioKeyTip class
        /// </summary>
        public KeyTip()
        {
            DefaultStyleKey = typeof(KeyTip);
        }

        /// <summary>
        /// Gets the command of the RalleLioKeyTip
        /// </summary>
        public ICommand Command
        {
            get { return command; }
        }

        /// <summary>
        /// Gets the command parameter of the RalleLioKeyTip
        /// </summary>
        public object CommandParameter
        {
            get { return commandParameter; }
        }

        /// <summary>
        /// Gets RalleLioKeyTip's text.
        /// </summary>
        public string Text
        {
            get { return keyTipText; }
        }

        /// <summary>
        /// Gets RalleLioKeyTip's activation key
        /// </summary>
        public Key ActivationKey
        {
            get { return activationKey; }
        }

        UIElement element;

        /// <summary>
        /// Gets RalleLioKeyTip bound element
        /// </summary>
        public UIElement Element
        {
            get { return element; }
        }

        /// <summary>
        /// Executes command of the RalleLioKeyTip, 
        /// if the element that it is bound to can be executed
        /// </summary>
        /// <param name="keyTipCommand">Command that must be executed</param>
        /// <param name="commandParam">Command's parameter</param>
        public void ExecuteCommand(ICommand keyTipCommand, object commandParam)
        {
            object parameter = commandParam;
            ICommand command = keyTipCommand;

            // A null command or one whose CanExecute returns false is skipped silently; nothing
            // reports that the key did nothing.
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        /// <summary>
        /// Creates new popup containing the RalleLioKeyTip
        /// </summary>
        protected internal virtual void CreateNewPopup()
        {
            Point point = new Point();
            // If the element is not in the same visual tree as the ribbon bar, the transform
            // throws; the point then stays at (0,0) and the tip is placed relative to the ribbon's
            // top-left corner.
            try
            {
                GeneralTransform gt = element.TransformToVisual(keyTipService.RibbonBar);
                Point offset = gt.Transform(new Point(0, 0));
                point = offset;
            }
            catch (Exception)
            {
            }

            // A KeyTip with no text is never positioned, so it keeps whatever Canvas offsets it
            // had before.
            if (string.IsNullOrEmpty(keyTipText)) return;

            // Centers the tip under the element, e.g. a 60-wide button and a 20-wide tip give an
            // offset of 20. DesiredSize is only meaningful after the tip has been measured.
            point.X += (element.RenderSize.Width - DesiredSize.Width) / 2;
            // Places the tip 10 pixels above the element's bottom edge, so it overlaps the
            // element.
            point.Y += element.RenderSize.Height - 10;

            // Fixed nudges: 8 to the left and 5 down from the computed point, so the tip ends up 5
            // above the bottom edge.
            Canvas.SetLeft(this, point.X - 8);
            Canvas.SetTop(this, point.Y + 5);
        }

        /// <summary>
        /// Applies style and visual changes to the RalleLioKeyTip
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The part named "TextBlock" is optional; without it the text is simply not shown.
            textBlock = GetTemplateChild("TextBlock") as TextBlock;
            if (textBlock != null)
                textBlock.Text = keyTipText;
        }

        private static void ForegroundNormalPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            KeyTip item = d as KeyTip;
        }
        /// <summary>
        /// Identifies the ForegroundNormal dependency property.
        /// </summary>
        public static readonly DependencyProperty ForegroundNormalProperty =
            DependencyProperty.Register("ForegroundNormal",
            typeof(Brush), typeof(KeyTip), new PropertyMetadata(new SolidColorBrush(Colors.Black),
            new PropertyChangedCallback(ForegroundNormalPropertyChanged)));
        /// <summary>
        /// Gets or sets KeyTip's ForegroundNormal. This is dependency property.
        /// </summary>
        public Brush ForegroundNormal
        {
            get { return (Brush)GetValue(ForegroundNormalProperty); }
            set { SetValue(ForegroundNormalProperty, value); }
        }



        private static void ForegroundDisabledPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            KeyTip item = d as KeyTip;
        }
        /// <summary>
        /// Identifies the ForegroundDisabled dependency property.
        /// </summary>
        public static readonly DependencyProperty ForegroundDisabledProperty =
            DependencyProperty.Register("ForegroundDisabled",
            typeof(Brush), typeof(KeyTip), new PropertyMetadata(new SolidColorBrush(Colors.Gray),
            new PropertyChangedCallback(ForegroundDisabledPropertyChanged)));
        /// <summary>
        /// Gets or sets KeyTip's ForegroundDisabled. This is dependency property.
        /// </summary>
        public Brush ForegroundDisabled
        {
            get { return (Brush)GetValue(ForegroundDisabledProperty); }
            set { SetValue(ForegroundDisabledProperty, value); }
        }

        private string keyTipText;
        private System.Windows.Input.ICommand command;
        private object commandParameter;
        internal KeyTipService keyTipService;
        private Key activationKey;

        /// <summary>
        /// Hides the RalleLioKeyTip
        /// </summary>
        protected internal virtual void Hide()
        {
            // Only hides when this tip is among the service's children; Hide on the service acts
            // on the whole service, not on this tip alone.
            if (keyTipService != null
                && keyTipService.Children.Contains(this))
            {
                keyTipService.Hide();
            }
        }

        private TextBlock textBlock;

        /// <summary>
        /// Gets wether the bound element is enabled
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // Any element that is not a Control, such as a plain UIElement or null, counts as
                // enabled.
                if (!(element is Control))
                    return true;
                return ((Control)element).IsEnabled;
            }
        }
    }
}
