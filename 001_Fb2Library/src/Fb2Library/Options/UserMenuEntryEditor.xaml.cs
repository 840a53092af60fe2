/*
 * Task dialog for editing one user menu entry wrapper. Assigning UserMenuEntry makes that wrapper
 * the DataContext, so the XAML bindings edit it directly, and the browse and naming pattern
 * commands write their results back into the same wrapper. Composition must run before use,
 * because it supplies two things. The export service plugins fill the service combo box with their
 * IDs and descriptions. The container is used to compose the pattern editor dialog. Pressing OK
 * validates the binding group and cancels the click when any binding reports an error.
 */
namespace Fb2Library.Options
{
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.ComponentModel.Composition;
  using System.ComponentModel.Composition.Hosting;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using System.Windows.Input;
  using Fb2Library.Config;
  using Fb2Library.Dialogs;
  using Fb2Library.Properties;
  using Fb2Library.Services;

  /// <summary>
  ///     Represents dialog that is used to edit <see cref="UserMenuEntryElementWrapper" />.
  /// </summary>
  /// <remarks>
  ///     Dialog is composable.
  /// </remarks>
  public partial class UserMenuEntryEditor : TaskDialog, IPartImportsSatisfiedNotification
  {
    #region Static Fields

    /// <summary>
    ///     Identifies the <see cref="UserMenuEntry"/> dependency property.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         This is a dependency property.
    ///     </para>
    /// </remarks>
    public static readonly DependencyProperty UserMenuEntryProperty = DependencyProperty.Register("UserMenuEntry",
                                                                                                  typeof(UserMenuEntryElementWrapper),
                                                                                                  typeof(UserMenuEntryEditor),
                                                                                                  new UIPropertyMetadata(null,
                                                                                                                         UserMenuEntry_Changed));

    /// <summary>
    ///     Gets the "BrowseForApp" command.
    /// </summary>
    /// <value>The "BrowseForApp" command.</value>
    public static readonly RoutedUICommand BrowseForAppCommand = new RoutedUICommand("BrowseForApp", "BrowseForApp", typeof(UserMenuEntryEditor));

    /// <summary>
    ///     Gets the "BrowseForWorkingDir" command.
    /// </summary>
    /// <value>The "BrowseForWorkingDir" command.</value>
    public static readonly RoutedCommand BrowseForWorkingDirCommand = new RoutedCommand("BrowseForWorkingDir", typeof(UserMenuEntryEditor));
    /// <summary>
    /// Routed command for editing the entry's naming pattern in a separate pattern editor dialog.
    /// </summary>
    public static readonly RoutedCommand EditNamingPatternCommand = new RoutedCommand("EditNamingPattern", typeof(UserMenuEntryEditor));

    #endregion

    #region Instance Fields

    /// <summary>
    /// Created empty in the constructor and exposed read-only through ImageGallery; because it is
    /// observable, later additions reach any bound list.
    /// </summary>
    private readonly ObservableCollection<UserMenuEntryImage> imageGallery;
    /// <summary>
    /// Factories for the export service plugins found by composition; only their metadata is read
    /// here.
    /// </summary>
    private IEnumerable<ExportFactory<IExportService, IExportServiceMetadata>> exportServices;
    /// <summary>
    /// Set through the write-only Container import and used to compose the pattern editor dialog;
    /// it stays null until this editor is composed.
    /// </summary>
    private CompositionContainer container;

    #endregion

    public UserMenuEntryEditor()
    {
      InitializeComponent();
      imageGallery = new ObservableCollection<UserMenuEntryImage>();
    }

    #region Public Properties

    /// <summary>
    ///     Gets or sets the <see cref="UserMenuEntry"/> instance.
    /// </summary>
    /// <value>
    ///     The <see cref="UserMenuEntry"/> instance.
    /// </value>
    /// <remarks>
    ///     <para>
    ///         This is a dependency property.
    ///     </para>
    /// </remarks>
    public UserMenuEntryElementWrapper UserMenuEntry
    {
      get
      {
        return (UserMenuEntryElementWrapper)GetValue(UserMenuEntryProperty);
      }
      set
      {
        SetValue(UserMenuEntryProperty, value);
      }
    }
    /// <summary>
    ///     Gets the list of all the available <see cref="IExportService" /> plugins.
    /// </summary>
    /// <value>
    ///     The <see cref="IExportService" /> plugins.
    /// </value>
    [ImportMany]
    public IEnumerable<ExportFactory<IExportService, IExportServiceMetadata>> ExportServices
    {
      get
      {
        return this.exportServices;
      }
      set
      {
        exportServices = value;
      }
    }

    [Import(typeof(CompositionContainer))]
    protected CompositionContainer Container
    {
      set
      {
        container = value;
      }
    }

    public ObservableCollection<UserMenuEntryImage> ImageGallery
    {
      get
      {
        return imageGallery;
      }
    }
    #endregion

    #region IPartImportsSatisfiedNotification Members

    /// <summary>
    /// Runs after composition fills ExportServices. Each plugin becomes a ValueNamePair of service
    /// ID and description, and since ToString returns the name, the combo box shows descriptions
    /// while the ID stays available as Value.
    /// </summary>
    public void OnImportsSatisfied()
    {
      var menuEntryServices = new List<ValueNamePair>();
      foreach (var metadata in this.ExportServices)
      {
        menuEntryServices.Add(new ValueNamePair(metadata.Metadata.ServiceId, metadata.Metadata.Description));
      }

      this.serviceComboBox.ItemsSource = menuEntryServices;
    }

    #endregion

    private void HandleBrowseForAppCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      var dialog = new Dialogs.VistaOpenFileDialog();
      dialog.Title = Strings.UserMenuEntryEditor_BrowseForAppDialogTitle;
      // Two filter entries, executables first, so the dialog opens on *.exe with all files as a
      // fallback.
      dialog.Filter = "EXE Files (*.exe)|*.exe|All Files (*.*)|*.*";
      dialog.CheckFileExists = true;
      dialog.CheckPathExists = true;
      // Pre-fills the dialog with the current application path; a false or null dialog result
      // leaves the entry unchanged.
      dialog.FileName = UserMenuEntry.ApplicationValue;
      if (dialog.ShowDialog(Window.GetWindow(this)) == true)
      {
        UserMenuEntry.ApplicationValue = dialog.FileName;
      }
    }

    /// <summary>
    /// Property changed callback: the new wrapper, or null when cleared, becomes the DataContext,
    /// so every binding in the dialog follows it.
    /// </summary>
    private static void UserMenuEntry_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var editor = d as UserMenuEntryEditor;
      if (editor != null)
      {
        editor.DataContext = e.NewValue;
      }
    }

    private void HandleBrowseForWorkingDirCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      var dialog = new Dialogs.VistaFolderBrowserDialog();
      dialog.UseDescriptionForTitle = true;
      dialog.Description = Strings.UserMenuEntryEditor_BrowseForWorkingDirDialogTitle;
      // Only existing folders can be picked, and the chosen path replaces the working directory
      // only when the dialog returns true.
      dialog.ShowNewFolderButton = false;
      if (dialog.ShowDialog(Window.GetWindow(this)) == true)
      {
        UserMenuEntry.WorkingDirectoryValue = dialog.SelectedPath;
      }
    }

    private void HandleEditNamingPatternExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      var dialog = new PatternEditorDialog();
      dialog.Owner = this;
      dialog.Pattern = UserMenuEntry.NamingPattern;
      dialog.Label = Strings.UserMenuEntryEditor_EditNamingPatternLabelText;
      // The pattern editor is composed in a batch against the imported container so its own
      // imports are satisfied before Show; this requires Container to have been set.
      var batch = new CompositionBatch();
      batch.AddPart(dialog);
      this.container.Compose(batch);
      dialog.Show();
      // The edited pattern is copied back only when the button with value 1 ends the dialog; any
      // other result discards the edits.
      if (dialog.Result.ButtonData != null)
      {
        if (dialog.Result.ButtonData.Value == 1)
        {
          UserMenuEntry.NamingPattern = dialog.Pattern;
        }
      }
    }

    /// <summary>
    /// Runs on each dialog button click; only OK is validated, and other buttons pass through with
    /// Cancel untouched.
    /// </summary>
    protected override void OnButtonClick(object selectedItem, CancelEventArgs args)
    {
      var button = selectedItem as TaskDialogButtonData;
      if (button != null)
      {
        if (button != null && button.Button == TaskDialogButtons.OK)
        {
          var bindingGroup = this.BindingGroup;
          if (bindingGroup != null)
          {
            // Runs the group's validation without pushing values to the source; its result seeds
            // bindingResult.
            var bindingResult = bindingGroup.ValidateWithoutUpdate();
            foreach (BindingExpression bindingExpression in bindingGroup.BindingExpressions)
            {
              var binding = bindingExpression.ParentBinding;
              // Bindings that carry validation rules or data error validation are pushed to the
              // source, so the wrapper receives the edited values.
              if (binding.ValidationRules.Count > 0 || binding.ValidatesOnDataErrors)
              {
                bindingExpression.UpdateSource();
              }

              // A single failing binding makes the whole result false; for example, one valid
              // binding and one failed binding still give false.
              if (bindingExpression.HasError)
              {
                bindingResult = false;
              }
            }

            // A false result sets Cancel, which stops the OK click from closing the dialog; with
            // no BindingGroup, Cancel is left unchanged.
            args.Cancel = !bindingResult;
          }
        }
      }
    }
  }
}
