/*
 * Exposes an execute delegate and an optional predicate as a WPF ICommand. The constructor rejects
 * a null execute delegate, so Execute calls it without a check. The class never raises
 * CanExecuteChanged itself; subscriptions are passed on to CommandManager.RequerySuggested.
 */
namespace Fb2Library.Commands
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// A command that calls the given delegates. Without a canExecute delegate it is always
    /// enabled; WPF asks again whenever it re-queries commands.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> executeMethod;
        private readonly Func<object, bool> canExecuteMethod;

        public DelegateCommand(Action<object> executeMethod)
            : this(executeMethod, null)
        {
        }

        public DelegateCommand(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
        {
            if (executeMethod == null)
                throw new ArgumentNullException("executeMethod");

            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        /// <summary>
        /// RequerySuggested holds its handlers weakly, so a subscriber must keep its own reference
        /// to the handler, or it may stop being called.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecuteMethod == null || canExecuteMethod(parameter);
        }

        public void Execute(object parameter)
        {
            executeMethod(parameter);
        }
    }
}
