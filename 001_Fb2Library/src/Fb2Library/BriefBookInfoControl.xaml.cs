/*
 * Shows the metadata of the book in SelectedBook as a FlowDocument in documentViewer and marks in
 * bold red the values that differ from ComplementaryBook. Setting SelectedBook rebuilds the whole
 * document and keeps references to its paragraphs and runs in fields. ProcessHighlights and
 * ResetHighlights later restyle those cached elements in place, so they depend on the fields from
 * the latest build. Genre codes become display names through the imported GroupCatalog, which has
 * to be set before a book with genres is shown. Clicking an author, genre or sequence link walks
 * up to the enclosing Frame and navigates with a DevExpress filter criterion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
using Fb2Library.Import;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;

namespace Fb2Library
{
  public partial class BriefBookInfoControl
  {
    /// <summary>
    /// Changing this property rebuilds the document through BookPropertyChanged.
    /// </summary>
    public static readonly DependencyProperty SelectedBookProperty;
    /// <summary>
    /// Changing this property only reapplies or clears highlights; the document is not rebuilt.
    /// </summary>
    public static readonly DependencyProperty ComplementaryBookProperty;

    private IConnectionProvider _ConnectionProvider;

    /// <summary>
    /// Used both when building the genres paragraph and when collecting the other book's genres. An
    /// indexer result of null means an unknown code, and that genre is skipped in both places.
    /// </summary>
    private GroupCatalog _GenreTable;

    #region Document Paragraphs

    /// <summary>
    /// These elements of the current document are cached so the highlight methods can restyle them
    /// without rebuilding. Each one is null when there is no selected book, and the optional ones
    /// stay null when their block is not built.
    /// </summary>
    private Paragraph _AuthorsParagraph;
    private Paragraph _GenresParagraph;
    private Run _BookTitleRun;
    private Paragraph _BookSequencesParagraph;
    private Run _BookSequenceNumberRun;
    private Run _DocumentVersionRun;
    private Run _HasCoverpageRun;
    private Run _HasAnnotationRun;
    private Run _DocumentIdRun;
    private Paragraph _DocumentAuthorsParagraph;
    private Paragraph _TranslatorsParagraph;
    private Run _FileFormatRun;
    private Run _FileSizeRun;
    private Run _FileDateRun;
    private Run _FileUrlRun;

    #endregion
    /// <summary>
    /// This single brush is shared by every instance; freezing makes it immutable and usable from
    /// any thread.
    /// </summary>
    private static readonly SolidColorBrush _HighlightForeground;

    static BriefBookInfoControl()
    {
      // Both properties default to null, so a new control starts with no document until
      // SelectedBook is set.
      SelectedBookProperty = DependencyProperty.Register("SelectedBook", typeof(BriefBookInfo), typeof(BriefBookInfoControl), new FrameworkPropertyMetadata(null, SelectedBookPropertyChanged));
      ComplementaryBookProperty = DependencyProperty.Register("ComplementaryBook", typeof(BriefBookInfo), typeof(BriefBookInfoControl), new UIPropertyMetadata(null, ComplementaryBookPropertyChanged));

      _HighlightForeground = new SolidColorBrush(Colors.Red);
      _HighlightForeground.Freeze();
    }

    /// <summary>
    /// MEF fills this write-only property; the value is read through _GenreTable.
    /// </summary>
    [Import(typeof(GroupCatalog))]
    private GroupCatalog GenreTable { set { _GenreTable = value; } }

    [Import(typeof(IConnectionProvider))]
    protected IConnectionProvider ConnectionProvider { set { _ConnectionProvider = value; } }

    public BriefBookInfo SelectedBook
    {
      get { return (BriefBookInfo)GetValue(SelectedBookProperty); }
      set { SetValue(SelectedBookProperty, value); }
    }

    public BriefBookInfo ComplementaryBook
    {
      get { return (BriefBookInfo)GetValue(ComplementaryBookProperty); }
      set { SetValue(ComplementaryBookProperty, value); }
    }

    /// <summary>
    /// Static callback required by the property metadata; it forwards the change to the instance
    /// that changed.
    /// </summary>
    static void SelectedBookPropertyChanged(DependencyObject instance, DependencyPropertyChangedEventArgs args)
    {
      var control = instance as BriefBookInfoControl;
      if (control != null)
      {
        control.BookPropertyChanged();
      }
    }

    static void ComplementaryBookPropertyChanged(DependencyObject instance, DependencyPropertyChangedEventArgs args)
    {
      var control = instance as BriefBookInfoControl;
      if (control != null)
      {
        control.ComplementaryBookPropertyChanged();
      }
    }

    /// <summary>
    /// Adding a TextBlock wraps it in an InlineUIContainer, so the bold header is always inline 0
    /// of the paragraph. The highlight walkers rely on this and never treat inline 0 as a value.
    /// </summary>
    private static Paragraph CreateParagraph(string p_title)
    {
      var paragraph = new Paragraph();

      paragraph.Margin = new Thickness(0.0);
      paragraph.TextAlignment = TextAlignment.Left;

      var headerRun = new TextBlock();
      headerRun.Text = p_title;
      headerRun.FontWeight = FontWeights.Bold;
      paragraph.Inlines.Add(headerRun);

      return paragraph;
    }

    /// <summary>
    /// The value is added after a separating space only when it is non-empty. This makes the space
    /// inline 1, and an empty value leaves the header standing alone.
    /// </summary>
    private static Paragraph CreateParagraph(string p_title, string p_value)
    {
      var paragraph = CreateParagraph(p_title);
      
      if (!String.IsNullOrEmpty(p_value))
      {
        paragraph.Inlines.Add(" ");
        paragraph.Inlines.Add(p_value);
      }

      return paragraph;
    }

    /// <summary>
    /// Same layout as the string overload, but the caller's Run is inserted so a field can keep it
    /// for restyling. When the text is empty, the run is left out of the paragraph even though the
    /// caller still holds it.
    /// </summary>
    private static Paragraph CreateParagraph(string p_title, Run p_run)
    {
      var paragraph = CreateParagraph(p_title);

      if (!String.IsNullOrEmpty(p_run.Text))
      {
        paragraph.Inlines.Add(" ");
        paragraph.Inlines.Add(p_run);
      }

      return paragraph;
    }

    /// <summary>
    /// A null value becomes an empty string, so the paragraph shows only its header. Calls that
    /// pass a string bind to the string overload, not to this one.
    /// </summary>
    private static Paragraph CreateParagraph(string p_title, object p_value)
    {
      return CreateParagraph(p_title, p_value != null ? p_value.ToString() : string.Empty);
    }

    /// <summary>
    /// Builds a fresh FlowDocument on each change rather than editing the old one, then reassigns
    /// every cached field to the new elements.
    /// </summary>
    private void BookPropertyChanged()
    {
      var book = SelectedBook;
      if (book != null)
      {
        var document = new FlowDocument();
        document.FontFamily = new FontFamily("Calibri");
        document.FontSize = 12.0;

        // The inlines become header, space, then each name followed by a space. The trailing space
        // is removed afterwards. For example, authors A and B give header, space, A, space, B,
        // space, and removing the last inline leaves five. With an empty list, header and space
        // remain, and the space is removed.
        _AuthorsParagraph = CreateParagraph(Properties.Strings.BriefBookInfoControl_AuthorsParagraphTitle);
        if (book.Authors != null)
        {
          _AuthorsParagraph.Inlines.Add(" ");
          foreach (IAuthorInfoNode author in book.Authors)
          {
            // Only local books get clickable authors. The relative URI "id" plus the author Id
            // becomes the link's NavigateUri, which RequestNavigateHandler receives as e.Uri.
            if (!book.IsLocal)
            {
              _AuthorsParagraph.Inlines.Add(author.DisplayName);
            }
            else
            {
              var linkRun = new Hyperlink(new Run(author.DisplayName));
              linkRun.NavigateUri = new Uri(@"id" + author.Id, UriKind.Relative);
              linkRun.RequestNavigate += RequestNavigateHandler;
              _AuthorsParagraph.Inlines.Add(linkRun);
            }
            _AuthorsParagraph.Inlines.Add(" ");
          }
          if (_AuthorsParagraph.Inlines.Count > 1)
          {
            _AuthorsParagraph.Inlines.Remove(_AuthorsParagraph.Inlines.LastInline);
          }
        }
        document.Blocks.Add(_AuthorsParagraph);

        _GenresParagraph = CreateParagraph(Properties.Strings.BriefBookInfoControl_GenresParagraphTitle);
        if (book.Genres != null)
        {
          _GenresParagraph.Inlines.Add(" ");
          foreach (IGenreInfoNode genreRow in book.Genres)
          {
            // A genre code missing from the catalog adds neither a name nor a separator, so the
            // list shows no gap for it.
            SettingGroup genreInfo = _GenreTable[genreRow.Genre];
            if (genreInfo != null)
            {
              if (!book.IsLocal)
              {
                // The genre is always shown in the LanguageCookie.RuRu text. ProcessHighlights
                // uses the same call, so the shown names and the compared names match.
                _GenresParagraph.Inlines.Add(new Run(genreInfo.GetValue(LanguageCookie.RuRu)));
              }
              else
              {
                var linkRun = new Hyperlink(new Run(genreInfo.GetValue(LanguageCookie.RuRu)));
                linkRun.NavigateUri = new Uri(@"genre" + genreInfo.Name, UriKind.Relative);
                linkRun.RequestNavigate += RequestNavigateGenreHandler;
                _GenresParagraph.Inlines.Add(linkRun);
              }

              _GenresParagraph.Inlines.Add(" ");
            }
          }
          if (_GenresParagraph.Inlines.Count > 1)
          {
            _GenresParagraph.Inlines.Remove(_GenresParagraph.Inlines.LastInline);
          }
        }
        document.Blocks.Add(_GenresParagraph);

        // Null becomes an empty string, so a missing title shows only the header and the run stays
        // out of the paragraph.
        _BookTitleRun = new Run(book.BookTitle ?? string.Empty);
        document.Blocks.Add(CreateParagraph(Properties.Strings.BriefBookInfoControl_BookTitleParagraphTitle, _BookTitleRun));

        _BookSequencesParagraph = CreateParagraph(Properties.Strings.BriefBookInfoControl_SequenceParagraphTitle);
        // A sequence becomes a link whenever it has an Id, whether or not the book is local.
        // Without an Id, a non-empty name is shown as plain text.
        if (book.BookSequenceId != null)
        {
          var linkRun = new Hyperlink(new Run(book.BookSequence));
          linkRun.NavigateUri = new Uri(@"seq" + book.BookSequenceId, UriKind.Relative);
          linkRun.RequestNavigate += RequestNavigateSequenceHandler;
          _BookSequencesParagraph.Inlines.Add(" ");
          _BookSequencesParagraph.Inlines.Add(linkRun);
        }
        else if (!String.IsNullOrEmpty(book.BookSequence))
        {
          _BookSequencesParagraph.Inlines.Add(" ");
          _BookSequencesParagraph.Inlines.Add(book.BookSequence);
        }
        document.Blocks.Add(_BookSequencesParagraph);

        _BookSequenceNumberRun = new Run(book.BookSequenceNumber);
        document.Blocks.Add(CreateParagraph(Properties.Strings.BriefBookInfoControl_SequenceNumberParagraphTitle, _BookSequenceNumberRun));

        _DocumentVersionRun = new Run(book.DocumentVersion);
        document.Blocks.Add(CreateParagraph(Properties.Strings.BriefBookInfoControl_VersionParagraphTitle, _DocumentVersionRun));

        // The cover and annotation lines are added only when the value is known; null means the
        // line is omitted entirely.
        if (book.HasCoverimage != null)
        {
          _HasCoverpageRun = new Run(book.HasCoverimage.Value ? Properties.Strings.BriefBookInfoControl_Exists : Properties.Strings.BriefBookInfoControl_Missing);
          document.Blocks.Add(CreateParagraph(Properties.Strings.BriefBookInfoControl_CoverpageParagraphTitle, _HasCoverpageRun));
        }
        if (book.HasAnnotation != null)
        {
          _HasAnnotationRun = new Run(book.HasAnnotation.Value ? Properties.Strings.BriefBookInfoControl_Exists : Properties.Strings.BriefBookInfoControl_Missing);
          document.Blocks.Add(CreateParagraph(Properties.Strings.BriefBookInfoControl_AnnotationParagraphTitle, _HasAnnotationRun));
        }

        _DocumentIdRun = new Run(book.DocumentId);
        document.Blocks.Add(CreateParagraph(Properties.Strings.BriefBookInfoControl_DocIDParagraphTitle, _DocumentIdRun));

        _DocumentAuthorsParagraph = CreateParagraph(Properties.Strings.BriefBookInfoControl_DocAuthorsParagraphTitle);
        if (book.DocumentAuthors != null)
        {
          _DocumentAuthorsParagraph.Inlines.Add(" ");
          foreach (IAuthorInfoNode documentAuthor in book.DocumentAuthors)
          {
            _DocumentAuthorsParagraph.Inlines.Add(documentAuthor.DisplayName);
            _DocumentAuthorsParagraph.Inlines.Add(" ");
          }
          if (_DocumentAuthorsParagraph.Inlines.Count > 1)
          {
            _DocumentAuthorsParagraph.Inlines.Remove(_DocumentAuthorsParagraph.Inlines.LastInline);
          }
        }
        document.Blocks.Add(_DocumentAuthorsParagraph);

        _TranslatorsParagraph = CreateParagraph(Properties.Strings.BriefBookInfoControl_TranslatorsParagraphTitle);
        if (book.Translators != null)
        {
          _TranslatorsParagraph.Inlines.Add(" ");
          foreach (IAuthorInfoNode translator in book.Translators)
          {
            _TranslatorsParagraph.Inlines.Add(translator.DisplayName);
            _TranslatorsParagraph.Inlines.Add(" ");
          }
          if (_TranslatorsParagraph.Inlines.Count > 1)
          {
            _TranslatorsParagraph.Inlines.Remove(_TranslatorsParagraph.Inlines.LastInline);
          }
        }
        document.Blocks.Add(_TranslatorsParagraph);

        _FileFormatRun = new Run(book.FileExtension);
        document.Blocks.Add(CreateParagraph(Properties.Strings.BriefBookInfoControl_FileFormatParagraphTitle, _FileFormatRun));

        // The "n0" format gives digit grouping with no decimals, followed by a fixed unit word.
        // For example, 1234567 shows as 1,234,567 under an English culture. A null size leaves an
        // empty run, so only the header appears.
        _FileSizeRun = new Run(book.FileSize != null ? string.Format(CultureInfo.CurrentCulture, "{0:n0} байт", book.FileSize) : string.Empty);
        document.Blocks.Add(CreateParagraph(Properties.Strings.BriefBookInfoControl_FileSizeParagraphTitle, _FileSizeRun));

        _FileDateRun = new Run(book.FileDate != null ? book.FileDate.ToString() : string.Empty);
        document.Blocks.Add(CreateParagraph(Properties.Strings.BriefBookInfoControl_FileDateParagraphTitle, _FileDateRun));

        if (!String.IsNullOrEmpty(book.FileName))
        {
          // The file name is not kept in a field, so it is never highlighted.
          document.Blocks.Add(CreateParagraph(Properties.Strings.BriefBookInfoControl_FileNameParagraphTitle, book.FileName));
        }

        // Cleared first so that, when this book has no URL, the highlight methods do not restyle a
        // run left over from the previous book.
        _FileUrlRun = null;
        if (!String.IsNullOrEmpty(book.FileUrl))
        {
          _FileUrlRun = new Run(book.FileUrl);
          document.Blocks.Add(CreateParagraph(Properties.Strings.BriefBookInfoControl_FileUriParagraphTitle, _FileUrlRun));
        }

        // Highlighting runs after the new document is in place. It does nothing unless
        // ComplementaryBook is set.
        documentViewer.Document = document;

        ProcessHighlights();
      }
      else
      {
        // With no selected book every cached element is dropped, so both highlight methods skip
        // all fields until the next build.
        _AuthorsParagraph = null;
        _GenresParagraph = null;
        _BookTitleRun = null;
        _BookSequencesParagraph = null;
        _BookSequenceNumberRun = null;
        _DocumentVersionRun = null;
        _HasCoverpageRun = null;
        _HasAnnotationRun = null;
        _DocumentIdRun = null;
        _DocumentAuthorsParagraph = null;
        _TranslatorsParagraph = null;
        _FileFormatRun = null;
        _FileSizeRun = null;
        _FileDateRun = null;
        _FileUrlRun = null;

        documentViewer.Document = null;
      }
    }

    /// <summary>
    /// A new comparison book recolors the current document. Clearing the comparison book returns
    /// every element to normal styling.
    /// </summary>
    private void ComplementaryBookPropertyChanged()
    {
      if (ComplementaryBook != null)
      {
        ProcessHighlights();
      }
      else
      {
        ResetHighlights();
      }
    }

    /// <summary>
    /// Inline 0 is the header and inline 1 the leading space, so both are skipped unless they are
    /// hyperlinks. Any later Run is compared, including separator spaces. Strings passed to
    /// Inlines.Add become Runs, so plain names are found here too. An entry whose text is not in
    /// p_values is highlighted; for example, authors A and B against a set holding only A mark B
    /// and reset A.
    /// </summary>
    private static void ResetHighlight(Paragraph p_paragraph, HashSet<string> p_values)
    {
      int l_inlinesCount = 0;
      foreach (Inline inline in p_paragraph.Inlines)
      {
        var hyperlink = inline as Hyperlink;
        Run run;
        if (hyperlink != null)
        {
          // A hyperlink's text is its last Run, but the style is applied to the hyperlink itself
          // so the whole link changes.
          run = hyperlink.Inlines.LastInline as Run;
        }
        else if (l_inlinesCount > 1)
        {
          run = inline as Run;
        }
        else
        {
          run = null;
        }
        if (run != null)
        {
          Inline textElement = hyperlink ?? (Inline)run;
          if (!p_values.Contains(run.Text))
          {
            HighlightTextElement(textElement);
          }
          else
          {
            ResetHighlight(textElement);
          }
        }

        l_inlinesCount++;
      }
    }

    /// <summary>
    /// Sets normal weight and the system window text color. On a hyperlink this also replaces the
    /// link's own default color.
    /// </summary>
    private static void ResetHighlight(TextElement p_textElement)
    {
      p_textElement.FontWeight = FontWeights.Normal;
      p_textElement.Foreground = SystemColors.WindowTextBrush;
    }

    /// <summary>
    /// Walks the inlines in the same positions as the comparing overload, but returns every value
    /// to normal styling.
    /// </summary>
    private static void ResetHighlight(Paragraph p_paragraph)
    {
      int l_inlinesCount = 0;
      foreach (Inline inline in p_paragraph.Inlines)
      {
        var hyperlink = inline as Hyperlink;
        Run run;
        if (hyperlink != null)
        {
          run = hyperlink.Inlines.LastInline as Run;
        }
        else if (l_inlinesCount > 1)
        {
          run = inline as Run;
        }
        else
        {
          run = null;
        }
        if (run != null)
        {
          Inline textElement = hyperlink ?? (Inline)run;

          ResetHighlight(textElement);
        }

        l_inlinesCount++;
      }
    }

    private static void HighlightTextElement(TextElement p_textElement)
    {
      p_textElement.FontWeight = FontWeights.Bold;
      p_textElement.Foreground = _HighlightForeground;
    }

    /// <summary>
    /// Applies a rule to each cached field in turn. List fields mark entries absent from the other
    /// book. Title, sequence number and document Id mark any case-insensitive difference. Version
    /// and size are marked only when this book's value is larger. Cover and annotation are marked
    /// only when this book has one and the other does not. The date is marked when it differs by at
    /// least one second. Format and URL are marked on an ordinal, case-insensitive difference.
    /// </summary>
    void ProcessHighlights()
    {
      BriefBookInfo complementaryBook = ComplementaryBook;
      if (complementaryBook == null) return;

      BriefBookInfo book = SelectedBook;

      if (_AuthorsParagraph != null)
      {
        // The HashSet drops duplicate display names; a null Authors list leaves the set empty, so
        // every shown author is highlighted.
        var authors = new HashSet<string>();
        if (complementaryBook.Authors != null)
        foreach (IAuthorInfoNode author in complementaryBook.Authors)
        {
          string authorFullName = author.DisplayName;
          if (!authors.Contains(authorFullName))
          {
            authors.Add(author.DisplayName);
          }
        }
        ResetHighlight(_AuthorsParagraph, authors);
      }

      if (_GenresParagraph != null)
      {
        var genres = new HashSet<string>();
        if (complementaryBook.Genres != null)
        foreach (var genreRow in complementaryBook.Genres)
        {
          SettingGroup genreInfo = _GenreTable[genreRow.Genre];
          if (genreInfo == null) continue;

          string genre = genreInfo.GetValue(LanguageCookie.RuRu);
          if (!genres.Contains(genre))
          {
            genres.Add(genre);
          }
        }
        ResetHighlight(_GenresParagraph, genres);
      }

      // string.Compare with ignoreCase compares in the current culture; two null titles are equal
      // and reset the run.
      if (_BookTitleRun != null && book != null)
      {
        var title = complementaryBook.BookTitle;
        if (string.Compare(book.BookTitle, title, true) != 0)
        {
          HighlightTextElement(_BookTitleRun);
        }
        else
        {
          ResetHighlight(_BookTitleRun);
        }
      }

      if (_BookSequencesParagraph != null)
      {
        var sequences = new HashSet<string>();
        // A single-element set holding the other book's sequence name, which may be null. The link
        // text or the plain sequence name is tested against it.
        sequences.Add(complementaryBook.BookSequence);

        ResetHighlight(_BookSequencesParagraph, sequences);
      }

      if (_BookSequenceNumberRun != null && book != null)
      {
        var sequenceNumber = complementaryBook.BookSequenceNumber;
        if (string.Compare(book.BookSequenceNumber, sequenceNumber, true) != 0)
        {
          HighlightTextElement(_BookSequenceNumberRun);
        }
        else
        {
          ResetHighlight(_BookSequenceNumberRun);
        }
      }

      if (_DocumentVersionRun != null && book != null)
      {
        float? version = complementaryBook.Version;
        // A null version counts as 0. For example, this book at 1.2 against 1.0 is highlighted,
        // while 1.0 against 1.2 is reset, as is any version against a missing one of 0.
        if ((book.Version ?? 0.0f) > (version ?? 0.0f))
        {
          HighlightTextElement(_DocumentVersionRun);
        }
        else
        {
          ResetHighlight(_DocumentVersionRun);
        }
      }

      if (_HasCoverpageRun != null && book != null)
      {
        // This is true only when this book's value is true and the other book's value is false or
        // null. For example, true against null is highlighted, and false or null against anything
        // is reset.
        if ((book.HasCoverimage.GetValueOrDefault() != complementaryBook.HasCoverimage.GetValueOrDefault() || book.HasCoverimage == null)
          && book.HasCoverimage.GetValueOrDefault())
        {
          HighlightTextElement(_HasCoverpageRun);
        }
        else
        {
          ResetHighlight(_HasCoverpageRun);
        }
      }
      
      if (_HasAnnotationRun != null && book != null)
      {
        if ((book.HasAnnotation.GetValueOrDefault() != complementaryBook.HasAnnotation.GetValueOrDefault() || book.HasAnnotation == null)
          && book.HasAnnotation.GetValueOrDefault())
        {
          HighlightTextElement(_HasAnnotationRun);
        }
        else
        {
          ResetHighlight(_HasAnnotationRun);
        }
      }

      if (_DocumentIdRun != null && book != null)
      {
        var documentId = complementaryBook.DocumentId;
        if (string.Compare(book.DocumentId, documentId, true) != 0)
        {
          HighlightTextElement(_DocumentIdRun);
        }
        else
        {
          ResetHighlight(_DocumentIdRun);
        }
      }

      if (_DocumentAuthorsParagraph != null)
      {
        var authors = new HashSet<string>();
        if (complementaryBook.DocumentAuthors != null)
        foreach (IAuthorInfoNode author in complementaryBook.DocumentAuthors)
        {
          string authorDisplayName = author.DisplayName;
          if (!authors.Contains(authorDisplayName))
          {
            authors.Add(author.DisplayName);
          }
        }
        ResetHighlight(_DocumentAuthorsParagraph, authors);
      }

      if (_TranslatorsParagraph != null)
      {
        var translators = new HashSet<string>();
        if (complementaryBook.Translators != null)
        foreach (IAuthorInfoNode author in complementaryBook.Translators)
        {
          string authorDisplayName = author.DisplayName;
          if (!translators.Contains(authorDisplayName))
          {
            translators.Add(author.DisplayName);
          }
        }
        ResetHighlight(_TranslatorsParagraph, translators);
      }

      if (_FileFormatRun != null && book != null)
      {
        var fileExtension = complementaryBook.FileExtension;
        if (String.Compare(fileExtension, book.FileExtension, StringComparison.OrdinalIgnoreCase) != 0)
        {
          HighlightTextElement(_FileFormatRun);
        }
        else
        {
          ResetHighlight(_FileFormatRun);
        }
      }

      if (_FileSizeRun != null && book != null)
      {
        // A null size counts as 0, so a known size compared with a missing one is highlighted as
        // larger.
        long fileSize = complementaryBook.FileSize ?? 0;
        if ((book.FileSize ?? 0L) > fileSize)
        {
          HighlightTextElement(_FileSizeRun);
        }
        else
        {
          ResetHighlight(_FileSizeRun);
        }
      }

      if (_FileDateRun != null && book != null)
      {
        DateTime fileDate = complementaryBook.FileDate ?? DateTime.MinValue;
        // A null date counts as DateTime.MinValue and the absolute gap is measured in seconds. For
        // example, 10:00:00 against 10:00:00.5 gives 0.5 and is reset. A known date against a
        // missing one gives a huge gap and is highlighted.
        if (DoubleComparison.IsGreaterThanOrEqual(Math.Abs(((book.FileDate ?? DateTime.MinValue) - fileDate).TotalSeconds), 1.0))
        {
          HighlightTextElement(_FileDateRun);
        }
        else
        {
          ResetHighlight(_FileDateRun);
        }
      }

      if (_FileUrlRun != null && book != null)
      {
        if (String.Compare(complementaryBook.FileUrl, book.FileUrl, StringComparison.OrdinalIgnoreCase) != 0)
        {
          HighlightTextElement(_FileUrlRun);
        }
        else
        {
          ResetHighlight(_FileUrlRun);
        }
      }
    }

    /// <summary>
    /// Public entry point that clears every highlight without comparing. It skips fields that are
    /// null, for example after SelectedBook was cleared.
    /// </summary>
    public void ResetHighlights()
    {
      if (_AuthorsParagraph != null)
      {
        ResetHighlight(_AuthorsParagraph);
      }

      if (_GenresParagraph != null)
      {
        ResetHighlight(_GenresParagraph);
      }

      if (_BookTitleRun != null)
      {
        ResetHighlight(_BookTitleRun);
      }

      if (_BookSequencesParagraph != null)
      {
        ResetHighlight(_BookSequencesParagraph);
      }

      if (_BookSequenceNumberRun != null)
      {
        ResetHighlight(_BookSequenceNumberRun);
      }

      if (_DocumentVersionRun != null)
      {
        ResetHighlight(_DocumentVersionRun);
      }

      if (_HasCoverpageRun != null)
      {
        ResetHighlight(_HasCoverpageRun);
      }

      if (_HasAnnotationRun != null)
      {
        ResetHighlight(_HasAnnotationRun);
      }

      if (_DocumentIdRun != null)
      {
        ResetHighlight(_DocumentIdRun);
      }

      if (_DocumentAuthorsParagraph != null)
      {
        ResetHighlight(_DocumentAuthorsParagraph);
      }

      if (_TranslatorsParagraph != null)
      {
        ResetHighlight(_TranslatorsParagraph);
      }

      if (_FileFormatRun != null)
      {
        ResetHighlight(_FileFormatRun);
      }

      if (_FileSizeRun != null)
      {
        ResetHighlight(_FileSizeRun);
      }

      if (_FileDateRun != null)
      {
        ResetHighlight(_FileDateRun);
      }

      if (_FileUrlRun != null)
      {
        ResetHighlight(_FileUrlRun);
      }
    }

    #region Navigation

    /// <summary>
    /// Tests the start element itself before its parents and returns null after passing the root of
    /// the visual tree.
    /// </summary>
    public static DependencyObject FindVisualAncestor(DependencyObject startElement, Predicate<DependencyObject> condition)
    {
      DependencyObject ancestor = startElement;
      while (ancestor != null)
      {
        if (condition(ancestor))
          return ancestor;

        // move up the visual tree
        ancestor = VisualTreeHelper.GetParent(ancestor);
      }

      // there is no ancestor
      return null;
    }

    /// <summary>
    /// Marking the event handled stops the hyperlink's default navigation. The filter is built from
    /// every author of the selected book, not only the clicked one. int.Parse throws
    /// FormatException if an author Id is not numeric.
    /// </summary>
    private void RequestNavigateHandler(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
    {
      e.Handled = true;

      var book = SelectedBook;
      if (book != null)
      {
        var ids = book.Authors.Select(p_author => int.Parse(p_author.Id)).ToList();

        // The search starts from this control, not from the clicked hyperlink, because content
        // elements are not part of the visual tree.
        var frame = (Frame)FindVisualAncestor(this, p_element => p_element is Frame);
        var navigationService = NavigationService.GetNavigationService(frame);
        if (navigationService != null)
        {
          DevExpress.Data.Filtering.CriteriaOperator filter;
          // No ids means no navigation. One id gives an equality test and several give an In list,
          // for example ids 3 and 7 become Id In (3, 7).
          switch (ids.Count)
          {
            case 0:
              return;
            case 1:
              filter = new DevExpress.Data.Filtering.BinaryOperator(@"Id", ids[0]);
              break;
            default:
              filter = new DevExpress.Data.Filtering.InOperator(@"Id", ids);
              break;
          }
          // e.Uri is the link's NavigateUri, such as "id" plus the author Id, so the default page
          // name is used only when that is null.
          Uri uri = e.Uri ?? new Uri(@"AuthorBookList", UriKind.Relative);
          navigationService.Navigate(new NavigationTarget(uri, filter));
        }
      }
    }

    private void RequestNavigateGenreHandler(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
    {
      e.Handled = true;

      var book = SelectedBook;
      if (book != null)
      {
        // The filter uses the raw genre codes of the book, not the translated names shown in the
        // links, and includes codes that the catalog did not recognize.
        var genres = book.Genres.Select(p_genre => p_genre.Genre).ToList();

        var frame = (Frame)FindVisualAncestor(this, p_element => p_element is Frame);
        var navigationService = NavigationService.GetNavigationService(frame);
        if (navigationService != null)
        {
          DevExpress.Data.Filtering.CriteriaOperator filter;
          switch (genres.Count)
          {
            case 0:
              return;
            case 1:
              filter = new DevExpress.Data.Filtering.BinaryOperator(@"Genre", genres[0]);
              break;
            default:
              filter = new DevExpress.Data.Filtering.InOperator(@"Genre", genres);
              break;
          }
          // As with authors, the link's "genre" plus name URI takes precedence and this default
          // page name applies only when e.Uri is null.
          Uri uri = e.Uri ?? new Uri(@"Broswer_GenreBookList", UriKind.Relative);
          navigationService.Navigate(new NavigationTarget(uri, filter));
        }
      }
    }

    private void RequestNavigateSequenceHandler(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
    {
      e.Handled = true;

      BriefBookInfo book = SelectedBook;
      if (book == null) return;

      var frame = (Frame)FindVisualAncestor(this, p_element => p_element is Frame);
      var navigationService = NavigationService.GetNavigationService(frame);
      if (navigationService != null)
      {
        DevExpress.Data.Filtering.CriteriaOperator filter;
        // Always a single equality test on the sequence Id; -1 stands in when the book has no
        // sequence Id, though the link is created only when one exists.
        filter = new DevExpress.Data.Filtering.BinaryOperator(@"Id", book.BookSequenceId ?? -1);

        Uri uri = e.Uri ?? new Uri(@"BookList_Sequenced", UriKind.Relative);
        navigationService.Navigate(new NavigationTarget(uri, filter));
      }
    }

    #endregion
  }
}
