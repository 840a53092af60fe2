/*
 * Backup-options dialog that binds to a BackupOptionsViewModel once ViewModel is assigned, because
 * that assignment becomes the DataContext. Its browse command picks the target file with a
 * save-file picker. Pressing OK runs the binding group's validation and keeps the dialog open
 * while any binding is in error.
 */
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using Fb2Library.DatabaseTools.Models;
using Fb2Library.Dialogs;

namespace Fb2Library.DatabaseTools.Dialogs {
    /// <summary>
	/// Interaction logic for BackupDatabaseDialog.xaml
	/// </summary>
	public partial class BackupDatabaseDialog: TaskDialog {
	    #region ViewModel Dependency property
	    public static readonly DependencyProperty ViewModelProperty =
		    DependencyProperty.Register("ViewModel",
                typeof(BackupOptionsViewModel),
                typeof(BackupDatabaseDialog),
			    new UIPropertyMetadata(null, OnViewModelPropertyChanged));

	    public BackupOptionsViewModel ViewModel {
		    get { return (BackupOptionsViewModel)GetValue(ViewModelProperty); }
		    set { SetValue(ViewModelProperty, value); }
	    }

	    private static void OnViewModelPropertyChanged(
		    DependencyObject d, DependencyPropertyChangedEventArgs e) {
		    BackupDatabaseDialog dialog = d as BackupDatabaseDialog;
		    if (dialog != null) {
				// Assigning null clears the DataContext too, which detaches the bindings.
				dialog.DataContext = e.NewValue;
		    }
	    }
	    #endregion

        public static RoutedCommand BrowseBackupFilenameCommand = new RoutedCommand(
            "BrowseBackupFilenameCommand",
            typeof(BackupDatabaseDialog));

        public BackupDatabaseDialog() {
            InitializeComponent();
            // A local null overrides any inherited DataContext, so nothing binds until ViewModel
            // is set.
            this.DataContext = null;
        }

        private void BrowseBackupFilenameCommand_Executed(object sender, ExecutedRoutedEventArgs e) {
            var viewModel = this.ViewModel;
            // Without a view model there is nowhere to store the path, so the command does
            // nothing.
            if (viewModel != null) {
                var saveFileDialog = new VistaSaveFileDialog();
                saveFileDialog.Title = Properties.Strings.BackupDatabaseDialog_SaveFileDialogTitle;
                saveFileDialog.Filter = "Firebird backup (*.fbk)|*.fbk|All Files|*.*";
                // The picker confirms before overwriting an existing file. A cancelled picker
                // returns false and leaves FileName unchanged.
                saveFileDialog.OverwritePrompt = true;
                saveFileDialog.DefaultExt = ".fbk";
                bool? result = saveFileDialog.ShowDialog(Window.GetWindow(this));
                if (result.HasValue && result.Value) {
                    viewModel.FileName = saveFileDialog.FileName;
                }
            }
        }


        protected override void OnButtonClick(object selectedItem, CancelEventArgs args) {
            var dialogButton = selectedItem as TaskDialogButtonData;
            // Only OK is validated; other buttons leave args as given.
            if (dialogButton != null && dialogButton.Button == TaskDialogButtons.OK) {
                System.Windows.Data.BindingGroup group = BindingGroup;
                if (group != null) {
                    bool validationResult = group.ValidateWithoutUpdate();
                    // ValidateWithoutUpdate runs the group rules without writing values. This loop
                    // then pushes each binding that has its own rules or data-error checks to the
                    // source, so those checks run too. Any binding left in error fails the whole
                    // result.
                    foreach (System.Windows.Data.BindingExpression bindingExpression in group.BindingExpressions) {
                        var binding = bindingExpression.ParentBinding;
                        if (binding.ValidationRules.Count > 0 || binding.ValidatesOnDataErrors) {
                            bindingExpression.UpdateSource();
                        }
                        if (bindingExpression.HasError) {
                            validationResult = false;
                        }
                    }
                    // With no binding group, nothing is cancelled.
                    args.Cancel = !validationResult;
                }
            }
        }
    }
}
