/*
 * Checks CompositeCommand, which passes Execute on to each registered ICommand and reports
 * CanExecute false when nothing is registered or a registered command is disabled. It also exposes
 * the registered commands' BindableValue and raises CanExecuteChanged and PropertyChanged when a
 * registered command signals a change. The last case checks the button list TaskDialogButtonData
 * builds from standard button flags.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Fb2Library.Commands;
using Fb2Library.Dialogs;
using Xunit;

namespace Fb2Library.Tests
{
    public class CommandsTests
    {
        /// <summary>
        /// Both a command and a bindable value source; Change sets its state and then raises both
        /// events, so the composite can be seen reacting to one call.
        /// </summary>
        private sealed class ViewCommand : ICommand, IBindable
        {
            public bool Enabled = true;
            public object Executed;
            public object Value;

            public event EventHandler CanExecuteChanged;
            public event EventHandler BindableValueChanged;

            public object BindableValue
            {
                get { return Value; }
            }

            public bool CanExecute(object parameter)
            {
                return Enabled;
            }

            public void Execute(object parameter)
            {
                Executed = parameter;
            }

            public void Change(bool enabled, object value)
            {
                Enabled = enabled;
                Value = value;
                // Both events are raised without a null check, so Change needs a subscriber on
                // each, which registration with the composite provides here.
                CanExecuteChanged(this, EventArgs.Empty);
                BindableValueChanged(this, EventArgs.Empty);
            }
        }

        [Fact]
        public void CompositeCommandForwardsToTheRegisteredViewCommandsOnly()
        {
            var zoom = new CompositeCommand();
            var reader = new ViewCommand { Value = 1.0 };
            var other = new ViewCommand();
            int canExecuteChanges = 0;
            // The handler sits in a local that GC.KeepAlive keeps reachable until the end, which
            // matters if the composite holds its subscribers weakly.
            EventHandler handler = (sender, e) => canExecuteChanges++;
            zoom.CanExecuteChanged += handler;
            string changedProperty = null;
            zoom.PropertyChanged += (sender, e) => changedProperty = e.PropertyName;

            // With nothing registered the composite cannot execute.
            Assert.False(zoom.CanExecute(null));
            zoom.RegisterCommand(reader);
            zoom.RegisterCommand(other);
            zoom.Execute(1.5);
            Assert.Equal(1.5, reader.Executed);
            Assert.Equal(1.5, other.Executed);
            // The reader holds 1.0 and the other command null, and the composite is expected to
            // report 1.0.
            Assert.Equal(1.0, zoom.BindableValue);

            // Cleared so the assertion below sees only a change caused by other.Change.
            changedProperty = null;
            int changesBefore = canExecuteChanges;
            other.Change(false, null);
            Assert.False(zoom.CanExecute(null));
            Assert.True(canExecuteChanges > changesBefore);
            Assert.Equal("BindableValue", changedProperty);

            // Once the disabled command is removed, only the enabled reader is left, so CanExecute
            // turns true again.
            zoom.UnregisterCommand(other);
            Assert.True(zoom.CanExecute(null));
            other.Executed = null;
            zoom.Execute(2.0);
            // An unregistered command no longer receives Execute.
            Assert.Null(other.Executed);
            GC.KeepAlive(handler);
        }

        // The buttons TaskDialog.Show and MainWindow.ShowNotification give a dialog for its standard buttons.
        [Fact]
        public void OkCancelGivesBothButtons()
        {
            // The OK | Cancel flags must come back as two buttons, OK first and Cancel second.
            Assert.Equal(new[] { TaskDialogButtons.OK, TaskDialogButtons.Cancel },
                TaskDialogButtonData.FromStandardButtons(TaskDialogButtons.OK | TaskDialogButtons.Cancel).Select(b => b.Button).ToArray());
        }
    }
}
