namespace RalleLio.Silverlight.Examples.TreeView
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;

    /// <summary>
    /// A UserControl that demonstrates how the TreeView can be styled to look like an old
    /// Microsoft Office (Silver theme) based application.
    /// </summary>
    [System.ComponentModel.Category("RalleLio.Silverlight.Examples")]
    public partial class OfficeSilver : UserControl
    {
        /// <summary>
        /// Initializes a new instance of <see cref="OfficeSilver" />.
        /// </summary>
        public OfficeSilver()
        {
            // All styling comes from the XAML markup.
            InitializeComponent();

        }
    }
}
