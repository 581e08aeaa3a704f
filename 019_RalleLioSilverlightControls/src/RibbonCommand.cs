using System;
using System.ComponentModel;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Class represents a RibbonCommand object.
    /// </summary>
    public class RibbonCommand : ICommand
    {
        private Func<object, bool> canExecute;
        private Action<object> executeAction;
        private bool canExecuteCache;

        /// <summary>
        /// Raised when the result of CanExecute changes.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Neither delegate is checked for null here; CanExecute calls canExecute and Execute calls
        /// executeAction on every use.
        /// </summary>
        public RibbonCommand(Action<object> executeAction, Func<object, bool> canExecute)
        {
            this.executeAction = executeAction;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Checks if the command execution is enabled.
        /// </summary>
        /// <returns>
        /// true if the command is enabled and can be executed; otherwise, false.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            // The predicate runs on every query, and the result is compared with the last one so
            // listeners hear only real changes.
            bool tempCanExecute = this.canExecute(parameter);

            if (this.canExecuteCache != tempCanExecute)
            {
                // The cache starts false, so the first query that returns true raises
                // CanExecuteChanged, while a first false stays silent.
                this.canExecuteCache = tempCanExecute;
                if (this.CanExecuteChanged != null)
                {
                    // The event is raised from inside CanExecute, so a handler that queries
                    // CanExecute again sees the cache already updated and gets no second event.
                    this.CanExecuteChanged(this, new EventArgs());
                }
            }

            return this.canExecuteCache;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parameter">Data used for command execution.</param>
        public void Execute(object parameter)
        {
            this.executeAction(parameter);
        }
    }

    /// <summary>
    /// Class represents the event arguments for the events that are raised
    ///  when the state of a RibbonGroup is changed by the user.
    /// </summary>
    public class RibbonGroupEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the ribbon group.
        /// </summary>
        [Description("Gets or sets the ribbon group.")]
        public RibbonGroup RibbonGroup { get; internal set; }
        /// <summary>
        /// The group is stored as given, and only internal code can replace it afterwards.
        /// </summary>
        public RibbonGroupEventArgs(RibbonGroup ribbonGroup)
        {
            this.RibbonGroup = ribbonGroup;
        }
    }
}
