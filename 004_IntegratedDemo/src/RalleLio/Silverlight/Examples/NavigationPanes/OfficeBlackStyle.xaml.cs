/*
 * Code-behind for a navigation pane example in the Office Black style that only loads its XAML
 * layout.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace RalleLio.Silverlight.Examples.NavigationPanes
{
    [Category("RalleLio.Silverlight.Examples")]
    public partial class OfficeBlackStyle : UserControl
    {
        #region Constructors

        public OfficeBlackStyle()
        {
            InitializeComponent();
        }

        #endregion
    }
}
