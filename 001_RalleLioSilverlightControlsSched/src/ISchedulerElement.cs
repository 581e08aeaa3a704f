using System.ComponentModel;
namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// An interface providing functionality for a Scheduler UI element
    /// </summary>
    public interface ISchedulerElement : INotifyPropertyChanged
    {
        /// <summary>
        /// gets the scheduler object 
        /// </summary>
        Scheduler Scheduler { get; }

        /// <summary>
        /// gets or sets the view object
        /// </summary>
        View View { get; set; }
    }
}
