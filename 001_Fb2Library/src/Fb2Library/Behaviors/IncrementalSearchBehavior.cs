/*
 * Adds type-to-find navigation to a XamDataGrid: typed characters build up a search text, and the
 * grid jumps to a record whose scroll-tip or primary field text starts with it, ignoring case. The
 * mode and the text live in read-only attached properties on the grid, and leaving
 * IncrementalSearch mode clears the text through the property-changed callback. Text input extends
 * the search and Backspace on key up shortens it. Escape, navigation keys, focus loss or
 * activating another record return the grid to Normal. A found record goes through ActiveRecord,
 * which selects it, expands its ancestors and activates it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;

// ReSharper disable RedundantCaseLabel
// ReSharper disable once CheckNamespace
namespace Fb2Library.Behaviors {
  public class IncrementalSearchBehavior : Behavior<XamDataGrid> {
    #region Attached properties

    /// <summary>
    /// The property is registered read-only, so only this class can change it through its key, and
    /// OnDataPresenterStateChanged runs on every change.
    /// </summary>
    static readonly DependencyPropertyKey DataPresenterStatePropertyKey = DependencyProperty.RegisterAttachedReadOnly(
      StringTable.ejy(2004194146), typeof(DataPresenterState), typeof(IncrementalSearchBehavior),
      new PropertyMetadata(DataPresenterState.Normal, OnDataPresenterStateChanged)
    );
    public static readonly DependencyProperty DataPresenterStateProperty = DataPresenterStatePropertyKey.DependencyProperty;


    public static readonly DependencyPropertyKey SearchTextPropertyKey =
      DependencyProperty.RegisterAttachedReadOnly(StringTable.ejy(2004194171),
                                                  typeof(String), typeof(IncrementalSearchBehavior),
                                                  new PropertyMetadata(String.Empty));
    public static readonly DependencyProperty SearchTextProperty = SearchTextPropertyKey.DependencyProperty;


    #endregion

    Record m_activeRecord;

    protected override void OnAttached() {
      AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
      AssociatedObject.PreviewKeyUp += OnPreviewKeyUp;
      AssociatedObject.PreviewTextInput += OnPreviewTextInput;
      AssociatedObject.RecordActivated += OnRecordActivated;
      AssociatedObject.LostKeyboardFocus += OnLostKeyboardFocus;
    }

    /// <summary>
    /// Setting Normal also forgets m_activeRecord, so a later match on the same record still
    /// differs in the ActiveRecord setter and Search runs again.
    /// </summary>
    DataPresenterState State {
      get { return GetDataPresenterState(AssociatedObject); }
      set {
        SetDataPresenterState(AssociatedObject, value);

        if (value == DataPresenterState.Normal)
          m_activeRecord = null;
      }
    }


    string SearchText {
      get { return GetSearchText(AssociatedObject); }
      set { SetSearchText(AssociatedObject, value); }
    }


    /// <summary>
    ///   Если не null, то содержит запись.
    /// </summary>
    public Record ActiveRecord {
      get { return m_activeRecord; }
      set {
        if (m_activeRecord != value) {
          m_activeRecord = value;

          Search();
        }
      }
    }


    static void SetDataPresenterState(UIElement element, DataPresenterState value) {
      element.SetValue(DataPresenterStatePropertyKey, value);
    }

    public static DataPresenterState GetDataPresenterState(UIElement element) {
      return (DataPresenterState)element.GetValue(DataPresenterStateProperty);
    }

    static void SetSearchText(UIElement element, String value) {
      element.SetValue(SearchTextPropertyKey, value);
    }

    public static String GetSearchText(UIElement element) {
      return (String)element.GetValue(SearchTextProperty);
    }

    /// <summary>
    /// Any new state other than IncrementalSearch, such as Normal, empties the search text, so the
    /// next typed character starts a fresh search.
    /// </summary>
    static void OnDataPresenterStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var element = d as UIElement;
      if (element != null && (DataPresenterState)e.NewValue != DataPresenterState.IncrementalSearch)
        SetSearchText(element, String.Empty);
    }

    void Search() {
      if (m_activeRecord == null)
        return;

      // An unselected record replaces the existing selection; when nothing is selected, the
      // selection is left alone and only activation happens below.
      if (!m_activeRecord.IsSelected &&
        AssociatedObject.SelectedItems.Records.Count > 0) {
        AssociatedObject.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
        m_activeRecord.IsSelected = true;
      }

      // Ancestors are expanded up to the root so the nested record is visible when it becomes
      // active.
      for (var parentRecord = m_activeRecord.ParentRecord;
        parentRecord != null; parentRecord = parentRecord.ParentRecord)
        parentRecord.IsExpanded = true;

      AssociatedObject.ActiveRecord = m_activeRecord;
    }

    /// <summary>
    /// Records activated by Search equal m_activeRecord and keep the mode. A different record,
    /// activated by the user, ends the search.
    /// </summary>
    void OnRecordActivated(object sender, RecordActivatedEventArgs e) {
      if (State == DataPresenterState.IncrementalSearch && m_activeRecord != e.Record)
        State = DataPresenterState.Normal;
    }

    void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
      if (State == DataPresenterState.IncrementalSearch)
        State = DataPresenterState.Normal;
    }

    /// <summary>
    /// Escape is consumed by returning true. Navigation keys end the search but return false, so
    /// the grid still moves as usual.
    /// </summary>
    bool ProcessSpecialKeys(KeyEventArgs e) {
      if (e.Key == Key.Escape) {
        State = DataPresenterState.Normal;
        return true;
      }

      switch (e.Key) {
        case Key.Tab:
        case Key.PageUp:
        case Key.PageDown:
        case Key.End:
        case Key.Home:
        case Key.Left:
        case Key.Up:
        case Key.Right:
        case Key.Down:
          State = DataPresenterState.Normal;
          break;
      }

      return false;
    }

    /// <summary>
    /// Scans the collection in a circle from startingIndex; with 5 records and start 3 it checks 3,
    /// 4, 0, 1, 2. For each data record, its nested child collections are searched from index 0
    /// before its own text.
    /// </summary>
    Record FindMatchingTextRecordFrom(Int32 startingIndex, RecordCollectionBase records, Boolean searchNestedRecords,
                                      String textToMatch) {
      // An empty collection returns at once, before records[i] could be indexed.
      if (records.Count == 0)
        return null;

      var i = startingIndex;
      Record record;

      do {
        record = records[i];

        if (record.RecordType == RecordType.DataRecord) {
          var dataRecord = (DataRecord)record;

          // Если у записи есть вложенные записи, и разрешен поиск во вложенных записях,
          // то ищем рекурсивно...
          if (searchNestedRecords && record.HasChildren) {
            foreach (var r in dataRecord.ChildRecords.OfType<ExpandableFieldRecord>()) {
              if (r.HasChildren) {
                var nestedRecord = this.FindMatchingTextRecordFrom(0, r.ChildRecords, true, textToMatch);
                if (nestedRecord != null)
                  return nestedRecord;
              }
            }
          }

          var field = dataRecord.FieldLayout.PrimaryField;
          var scrollTip = dataRecord.FieldLayout.ScrollTipField;

          // A scroll-tip field, when one is set, takes precedence over the primary field.
          if (!ReferenceEquals(field, scrollTip) && scrollTip != null)
            field = scrollTip;

          if (field != null) {
            // Нашли!
            var s = dataRecord.GetCellText(field);
            if (!String.IsNullOrEmpty(s) &&
              s.StartsWith(textToMatch, true, CultureInfo.CurrentUICulture))
              return record;
          }
        }

        // The index wraps to 0 past the end, and the loop stops once it returns to startingIndex.
        if (++i >= records.Count)
          i = 0;
      } while (i != startingIndex);

      // Искали внутренние записи? Если да, то ищем дальше.
      if (record.NestingDepth > 0) {
        var parentRecord = record.ParentDataRecord;
        if (parentRecord != null) {
          var parentCollection = parentRecord.ParentCollection;
          var parentIndex = parentRecord.Index + 1;

          if (parentIndex >= parentCollection.Count)
            parentIndex = 0;

          record = this.FindMatchingTextRecordFrom(parentIndex, parentCollection, false, textToMatch);
          if (record != null)
            return record;
        }
      }

      return null;
    }

    /// <summary>
    /// Starts at the active record itself, in its own collection if it is nested, so extending the
    /// text keeps the current row while it still matches: with the active row "Smith", typing "Sm"
    /// then "Smi" stays on it.
    /// </summary>
    bool Search(String text) {
      var startingIndex = 0;
      var records = AssociatedObject.Records;
      var activeRecord = AssociatedObject.ActiveRecord;

      if (activeRecord != null) {
        startingIndex = activeRecord.Index;

        if (activeRecord.NestingDepth > 0)
          records = activeRecord.ParentCollection;
      }

      var currentDataRecord = this.FindMatchingTextRecordFrom(startingIndex, records, true, text);
      // No match leaves SearchText and the state unchanged, so the typed character is dropped
      // while the event is still marked handled.
      if (currentDataRecord == null)
        return true;

      ActiveRecord = currentDataRecord;
      SearchText = text;
      State = DataPresenterState.IncrementalSearch;
      return true;
    }

    /// <summary>
    /// Returns true for every key other than Back, so the key-up handlers mark those events handled
    /// too.
    /// </summary>
    bool IncrementalBackspace(KeyEventArgs e) {
      if (e.Key != Key.Back)
        return true;

      var text = SearchText;
      // With one character or none left, Backspace ends the search; for "a" the state becomes
      // Normal and the callback clears the text.
      if (text.Length < 2) {
        State = DataPresenterState.Normal;
        return true;
      }

      // For "Smi" this searches "Sm" again, starting from the current active record.
      return this.Search(text.Substring(0, text.Length - 1));
    }

    bool ProcessText(TextCompositionEventArgs e) {
      if (!String.IsNullOrEmpty(e.Text))
        return Search(SearchText + e.Text);

      return true;
    }

    //--- Event Handlers ---------------------------------------------------

    void OnPreviewKeyDown(object sender, KeyEventArgs e) {
      if (State == DataPresenterState.IncrementalSearch)
        e.Handled = this.ProcessSpecialKeys(e);
    }

    /// <summary>
    /// In Normal mode the first character starts a search. Because ProcessText returns true here,
    /// the second branch is only reached when the grid was already in search mode.
    /// </summary>
    void OnPreviewTextInput(object sender, TextCompositionEventArgs e) {
      if (State == DataPresenterState.Normal) {
        if (ProcessText(e)) {
          e.Handled = true;
          return;
        }
      }

      if (State == DataPresenterState.IncrementalSearch)
        e.Handled = ProcessText(e);
    }

    /// <summary>
    /// Backspace is handled on key up, in both modes, through IncrementalBackspace.
    /// </summary>
    void OnPreviewKeyUp(object sender, KeyEventArgs e) {
      if (State == DataPresenterState.Normal) {
        if (IncrementalBackspace(e)) {
          e.Handled = true;
          return;
        }
      }

      if (State == DataPresenterState.IncrementalSearch)
        e.Handled = IncrementalBackspace(e);
    }
  }
}
