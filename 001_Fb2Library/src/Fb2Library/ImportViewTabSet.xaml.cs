/*
 * Ribbon contextual tab group for the import view that fills a filter drop-down with legend items
 * and keeps a filter toggle button in step with the current ImportViewNavigationTarget. Once
 * composition is done, each navigation replaces NavigationTarget with the navigation service's
 * content, or null for other content. The property callback then moves the PropertyChanged handler
 * from the old target to the new one and copies its IsFilterEditorVisible into the button.
 * Clicking the button flips that flag on the target, and the target's notification sets the button
 * again, so the target owns the state. A culture change asks every legend item to refresh its
 * description.
 */
namespace Fb2Library
{
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.ComponentModel.Composition;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Navigation;
  using Fb2Library.Commands;
  using Fb2Library.EventBroker;
  using Fb2Library.Events;
  using Fb2Library.Import;
  using Fb2Library.Properties;
  using Fluent;

  /// <summary>
  /// Interaction logic for ImportViewTabSet.xaml
  /// </summary>
  [ExportContextualTabSet("/ImportView.xaml")]
  public partial class ImportViewTabSet : RibbonContextualTabGroup, IPartImportsSatisfiedNotification
  {
    /// <summary>
    /// While the value is null the callback leaves the button's checked state untouched.
    /// </summary>
    public static readonly DependencyProperty NavigationTargetProperty = 
      DependencyProperty.Register(
        "NavigationTarget", 
        typeof(ImportViewNavigationTarget), 
        typeof(ImportViewTabSet), 
        new UIPropertyMetadata(null, NavigationTargetProperty_PropertyChanged));

    private readonly ICommand filterEditorToggleCommand;

    /// <summary>
    /// Holds thirteen items, one per listed status, in drop-down order; it is kept as a field so
    /// CurrentCultureChanged can reach them.
    /// </summary>
    private readonly List<ProcessLegendItem> legend;

    /// <summary>
    /// Both imports are set by composition and stay null until OnImportsSatisfied, so the
    /// constructor must not use them.
    /// </summary>
    [Import(typeof(NavigationService))]
    protected NavigationService NavigationService { set; private get; }

    [Import]
    protected IEventAggregator EventAggregator { set; private get; }

    public ImportViewNavigationTarget NavigationTarget
    {
      get
      {
        return (ImportViewNavigationTarget)this.GetValue(NavigationTargetProperty);
      }

      set
      {
        this.SetValue(NavigationTargetProperty, value);
      }
    }

    public ImportViewTabSet()
    {
      this.InitializeComponent();

      legend = new List<ProcessLegendItem>
        {
          new ProcessLegendItem(ImportStatus.ReadyToProcess, "LegendItem_Ready_Tooltip"),
          new ProcessLegendItem(ImportStatus.Added, "LegendItem_New_Tooltip"),
          new ProcessLegendItem(ImportStatus.Updated, "LegendItem_Updated_Tooltip"),
          new ProcessLegendItem(ImportStatus.Duplicate, "LegendItem_Duplicate_Tooltip"),
          new ProcessLegendItem(ImportStatus.DuplicateOlder, "LegendItem_DuplicateOlder_Tooltip"),
          new ProcessLegendItem(ImportStatus.DuplicateIDsDiffer, "LegendItem_DuplicateIDDiffer_Tooltip"),
          new ProcessLegendItem(ImportStatus.DuplicateTitleDiffer, "LegendItem_DuplicateTitleDiffer_Tooltip"),
          new ProcessLegendItem(ImportStatus.DuplicateNewer, "LegendItem_DuplicateNewer_Tooltip"),
          new ProcessLegendItem(ImportStatus.ParsingError, "LegendItem_ParsingError_Tooltip"),
          new ProcessLegendItem(ImportStatus.ArchiveError, "LegendItem_ArchiveError_Tooltip"),
          new ProcessLegendItem(ImportStatus.DatabaseError, "LegendItem_DatabaseError_Tooltip"),
          new ProcessLegendItem(ImportStatus.NeedDescription, "LegendItem_NeedDescription_Tooltip"),
          new ProcessLegendItem(ImportStatus.FilteredOut, "LegendItem_FilteredOut_Tooltip")
        };
      this.FilterDropDown.ItemsSource = this.legend;

      // A click goes through this command to the target, and IsChecked is then set from the
      // target's notification.
      this.filterEditorToggleCommand = new DelegateCommand(this.OnFilterEditorToggled);
      this.FilterToggleButton.Command = this.filterEditorToggleCommand;
    }

    private static void NavigationTargetProperty_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var tabSet = d as ImportViewTabSet;
      if (tabSet != null)
      {
        // Detaching first stops a replaced target from still driving the button.
        var oldNotifier = e.OldValue as INotifyPropertyChanged;
        if (oldNotifier != null)
        {
          oldNotifier.PropertyChanged -= tabSet.OnNavigationTarget_PropertyChanged;
        }

        var newNotifier = e.NewValue as INotifyPropertyChanged;
        if (newNotifier != null)
        {
          newNotifier.PropertyChanged += tabSet.OnNavigationTarget_PropertyChanged;
        }

        // When a target is present, the button takes its current flag at once rather than waiting
        // for a later change.
        if (tabSet.NavigationTarget != null)
        {
          tabSet.FilterToggleButton.IsChecked = tabSet.NavigationTarget.IsFilterEditorVisible;
        }
      }
    }

    /// <summary>
    /// Ignores senders of other types and every property except IsFilterEditorVisible.
    /// </summary>
    private void OnNavigationTarget_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      var navigationTarget = sender as ImportViewNavigationTarget;
      if (navigationTarget != null)
      {
        var propertyName = e.PropertyName;
        if (propertyName == "IsFilterEditorVisible")
        {
          this.FilterToggleButton.IsChecked = navigationTarget.IsFilterEditorVisible;
        }
      }
    }

    #region IPartImportsSatisfiedNotification Members

    /// <summary>
    /// Runs after the imports are set, which is why the subscriptions are made here and not in the
    /// constructor; the culture handler is asked to run on the UI thread.
    /// </summary>
    public void OnImportsSatisfied()
    {
      this.NavigationService.Navigated += this.NavigationService_Navigated;
      this.EventAggregator.GetEvent<CurrentCultureChangedEvent>().Subscribe(ThreadOption.UIThread, this.CurrentCultureChanged);
    }

    #endregion

    /// <summary>
    /// Does nothing while the current content is not an import view target.
    /// </summary>
    private void OnFilterEditorToggled(object obj)
    {
      if (this.NavigationTarget != null)
      {
        this.NavigationTarget.IsFilterEditorVisible = !this.NavigationTarget.IsFilterEditorVisible;
      }
    }
   
    /// <summary>
    /// The as-cast gives null for other content, which detaches the previous target through the
    /// property callback.
    /// </summary>
    private void NavigationService_Navigated(object sender, NavigationEventArgs e)
    {
      this.NavigationTarget = this.NavigationService.Content as ImportViewNavigationTarget;
    }

    /// <summary>
    /// Legend descriptions can depend on culture, so each item's NotifyDescriptionChanged is called
    /// for the new culture.
    /// </summary>
    private void CurrentCultureChanged(CurrentCultureChangedEventArgs obj)
    {
      foreach (var legendItem in this.legend)
      {
        legendItem.NotifyDescriptionChanged();
      }
    }
  }
}
