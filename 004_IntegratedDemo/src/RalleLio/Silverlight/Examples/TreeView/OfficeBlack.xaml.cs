/*
 * A user control listed under the examples category whose constructor only loads its XAML-defined
 * content through InitializeComponent, so all of its layout and look come from that markup.
 */
namespace RalleLio.Silverlight.Examples.TreeView
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using RalleLio.Silverlight.Controls;

    [System.ComponentModel.Category("RalleLio.Silverlight.Examples")]
    public partial class OfficeBlack : UserControl
    {
        public OfficeBlack()
        {
            InitializeComponent();
        }
    }
}
