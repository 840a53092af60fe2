namespace Fb2Library.Commands
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Represents a basic <see cref="ICommand"/> implementation.
    /// Should only be sub-classed by another command rather than used directly.
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        /// <summary>
        /// Defines the method that determines whether the command can execute
        /// in its current state.
        /// </summary>
        /// <returns>
        /// True if this command can be executed; otherwise, false.
        /// </returns>
        public abstract bool CanExecute(object parameter);

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        public abstract void Execute(object parameter);

        /// <summary>
        /// Occurs when changes occur that affect whether
        /// the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;
      
        /// <summary>
        /// Raises the
        /// <see cref="CanExecuteChanged"/> event.
        /// </summary>
        protected virtual void OnCanExecuteChanged()
        {
            // Copying the delegate first keeps a handler removed on another thread between the
            // check and the call from causing a NullReferenceException.
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                // Subclasses must call this themselves; nothing in this class raises the event
                // otherwise.
                handler(this, EventArgs.Empty);
            }
        }
    }
}
