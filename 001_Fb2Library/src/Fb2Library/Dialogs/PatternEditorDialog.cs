/*
 * Dialog for editing a file-name pattern, bound to itself, that lists insertable pattern elements
 * with their descriptions in a grid. Once MEF satisfies imports, OnImportsSatisfied fills the
 * element table with built-in keys and with the keys declared in the metadata of every imported
 * FileNamePatternElement export. Activating a grid row stores its key in SelectedElement, and a
 * double-click then writes that key into the pattern text box at its selection. PatternElements
 * exposes the table sorted so that keys starting with '#' come first. The IPatternEditorDialog
 * members forward to the TaskDialog base.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;

namespace Fb2Library.Dialogs
{
  [PartCreationPolicy(CreationPolicy.NonShared)]
  [Export(typeof(IPatternEditorDialog))]
  public partial class PatternEditorDialog : TaskDialog, IPatternEditorDialog, IPartImportsSatisfiedNotification
  {
    public static readonly DependencyProperty PatternProperty =
      DependencyProperty.Register(
        "Pattern", typeof(string), typeof(PatternEditorDialog),
        new UIPropertyMetadata(null));

    public static readonly DependencyProperty SelectedElementProperty =
      DependencyProperty.Register(
        "SelectedElement", typeof(string), typeof(PatternEditorDialog),
        new UIPropertyMetadata(null));

    public static readonly DependencyProperty LabelProperty =
      DependencyProperty.Register(
        "Label", typeof(string), typeof(PatternEditorDialog),
        new UIPropertyMetadata(string.Empty));

    /// <summary>
    /// Filled by MEF; only each export's metadata is read, and no element instances are created
    /// here.
    /// </summary>
    [ImportMany]
    protected IEnumerable<ExportFactory<FileNamePatternElement, IPatternElementMetadata>> Patterns { get; set; }

    /// <summary>
    /// Maps an element key to its description; a duplicate key keeps the last value written.
    /// </summary>
    private readonly IDictionary<string, string> _patternElements;

    public PatternEditorDialog()
    {
      InitializeComponent();

      Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Ok));
      Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));

      // Binding the dialog to itself lets bindings resolve against Pattern, Label, SelectedElement
      // and PatternElements directly.
      DataContext = this;

      _patternElements = new Dictionary<string, string>();
    }

    public string SelectedElement
    {
      get
      {
        return (string)GetValue(SelectedElementProperty);
      }
      set
      {
        SetValue(SelectedElementProperty, value);
      }
    }

    public string Pattern
    {
      get
      {
        return (string)GetValue(PatternProperty);
      }
      set
      {
        SetValue(PatternProperty, value);
      }
    }

    public string Label
    {
      get
      {
        return (string)GetValue(LabelProperty);
      }
      set
      {
        SetValue(LabelProperty, value);
      }
    }

    public IEnumerable<KeyValuePair<string, string>> PatternElements
    {
      // Sorted again on each read, because the dictionary itself has no defined order.
      get { return _patternElements.AsEnumerable().OrderBy(x => x.Key, new PatternElementComparer()); }
    }

    public void OnImportsSatisfied()
    {
      // Built-in keys go in first, so an imported export that declares the same key replaces its
      // description.
      _patternElements["#firstAuthor"] = String.Empty;
      _patternElements["#series"] = String.Empty;
      _patternElements["#whitespace"] = Properties.Strings.PatternEditorDialog_ReplaceWhitespace;
      _patternElements["#upcase"] = Properties.Strings.PatternEditorDialog_UpcaseFilename;
      _patternElements["#downcase"] = Properties.Strings.PatternEditorDialog_LowercaseFilename;
      _patternElements["#transliterate"] = Properties.Strings.PatternEditorDialog_Transliteration;

      foreach (ExportFactory<FileNamePatternElement, IPatternElementMetadata> pattern in Patterns)
      {
        IPatternElementMetadata metaData = pattern.Metadata;

        // Pattern and Description are paired by index; a Description array shorter than Pattern
        // throws here.
        for (int i = 0; i < metaData.Pattern.Length; i++)
        {
          _patternElements[metaData.Pattern[i]] = metaData.Description[i];
        }
      }
    }

    private void OnRecordActivated(object sender, RecordActivatedEventArgs e)
    {
      var dataRecord = e.Record as DataRecord;

      // Activating anything other than a data record clears the selection, so a later double-click
      // inserts nothing.
      if (dataRecord != null)
      {
        var element = (KeyValuePair<string, string>)dataRecord.DataItem;

        SelectedElement = element.Key;
      }
      else
      {
        SelectedElement = null;
      }
    }

    private void OnRecordMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      if (SelectedElement != null)
      {
        // Assigning SelectedText replaces the current selection, or inserts at the caret when
        // nothing is selected.
        _patternTextBox.SelectedText = SelectedElement;
      }
    }

    #region IPatternEditorDialog Members

    void IPatternEditorDialog.Show()
    {
      base.Show();
    }

    DependencyObject IPatternEditorDialog.Owner
    {
      get { return base.Owner; }
      set { base.Owner = value; }
    }

    string IPatternEditorDialog.Title
    {
      get { return base.Title; }
      set { base.Title = value; }
    }

    TaskDialogResult IPatternEditorDialog.Result
    {
      get { return base.Result; }
    }

    #endregion

    /// <summary>
    /// Orders keys starting with '#' before all others and compares keys within each group with
    /// culture-sensitive String.Compare; null sorts first. Example: '#series' against 'author'
    /// matches only on the left, so the result is -1.
    /// </summary>
    private sealed class PatternElementComparer : IComparer<string>
    {
      private static readonly Regex _numbers = new Regex("^#");

      public int Compare(string x, string y)
      {
        if (ReferenceEquals(x, y))
        {
          return 0;
        }
        if (x == null)
        {
          return -1;
        }
        if (y == null)
        {
          return 1;
        }

        var xMatch = _numbers.Match(x);
        var yMatch = _numbers.Match(y);

        if (xMatch.Success)
        {
          if (yMatch.Success)
          {
            return String.Compare(x, y);
          }
        }

        if (xMatch.Success && !yMatch.Success)
        {
          return -1;
        }
        if (!xMatch.Success && yMatch.Success)
        {
          return 1;
        }

        return String.Compare(x, y);
      }

    }
  }
}
