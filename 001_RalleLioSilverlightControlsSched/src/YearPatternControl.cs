/*
 * Hosts a user control whose content is defined entirely in its markup and loaded by
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using RalleLio.Utilities;



namespace RalleLio.Silverlight.Controls.Scheduler
{
    public partial class YearPatternControl : UserControl
    {
        public YearPatternControl()
        {
            InitializeComponent();
        }

    }
}
