/*
 * A folder-path editor dialog with OK and Cancel buttons, bound to itself. The composition
 * container supplies the variables and a variable manager. OnImportsSatisfied fills PathVariables
 * with each variable's value and name. The folder picker expands SelectedPath through the manager
 * to pick its start folder, then turns the chosen folder back into a "$Name" form when a
 * variable's value prefixes it. Activating a grid record sets SelectedVariable, and the insert
 * command, also run by a double-click, types "$Name\" into _PathEditor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Fb2Library.Options;
using Fb2Library.Services;
using Infragistics.Windows.DataPresenter.Events;

namespace Fb2Library.Dialogs
{
    public partial class FoldersEditorDialog : IPartImportsSatisfiedNotification
    {
        IEnumerable<Lazy<IVariable, IExportVariableMetadata>> _Variables;
        IVariableManager _VariableManager;
        /// <summary>
        /// Created once and cleared rather than replaced, so bindings to PathVariables keep seeing
        /// the same instance.
        /// </summary>
        readonly System.Collections.ObjectModel.ObservableCollection<ValueNamePair> _PathVariables;

        public FoldersEditorDialog()
        {
            InitializeComponent();

            Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK));
            Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
            _PathVariables = new System.Collections.ObjectModel.ObservableCollection<ValueNamePair>();
            // The XAML bindings and command handlers resolve against the dialog itself.
            this.DataContext = this;
        }

        public static readonly DependencyProperty SelectedPathProperty = DependencyProperty.Register("SelectedPath", typeof(string), typeof(FoldersEditorDialog), new UIPropertyMetadata(null));
        public static readonly DependencyProperty SelectedVariableProperty = DependencyProperty.Register("SelectedVariable", typeof(ValueNamePair), typeof(FoldersEditorDialog), new UIPropertyMetadata(null));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(object), typeof(FoldersEditorDialog), new UIPropertyMetadata(null));

        public static RoutedUICommand SelectFolderCommand = new RoutedUICommand("Выбрать папку", "SelectFolder", typeof(FoldersEditorDialog));
        public static RoutedUICommand InsertVariableCommand = new RoutedUICommand("Добавить переменную", "InsertVariable", typeof(FoldersEditorDialog));

        [ImportMany(typeof(IVariable))]
        protected IEnumerable<Lazy<IVariable, IExportVariableMetadata>> Variables
        {
            set { _Variables = value; }
        }
        [Import(typeof(IVariableManager))]
        protected IVariableManager VariableManager
        {
            set { _VariableManager = value; }
        }

        public System.Collections.ObjectModel.ObservableCollection<ValueNamePair> PathVariables { get { return _PathVariables; } }

        public string SelectedPath
        {
            get { return (string)GetValue(SelectedPathProperty); }
            set { SetValue(SelectedPathProperty, value); }
        }

        public ValueNamePair SelectedVariable
        {
            get { return (ValueNamePair)GetValue(SelectedVariableProperty); }
            set { SetValue(SelectedVariableProperty, value); }
        }

        public object Label
        {
            get { return GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Called when imports have been satisfied. This may occur more than once.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // Clearing first stops repeated import satisfaction from duplicating entries. A
            // variable that implements both interfaces is added twice.
            _PathVariables.Clear();
            foreach (var variableLazy in _Variables)
            {
                var dynVariable = variableLazy.Value as IDynamicVariable;
                if (dynVariable != null)
                    _PathVariables.Add(new ValueNamePair(dynVariable.Value, dynVariable.Name));

                var statVariable = variableLazy.Value as IValueVariable;
                if (statVariable != null)
                    _PathVariables.Add(new ValueNamePair(statVariable.Value, statVariable.Name));
            }
        }

        void SelectFolderCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            VistaFolderBrowserDialog dlg = new VistaFolderBrowserDialog();
            dlg.ShowNewFolderButton = true;
            // Substitute's result is the folder the browser opens at.
            dlg.SelectedPath = _VariableManager.Substitute(SelectedPath, true);
            if (dlg.ShowDialog(Window.GetWindow(this)) == true)
            {
                string path = dlg.SelectedPath;
                // A cancelled browser or an empty selection leaves SelectedPath unchanged.
                if (!string.IsNullOrEmpty(path))
                {
                    //Заменим полные пути на переменные
                    foreach (var variable in _PathVariables)
                    {
                        // The first match in list order wins, not the longest, and the comparison
                        // ignores case. Empty values are skipped because every path starts with
                        // them. E.g. variable Lib = C:\Books and path C:\Books\Fb2 give "$Lib\"
                        // followed by PathUtil.GetRelativePath of the two; C:\Books2 is no match.
                        if (!string.IsNullOrEmpty(variable.Value) && (path + Path.DirectorySeparatorChar).StartsWith(variable.Value.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.InvariantCultureIgnoreCase))
                        {
                            path = string.Format("${0}{1}{2}", variable.Name, Path.DirectorySeparatorChar, PathUtil.GetRelativePath(variable.Value, path));
                            break;
                        }
                    }
                        
                    SelectedPath = path;
                }
            }
        }

        /// <summary>
        /// Any activated record that is not a data row wrapping a ValueNamePair clears the
        /// selection, which also disables the insert command.
        /// </summary>
        void OnVariablesGridRecordActivated(object sender, RecordActivatedEventArgs e)
        {
            var record = e.Record as Infragistics.Windows.DataPresenter.DataRecord;
            if (record != null)
            {
                var valueName = record.DataItem as ValueNamePair;
                if (valueName != null)
                {
                    SelectedVariable = valueName;
                    return;
                }
            }
            SelectedVariable = null;
        }

        void InsertVariableCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedVariable != null)
            {
                // Writes through SelectedText, so the text goes where the editor's current
                // selection is.
                _PathEditor.SelectedText = "$" + SelectedVariable.Name + @"\";
            }
        }

        void InsertVariableCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Re-queried by WPF to enable or disable anything bound to the command.
            e.CanExecute = this.SelectedVariable != null;
        }

        void OnRecordMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // With nothing selected, the null check in the Executed handler makes a double-click
            // do nothing.
            InsertVariableCommand.Execute(null, this);
        }
    }
}
