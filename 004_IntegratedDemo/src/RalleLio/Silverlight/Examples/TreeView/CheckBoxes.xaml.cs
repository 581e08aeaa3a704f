/*
 * A tree view example whose toggle button switches tri-state check boxes on and off.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;
using RalleLio.Silverlight.Controls;
using RalleLio.Silverlight.Controls.Extended;

namespace RalleLio.Silverlight.Examples.TreeView
{
    [Category("RalleLio.Silverlight.Examples")]
    public partial class CheckBoxes : UserControl
    {
        #region Constructors

        public CheckBoxes()
        {
            InitializeComponent();
        }

        #endregion

        private void button11_Checked(object sender, RoutedEventArgs e)
        {
            // Returns early if the button field is not yet assigned, so the tree is only changed
            // once the button exists.
            if (button11 == null)
            {
                return;
            }
            // IsChecked is a nullable bool, so reading Value requires the button not to be in the
            // indeterminate state.
            if (button11.IsChecked.Value)
            {
                this.TreeView.EnableTriStateCheckBoxes = true;
            }
            else
            {
                this.TreeView.EnableTriStateCheckBoxes = false;
            }
        }
    }
}
