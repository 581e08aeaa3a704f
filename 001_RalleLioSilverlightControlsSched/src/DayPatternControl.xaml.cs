/*
 * Code-behind for a user control whose layout comes from its XAML; the constructor only loads that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using RalleLio.Silverlight.Controls.Scheduler;

namespace RalleLio.Silverlight.Controls.Scheduler
{
	public partial class DayPatternControl : UserControl
	{

        public DayPatternControl()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
