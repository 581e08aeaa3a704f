using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using RalleLio.Silverlight.Controls.Scheduler;
namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Month recurrence pattern control
    /// </summary>
    public partial class MonthPatternControl : UserControl
    {
        /// <summary>
        /// Creates a new instance of the class
        /// </summary>
        public MonthPatternControl()
        {
            // Builds the day and month spin editors and their labels; nothing in this file or the
            // markup sets the label texts.
            InitializeComponent();
        }
    }
}
