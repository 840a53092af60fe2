/*
 * Restore-options dialog bound to a RestoreOptionsViewModel, which becomes the DataContext when
 * ViewModel is set. It offers three fixed page sizes and lets the user pick an existing backup
 * file with an open-file picker. On OK it validates the bindings and blocks the close while any
 * check fails.
 */
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using Fb2Library.DatabaseTools.Models;
using Fb2Library.Dialogs;

namespace Fb2Library.DatabaseTools.Dialogs {
	/// <summary>
	/// Interaction logic for RestoreDatabaseDialog.xaml
	/// </summary>
	public partial class RestoreDatabaseDialog: TaskDialog {
		/// <summary>
		/// Offered in ascending order through PageSizes.
		/// </summary>
		private readonly List<int> pageSizes = new List<int> {
			4096, 8192, 16384
		};

		#region ViewModel Dependency property
		public static readonly DependencyProperty ViewModelProperty =
			DependencyProperty.Register("ViewModel",
				typeof(RestoreOptionsViewModel),
				typeof(RestoreDatabaseDialog),
				new UIPropertyMetadata(null, OnViewModelPropertyChanged));

		public RestoreOptionsViewModel ViewModel {
			get { return (RestoreOptionsViewModel)GetValue(ViewModelProperty); }
			set { SetValue(ViewModelProperty, value); }
		}

		private static void OnViewModelPropertyChanged(
			DependencyObject d, DependencyPropertyChangedEventArgs e) {
				RestoreDatabaseDialog dialog = d as RestoreDatabaseDialog;
				if (dialog != null) {
					// A null view model also clears the DataContext.
					dialog.DataContext = e.NewValue;
				}
		}
		#endregion

		public static RoutedCommand BrowseBackupFilenameCommand = new RoutedCommand(
			"BrowseBackupFilenameCommand",
			typeof(RestoreDatabaseDialog));

		public RestoreDatabaseDialog() {
			InitializeComponent();
			// Overrides any inherited DataContext, so bindings stay idle until ViewModel is
			// assigned.
			this.DataContext = null;
		}

		public IEnumerable<int> PageSizes {
			get { return pageSizes; }
		}

		private void BrowseBackupFilenameCommand_Executed(object sender, ExecutedRoutedEventArgs e) {
			var viewModel = this.ViewModel;
			// No view model means the command has no target and returns.
			if (viewModel != null) {
				var openFileDialog = new VistaOpenFileDialog();
				openFileDialog.Title = Properties.Strings.RestoreDatabaseDialog_OpenFileDialogTitle;
				openFileDialog.Filter = "Firebird backup (*.fbk)|*.fbk|All Files (*.*)|*.*";
				// The picker rejects paths that do not exist, so the view model only gets an
				// existing file. Cancelling leaves FileName as it was.
				openFileDialog.CheckFileExists = true;
				openFileDialog.CheckPathExists = true;
				openFileDialog.DefaultExt = ".fbk";
				bool? result = openFileDialog.ShowDialog(Window.GetWindow(this));
				if (result.HasValue && result.Value) {
					viewModel.FileName = openFileDialog.FileName;
				}
			}
		}

		protected override void OnButtonClick(object selectedItem, CancelEventArgs args) {
            var dialogButton = selectedItem as TaskDialogButtonData;
            if (dialogButton != null && dialogButton.Button == TaskDialogButtons.OK) {
                System.Windows.Data.BindingGroup group = BindingGroup;
                if (group != null) {
                    // Group-level rules are checked without writing values. The loop then pushes
                    // every binding that has its own rules or data-error checks, so those run too,
                    // and a binding still in error fails the whole check.
                    bool validationResult = group.ValidateWithoutUpdate();
                    foreach (System.Windows.Data.BindingExpression bindingExpression in group.BindingExpressions) {
                        var binding = bindingExpression.ParentBinding;
                        if (binding.ValidationRules.Count > 0 || binding.ValidatesOnDataErrors) {
                            bindingExpression.UpdateSource();
                        }
                        if (bindingExpression.HasError) {
                            validationResult = false;
                        }
                    }
                    // Setting Cancel stops the OK click. Without a binding group nothing is
                    // checked.
                    args.Cancel = !validationResult;
                }
            }
		}
    }
}
