namespace RalleLio.Silverlight.Examples.NavigationPanes
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;

    /// <summary>
    /// A UserControl that demonstrates how the OutlookPane can be styled to look like an Microsoft Outlook application.
    /// </summary>
    [System.ComponentModel.Category("RalleLio.Silverlight.Examples")]
    public partial class OfficeSilverStyle : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OfficeSilverStyle" /> class.
        /// </summary>
        public OfficeSilverStyle()
        {
            // The namespace is NavigationPanes even though the file sits in the TreeView folder.
            // Markup must use this namespace.
            InitializeComponent();
        }
    }
}
