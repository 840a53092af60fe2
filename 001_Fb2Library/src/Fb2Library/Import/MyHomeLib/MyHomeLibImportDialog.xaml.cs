/*
 * Code-behind for the MyHomeLib import dialog, which asks for a collection file (default extension
 * .hlc2) and a library folder. It works like the general import dialog: setting Options makes that
 * MyHomeLibImportOptions object the DataContext. Each command handler opens a picker owned by the
 * host window and stores the chosen path in Options only when the user confirms. Options must
 * therefore be set before the commands run.
 */
using System.Windows;
using System.Windows.Input;

using Fb2Library.Dialogs;
using Fb2Library.Properties;

namespace Fb2Library.Import.MyHomeLib
{
    /// <summary>
    /// Interaction logic for MyHomeLibImportDialog.xaml
    /// </summary>
    public partial class MyHomeLibImportDialog
    {
        public static readonly DependencyProperty OptionsProperty = DependencyProperty.Register("Options", typeof(MyHomeLibImportOptions), typeof(MyHomeLibImportDialog), new UIPropertyMetadata(null, OnOptionsChanged));

        public static RoutedUICommand OpenFileCommand = new RoutedUICommand("OpenFile", "OpenFile", typeof(MyHomeLibImportDialog));
        public static RoutedUICommand SelectFolderCommand = new RoutedUICommand("SelectFolder", "SelectFolder", typeof(MyHomeLibImportDialog));

        internal MyHomeLibImportOptions Options
        {
            get { return (MyHomeLibImportOptions)GetValue(OptionsProperty); }
            set { SetValue(OptionsProperty, value); }
        }

        static void OnOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Any other owner type is ignored, and a null new value leaves the dialog with no
            // DataContext.
            var dialog = d as MyHomeLibImportDialog;
            if (dialog != null)
                dialog.DataContext = e.NewValue;
        }

        private void OpenFileCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new VistaOpenFileDialog();
            dialog.Title = Strings.MyHomeLibImportDialog_OpenFileDialogTitle;
            dialog.Filter = Strings.MyHomeLibImportDialog_OpenFileDialogFilter;
            // The picker refuses names of missing files or folders, so FileName receives only a
            // path that existed when it was chosen.
            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            dialog.DefaultExt = ".hlc2";

            var dialogResult = dialog.ShowDialog(Window.GetWindow(this)) ?? false;

            if (dialogResult)
            {
                Options.FileName = dialog.FileName;
            }
        }

        private void SelectFolderCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new VistaFolderBrowserDialog();
            // No new-folder button is offered, so the user can only choose a folder that already
            // exists.
            dialog.ShowNewFolderButton = false;
            dialog.Description = Strings.MyHomeLibImportDialog_SelectFolderDialogTitle;

            var dialogResult = dialog.ShowDialog(Window.GetWindow(this)) ?? false;

            if (dialogResult)
            {
                Options.LibraryFolder = dialog.SelectedPath;
            }
        }
    }
}
