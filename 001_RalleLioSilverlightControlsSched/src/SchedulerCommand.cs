/*
 * Implements an ICommand whose execute delegate also receives a Scheduler. CanExecute re-evaluates
 * the predicate on each call and raises CanExecuteChanged only when the result differs from the
 * cached one.
 */
using System;
using System.Windows.Input;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    public class SchedulerCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        private Func<object, bool> canExecute;
        private Action<Scheduler, object> executeAction;

        private bool canExecuteCache;

        public SchedulerCommand(
            Action<Scheduler, object> executeAction,
            Func<object, bool> canExecute)
        {
            this.executeAction = executeAction;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            var temp = canExecute(parameter);
            // The cache starts as false, so the first true result also raises the event.
            if (canExecuteCache != temp)
            {
                canExecuteCache = temp;
                if (CanExecuteChanged != null)
                {
                    CanExecuteChanged(this, new EventArgs());
                }
            }
            return canExecuteCache;
        }

        public void Execute(Scheduler scheduler, object parameter)
        {
            executeAction(scheduler, parameter);
        }

        public void Execute(object parameter)
        {
            // The ICommand entry point passes a null scheduler and drops the parameter.
            Execute(null, null);
        }
    }
}
