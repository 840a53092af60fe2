namespace Fb2Library {
  using System;
  using System.CodeDom.Compiler;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Linq;
  using System.Windows;
  using System.Windows.Markup;
  using System.Windows.Media;
  using Fluent;


  /// <summary>
  /// Interaction logic for AuthorInfoViewTabSet.xaml
  /// </summary>
  [ExportContextualTabSet("/AuthorInfoView.xaml")]
  [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
  public sealed class AuthorInfoViewTabSet : RibbonContextualTabGroup, IComponentConnector {
    internal ComboBox FontFamilyBox;
    internal ComboBox FontSizeBox;
    internal ToggleButton FormatToggle3;
    internal ToggleButton FormatToggle4;
    internal ToggleButton FormatToggle5;
    internal ToggleButton FormatToggle6;
    internal ToggleButton FormatToggle7;
    internal ToggleButton FormatToggle8;
    internal ToggleButton FormatToggle9;
    internal ToggleButton FormatToggle10;
    internal ToggleButton FormatToggle11;
    internal ToggleButton FormatToggle12;
    internal ToggleButton FormatToggle13;
    bool __contentLoaded;

    /// <summary>
    /// InitializeComponent's resource is named by a hidden string, so the tab is built here: a button for each
    /// command the author page registers while it is active.
    /// </summary>
    public AuthorInfoViewTabSet() {
      var group = new RibbonGroupBox();
      foreach (System.Windows.Input.ICommand command in new[] { AuthorInfoView.SaveChangesCommand, AuthorInfoView.LoadPhotoCommand, AuthorInfoView.SavePhotoCommand, AuthorInfoView.ClearPhotoCommand })
        group.Items.Add(new Button { Command = command });
      Items.Add(new RibbonTabItem { Content = group });
    }


    public IEnumerable<FontFamily> FontFamilies {
      get {
        return System.Windows.Media.Fonts.SystemFontFamilies.OrderBy(
                 delegate(FontFamily family) {
                   return family.Source;
                 });
      }
    }


    public IEnumerable<double?> FontSizes {
      get { return s_fontSizes; }
    }


    [DebuggerNonUserCode]
    public void InitializeComponent() {
      if (__contentLoaded)
        return;

      __contentLoaded = true;
      var uri = new Uri(StringTable.ejy(2004194488), UriKind.Relative);
      Application.LoadComponent(this, uri);
    }
    /// <summary>
    /// Connect method, this method is used through the generated code for connecting (event-connecting) XAML elements.
    /// </summary>
    /// <param name="connectionId">Identificator for the  field connection.</param>
    /// <param name="target">Instance of type <seealso cref="System.Object"/> representing the field to be processed.</param>
    /// <remarks>Do not remove the EditorBrowsable attribute from this method.</remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerNonUserCode]
    void IComponentConnector.Connect(Int32 connectionId, Object target) {
      switch (connectionId) {
        case 1:
          FontFamilyBox = (ComboBox)target;
          break;

        case 2:
          FontSizeBox = (ComboBox)target;
          break;

        case 3:
          FormatToggle3 = (ToggleButton)target;
          break;

        case 4:
          FormatToggle4 = (ToggleButton)target;
          break;

        case 5:
          FormatToggle5 = (ToggleButton)target;
          break;

        case 6:
          FormatToggle6 = (ToggleButton)target;
          break;

        case 7:
          FormatToggle7 = (ToggleButton)target;
          break;

        case 8:
          FormatToggle8 = (ToggleButton)target;
          break;

        case 9:
          FormatToggle9 = (ToggleButton)target;
          break;

        case 10:
          FormatToggle10 = (ToggleButton)target;
          break;

        case 11:
          FormatToggle11 = (ToggleButton)target;
          break;

        case 12:
          FormatToggle12 = (ToggleButton)target;
          break;

        case 13:
          FormatToggle13 = (ToggleButton)target;
          break;

        default:
          __contentLoaded = true;
          break;
      }
    }

    static readonly double?[] s_fontSizes = {
      null,
      3d,
      4d,
      5d,
      6d,
      6.5,
      7d,
      7.5,
      8d,
      8.5,
      9d,
      9.5,
      10d,
      10.5,
      11d,
      11.5,
      12d,
      12.5,
      13d,
      13.5,
      14d,
      15d,
      16d,
      17d,
      18d,
      19d,
      20d,
      22d,
      24d,
      26d,
      28d,
      30d,
      32d,
      34d,
      36d,
      38d,
      40d,
      44d,
      48d,
      52d,
      56d,
      60d,
      64d,
      68d,
      72d,
      76d
    };
  } // end of class AuthorInfoViewTabSet
}
