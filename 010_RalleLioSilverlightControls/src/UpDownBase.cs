using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// The base of the editors whose value spins up and down, with the Up and Down keys or the
    /// up and down buttons of the template.
    /// </summary>
    [TemplatePart(Name = UpDownBase.UpButtonName, Type = typeof(RepeatButton))]
    [TemplatePart(Name = UpDownBase.DownButtonName, Type = typeof(RepeatButton))]
    public class UpDownBase : InputBase
    {
        private const string UpButtonName = "UpButton";
        private const string DownButtonName = "DownButton";

        private RepeatButton upButton;
        private RepeatButton downButton;

        /// <summary>
        /// Creates a new instance of the UpDownBase class.
        /// </summary>
        public UpDownBase()
        {
            this.DefaultStyleKey = typeof(UpDownBase);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.upButton != null)
            {
                this.upButton.Click -= new RoutedEventHandler(upButton_Click);
            }
            if (this.downButton != null)
            {
                this.downButton.Click -= new RoutedEventHandler(downButton_Click);
            }
            this.upButton = GetTemplateChild(UpButtonName) as RepeatButton;
            this.downButton = GetTemplateChild(DownButtonName) as RepeatButton;
            if (this.upButton != null)
            {
                this.upButton.Click += new RoutedEventHandler(upButton_Click);
            }
            if (this.downButton != null)
            {
                this.downButton.Click += new RoutedEventHandler(downButton_Click);
            }
        }

        private void upButton_Click(object sender, RoutedEventArgs e)
        {
            this.OnSpin(new UpDownEventArgs(UpDownDirection.Increase));
        }

        private void downButton_Click(object sender, RoutedEventArgs e)
        {
            this.OnSpin(new UpDownEventArgs(UpDownDirection.Decrease));
        }

        /// <summary>
        /// Reports the key, then Enter takes the typed text, the Up key spins up and the Down key spins down.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            this.OnEditorKeyPressed(e);
            base.OnKeyDown(e);
            if (!e.Handled && e.Key == Key.Enter)
            {
                this.CommitText();
                e.Handled = true;
            }
            if (e.Handled || this.IsReadOnly)
            {
                return;
            }
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                this.OnSpin(new UpDownEventArgs(e.Key == Key.Up ? UpDownDirection.Increase : UpDownDirection.Decrease));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Takes the typed text when the editor loses focus.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            this.CommitText();
        }

        /// <summary>
        /// Takes the typed text as the editor's value.
        /// </summary>
        internal virtual void CommitText()
        {
        }

        /// <summary>
        /// Steps the editor's value in the direction of the event.
        /// </summary>
        /// <param name="e">Which way to step.</param>
        protected virtual void OnSpin(UpDownEventArgs e)
        {
        }
    }
}
