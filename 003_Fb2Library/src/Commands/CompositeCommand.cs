/*
 * Views call RegisterCommand and UnregisterCommand. Each call hooks or unhooks the command's
 * CanExecuteChanged and, for IBindable commands, its BindableValueChanged, then raises
 * CanExecuteChanged and a BindableValue change. Separate locks guard the command list and the
 * handler list, and work is done on copies taken under them, so registered commands and handlers
 * run outside any lock.
 */
namespace Fb2Library.Commands
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;

    /// <summary>
    /// A command shared by the ribbon and menus that forwards to the commands the open views
    /// register. It can execute when at least one command is registered and every registered
    /// command can; Execute runs all of them. BindableValue relays the value of the first
    /// registered <see cref="IBindable"/> command. CanExecuteChanged handlers are held weakly.
    /// </summary>
    public class CompositeCommand : ICommand, INotifyPropertyChanged
    {
        /// <summary>
        /// Registration order decides which IBindable supplies BindableValue and the order in which
        /// Execute runs the commands.
        /// </summary>
        private readonly List<ICommand> registeredCommands = new List<ICommand>();
        /// <summary>
        /// These are weak references, so a subscriber that is collected without unsubscribing is
        /// dropped rather than kept alive.
        /// </summary>
        private readonly List<WeakReference> canExecuteChangedHandlers = new List<WeakReference>();
        private readonly EventHandler onRegisteredCommandCanExecuteChanged;
        private readonly EventHandler onRegisteredCommandBindableValueChanged;

        public CompositeCommand()
        {
            // Storing these delegates once lets UnregisterCommand remove the same instances that
            // were added.
            onRegisteredCommandCanExecuteChanged = (sender, e) => Invalidate();
            onRegisteredCommandBindableValueChanged = (sender, e) => OnPropertyChanged("BindableValue");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler CanExecuteChanged
        {
            add
            {
                lock (canExecuteChangedHandlers)
                {
                    canExecuteChangedHandlers.Add(new WeakReference(value));
                }
            }
            remove
            {
                lock (canExecuteChangedHandlers)
                {
                    // Removes collected entries together with every entry equal to value.
                    canExecuteChangedHandlers.RemoveAll(reference => reference.Target == null || (EventHandler)reference.Target == value);
                }
            }
        }

        /// <summary>
        /// The value of the first registered command that has one; null otherwise.
        /// </summary>
        public object BindableValue
        {
            get
            {
                IBindable bindable;
                lock (registeredCommands)
                {
                    // The first IBindable in registration order is found under the lock; its value
                    // is read after the lock is released.
                    bindable = registeredCommands.OfType<IBindable>().FirstOrDefault();
                }
                return bindable != null ? bindable.BindableValue : null;
            }
        }

        public void RegisterCommand(ICommand command)
        {
            lock (registeredCommands)
            {
                // A second registration of the same command does nothing, so its handlers are
                // never attached twice.
                if (registeredCommands.Contains(command))
                    return;
                registeredCommands.Add(command);
            }
            command.CanExecuteChanged += onRegisteredCommandCanExecuteChanged;
            IBindable bindable = command as IBindable;
            if (bindable != null)
            {
                bindable.BindableValueChanged += onRegisteredCommandBindableValueChanged;
            }
            Invalidate();
            OnPropertyChanged("BindableValue");
        }

        public void UnregisterCommand(ICommand command)
        {
            lock (registeredCommands)
            {
                if (!registeredCommands.Remove(command))
                    return;
            }
            command.CanExecuteChanged -= onRegisteredCommandCanExecuteChanged;
            IBindable bindable = command as IBindable;
            if (bindable != null)
            {
                bindable.BindableValueChanged -= onRegisteredCommandBindableValueChanged;
            }
            Invalidate();
            OnPropertyChanged("BindableValue");
        }

        public bool CanExecute(object parameter)
        {
            ICommand[] commands = GetRegisteredCommands();
            // An empty list gives false. With two commands where only one can execute, the result
            // is false, because All stops at the first command that can't.
            return commands.Length > 0 && commands.All(command => command.CanExecute(parameter));
        }

        public void Execute(object parameter)
        {
            // The loop runs over a copy, so a command that registers or unregisters during Execute
            // doesn't disturb it.
            foreach (ICommand command in GetRegisteredCommands())
            {
                command.Execute(parameter);
            }
        }

        /// <summary>
        /// Raises CanExecuteChanged, so that bound controls ask CanExecute again.
        /// </summary>
        public void Invalidate()
        {
            List<EventHandler> handlers;
            lock (canExecuteChangedHandlers)
            {
                // Dead references are pruned on each raise as well as on remove, so the list
                // shrinks even when subscribers never unsubscribe.
                canExecuteChangedHandlers.RemoveAll(reference => reference.Target == null);
                // A target can be collected between the two statements, so null handlers are
                // filtered out again.
                handlers = canExecuteChangedHandlers.Select(reference => (EventHandler)reference.Target).Where(handler => handler != null).ToList();
            }
            foreach (EventHandler handler in handlers)
            {
                // Handlers run on a copy outside the lock, so they may add or remove subscriptions
                // while it runs.
                handler(this, EventArgs.Empty);
            }
        }

        private ICommand[] GetRegisteredCommands()
        {
            lock (registeredCommands)
            {
                return registeredCommands.ToArray();
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
