/*
 * Code-behind for a WPF import dialog that lets the user pick a source file and a library folder.
 * Assigning Options makes that ImportOptions object the DataContext, so the dialog's bindings read
 * from it. The two command handlers write the picked path back into it, and its change
 * notification refreshes the bound display. Options must be set before either command runs.
 */
using System.Windows;
using System.Windows.Input;
using Fb2Library.Dialogs;
using Fb2Library.Properties;

namespace Fb2Library.Import
{
    /// <summary>
    /// Interaction logic for ImportDialog.xaml
    /// </summary>
    public partial class ImportDialog
    {
        public static readonly DependencyProperty OptionsProperty = DependencyProperty.Register("Options", typeof(ImportOptions), typeof(ImportDialog), new UIPropertyMetadata(null, OnOptionsChanged));

        public static RoutedUICommand OpenFileCommand = new RoutedUICommand("OpenFile","OpenFile", typeof(ImportDialog));
        public static RoutedUICommand SelectFolderCommand = new RoutedUICommand("SelectFolder", "SelectFolder", typeof(ImportDialog));

        internal ImportOptions Options
        {
            get { return (ImportOptions)GetValue(OptionsProperty); }
            set { SetValue(OptionsProperty, value); }
        }

        static void OnOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The 'as' cast makes the callback do nothing for any other DependencyObject, and a
            // null new value clears the DataContext.
            var dialog = d as ImportDialog;
            if (dialog != null)
                dialog.DataContext = e.NewValue;
        }

        private void OpenFileCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new VistaOpenFileDialog();
            dialog.Title = Strings.ImportDialog_OpenFileDialogTitle;
            dialog.Filter = Strings.ImportDialog_OpenFileDialogFilter;
            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            dialog.DefaultExt = ".csv";

            // The window hosting this dialog owns the picker. A null result from ShowDialog counts
            // as cancel, so the stored path stays unchanged.
            var dialogResult = dialog.ShowDialog(Window.GetWindow(this)) ?? false;

            if (dialogResult)
            {
                Options.FileName = dialog.FileName;
            }
        }

        private void SelectFolderCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new VistaFolderBrowserDialog();
            dialog.ShowNewFolderButton = false;
            dialog.Description = Strings.ImportDialog_SelectFolderDescription;

            var dialogResult = dialog.ShowDialog(Window.GetWindow(this)) ?? false;

            if (dialogResult)
            {
                Options.LibraryFolder = dialog.SelectedPath;
            }
        }
    }
}
