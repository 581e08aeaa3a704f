namespace RalleLio.Silverlight.Examples.TreeView
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A UserControl that demonstrates how the TreeView can be styled to look like a
    /// Microsoft Office (Blue theme) based application.
    /// </summary>
    [System.ComponentModel.Category("RalleLio.Silverlight.Examples")]
    public partial class OfficeBlue : UserControl
    {
        /// <summary>
        /// Initializes a new instance of <see cref="OfficeBlue" />.
        /// </summary>
        public OfficeBlue()
        {
            // The Blue theme is defined entirely in XAML.
            InitializeComponent();
        }
    }
}
