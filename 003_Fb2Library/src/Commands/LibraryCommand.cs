namespace Fb2Library.Commands
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Represents a command that can be invoked by issuing a command on the property matching the <see cref="CommandManager.ExecutedEvent"/>
    /// and <see cref="CommandManager.CanExecuteEvent"/> event names on this class.
    /// </summary>
    public class LibraryCommand : RoutedCommand
    {
        /// <summary>
        /// One binding per command, registered on Window as a class binding the first time any
        /// handler is added, so it applies to every window. No code here unregisters it.
        /// </summary>
        private CommandBinding commandBinding;
        private CanExecuteRoutedEventHandler canExecute;
        private ExecutedRoutedEventHandler executed;

        /// <summary>
        /// Initializes a new instance of the <see cref="LibraryCommand"/> class.
        /// </summary>
        public LibraryCommand()
        {
            this.CanExecute += this.OnCanExecute;
            this.Executed += this.OnExecute;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LibraryCommand"/> class.
        /// </summary>
        /// <param name="name">The command name.</param>
        /// <param name="ownerType">The command owner.</param>
        [Localizable(false)]
        public LibraryCommand(string name, Type ownerType)
            : this(name, ownerType, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LibraryCommand"/> class.
        /// </summary>
        /// <param name="name">The command name.</param>
        /// <param name="ownerType">The command owner.</param>
        /// <param name="inputGestures">Input gestures.</param>
        [Localizable(false)]
        public LibraryCommand(string name, Type ownerType, InputGestureCollection inputGestures)
            : base(name, ownerType, inputGestures)
        {
            // Like the parameterless constructor, this wires the virtual OnCanExecute and
            // OnExecute overrides through the class binding.
            this.CanExecute += this.OnCanExecute;
            this.Executed += this.OnExecute;
        }

        /// <summary>
        /// Occurs when changes occur that affect whether
        /// the command should execute.
        /// </summary>
        public new event CanExecuteRoutedEventHandler CanExecute
        {
            add
            {
                if (this.commandBinding == null)
                {
                    // The first handler of either kind creates the binding, taking the other
                    // stored handler too, which may still be null.
                    this.commandBinding = new CommandBinding(this, this.executed, value);
                    CommandManager.RegisterClassCommandBinding(typeof(Window), this.commandBinding);

                }
                else
                {
                    // Removing before adding keeps the same handler from being attached twice.
                    this.commandBinding.CanExecute -= value;
                    this.commandBinding.CanExecute += value;
                }
                // Only the latest handler is remembered, and removal clears it whichever handler
                // was removed.
                this.canExecute = value;
            }
            remove
            {
                if (this.commandBinding != null)
                {
                    this.commandBinding.CanExecute -= value;
                }
                this.canExecute = null;
            }
        }

        /// <summary>
        /// Occurs when the command is executed.
        /// </summary>
        public event ExecutedRoutedEventHandler Executed
        {
            add
            {
                if (this.commandBinding == null)
                {
                    this.commandBinding = new CommandBinding(this, value, this.canExecute);
                    CommandManager.RegisterClassCommandBinding(typeof(Window), this.commandBinding);
                }
                else
                {
                    this.commandBinding.Executed -= value;
                    this.commandBinding.Executed += value;
                }
                this.executed = value;
            }
            remove
            {
                if (this.commandBinding != null)
                {
                    this.commandBinding.Executed -= value;
                }
                this.executed = null;
            }
        }

        private void OnExecute(object sender, ExecutedRoutedEventArgs e)
        {
            this.OnExecute(e.Parameter);
            // Marking the event handled stops it routing further, so no other binding on the route
            // runs this command.
            e.Handled = true;
        }

        private void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.OnCanExecute(e.Parameter);
            e.Handled = true;
        }

        /// <summary>
        /// Determines whether this instance can execute the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can execute the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool OnCanExecute(object parameter)
        {
            // By default the command is always enabled.
            return true;
        }

        /// <summary>
        /// Called when [execute].
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        protected virtual void OnExecute(object parameter)
        { 
        }
    }
}
