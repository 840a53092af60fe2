/*
 * Reads a FictionBook-style XML stream with a forward-only XmlTextReader and builds an in-memory
 * metadata model: title, source title, document, publish and custom info, plus one cover image.
 * ReadFictionBook finds the root element, then walks its element children. The description section
 * goes to ReadDescription, which hands each section to a dedicated Read* method. Each Read* method
 * expects the reader on its own start tag and stops on the matching end tag, so the caller's next
 * Read carries on after that section. State flows one way: the cover reference found in the title
 * info decides which later binary element is decoded. That match only works when the description
 * comes before the binary data in the stream.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml;
using Fb2Library;
using Fb2Library.ObjectModel;
using Fb2Library.Services;

internal static partial class FictionBookReader
{
  /// <summary>
  /// Formats tried in order by DateTime.TryParseExact with the invariant culture; the first format
  /// that matches wins. Shared by the title-info and document-info date parsing.
  /// </summary>
  private static readonly string[] DateFormats =
  {
    StringTable.GetString(2004106735),
    StringTable.GetString(2004106748),
    StringTable.GetString(2004106701),
    StringTable.GetString(2004106713),
    StringTable.GetString(2004106293),
    StringTable.GetString(2004106241),
    StringTable.GetString(2004106264)
  };

  /// <summary>
  /// Skips declarations, comments and whitespace up to the first element. It throws if that element
  /// has the wrong name, returns false if the stream ends first, and leaves the reader on the root
  /// start tag so the next Read enters its children.
  /// </summary>
  private static bool ReadRootElement(XmlTextReader reader)
  {
    while (reader.Read())
    {
      if (reader.NodeType == XmlNodeType.Element)
      {
        if (reader.Name != StringTable.GetString(2004106543))
          throw new InvalidFictionBookFormatException(StringTable.GetString(2004103354) + reader.Name);
        return true;
      }
    }
    return false;
  }

  private static IGenreInfoNode ReadGenre(XmlTextReader reader)
  {
    // Precondition shared by every Read* method: the caller must leave the reader on the start tag
    // this method owns, otherwise a format exception is thrown.
    if (reader.NodeType != XmlNodeType.Element || reader.Name != StringTable.GetString(2004158469))
      throw new InvalidFictionBookFormatException(StringTable.GetString(2004107056));

    var genre = new GenreInfo2();
    int match;
    if (reader.HasAttributes)
    {
      // A missing attribute becomes an empty string, so TryParse fails and Match stays null; for
      // example "7" gives Match 7, while "x" or no attribute gives null.
      if (int.TryParse(reader.GetAttribute(StringTable.GetString(2004106355)) ?? string.Empty, out match))
        genre.Match = match;
    }

    // An empty element has no end tag. Reading on would consume siblings and stop on the parent's
    // end tag, so the method returns at once.
    if (reader.IsEmptyElement)
      return genre;

    // If the text is split into several text nodes, for example by a comment, only the last one is
    // kept in Genre.
    while (reader.Read())
    {
      var nodeType = reader.NodeType;
      if (nodeType == XmlNodeType.Text)
        genre.Genre = reader.Value;
      else if (nodeType == XmlNodeType.EndElement && reader.Name == StringTable.GetString(2004158469))
        return genre;
    }
    return genre;
  }

  /// <summary>
  /// Same shape as ReadGenre: the Type attribute is taken only when the element has attributes, and
  /// the last text node becomes Value. The method returns on this element's end tag.
  /// </summary>
  private static ICustomInfoNode ReadCustomInfo(XmlTextReader reader)
  {
    if (reader.NodeType != XmlNodeType.Element || reader.Name != StringTable.GetString(2004106588))
      throw new InvalidFictionBookFormatException(StringTable.GetString(2004106311));

    var customInfo = new CustomInfo2();
    if (reader.HasAttributes)
      customInfo.Type = reader.GetAttribute(StringTable.GetString(2004106405));

    if (reader.IsEmptyElement)
      return customInfo;

    while (reader.Read())
    {
      var nodeType = reader.NodeType;
      if (nodeType == XmlNodeType.Text)
        customInfo.Value = reader.Value;
      else if (nodeType == XmlNodeType.EndElement && reader.Name == StringTable.GetString(2004106588))
        return customInfo;
    }
    return customInfo;
  }

  /// <summary>
  /// Three element names share the author layout. ReadTitleInfo and ReadDocumentInfo call
  /// ReadAuthor for translator and publisher elements whose names are in this list.
  /// </summary>
  private static bool IsAuthorElementName(string name)
  {
    return name == StringTable.GetString(2004158512)
           || name == StringTable.GetString(2004106421)
           || name == StringTable.GetString(2004106370);
  }

  /// <summary>
  /// Reads the person fields from child elements. Single-valued fields keep the last occurrence,
  /// while homepage and email entries accumulate in document order.
  /// </summary>
  private static IAuthorInfoNode ReadAuthor(XmlTextReader reader)
  {
    if (reader.NodeType != XmlNodeType.Element || !IsAuthorElementName(reader.Name))
      throw new InvalidFictionBookFormatException(StringTable.GetString(2004103321));

    var author = new AuthorInfo2();
    if (reader.IsEmptyElement)
      return author;

    // Unrecognised child elements are stepped over node by node and their text is ignored. The
    // loop ends on the first end tag carrying any of the three author names.
    while (reader.Read())
    {
      var nodeType = reader.NodeType;
      if (nodeType == XmlNodeType.Element)
      {
        var name = reader.Name;
        // ReadString returns the child's text content and leaves the reader on that child, so the
        // loop's next Read moves past it.
        if (name == StringTable.GetString(2004106386))
          author.FirstName = reader.ReadString();
        else if (name == StringTable.GetString(2004106467))
          author.MiddleName = reader.ReadString();
        else if (name == StringTable.GetString(2004106481))
          author.LastName = reader.ReadString();
        else if (name == StringTable.GetString(2004106433))
          author.NickName = reader.ReadString();
        else if (name == StringTable.GetString(2004106448))
          author.Homepage.Add(reader.ReadString());
        else if (name == StringTable.GetString(2004106016))
          author.Email.Add(reader.ReadString());
        else if (name == StringTable.GetString(2004207457))
          author.Id = reader.ReadString();
      }
      else if (nodeType == XmlNodeType.EndElement && IsAuthorElementName(reader.Name))
        return author;
    }
    return author;
  }

  /// <summary>
  /// Reads a possibly nested sequence. A child element with the same name is read recursively and
  /// added to Children, which builds a tree.
  /// </summary>
  private static ISequenceInfoNode ReadSequence(XmlTextReader reader)
  {
    if (reader.NodeType != XmlNodeType.Element || reader.Name != StringTable.GetString(2004106036))
      throw new InvalidFictionBookFormatException(StringTable.GetString(2004105991));

    var sequence = new SequenceInfo2();
    int number;
    if (reader.HasAttributes)
    {
      sequence.Name = reader.GetAttribute(StringTable.GetString(2004194184));
      // A missing number attribute yields a null string, which TryParse rejects, so Number stays
      // null; number="3" gives 3.
      if (int.TryParse(reader.GetAttribute(StringTable.GetString(2004106085)), out number))
        sequence.Number = number;
    }

    if (reader.IsEmptyElement)
      return sequence;

    // Each recursion level consumes exactly one end tag with this name. An inner sequence's end
    // tag therefore never ends the outer loop, because the inner call returns on it and the outer
    // Read moves past it.
    while (reader.Read())
    {
      var nodeType = reader.NodeType;
      if (nodeType == XmlNodeType.Element)
      {
        if (reader.Name == StringTable.GetString(2004106036))
          sequence.Children.Add(ReadSequence(reader));
      }
      else if (nodeType == XmlNodeType.EndElement && reader.Name == StringTable.GetString(2004106036))
        return sequence;
    }
    return sequence;
  }

  /// <summary>
  /// Collects cover image references into titleInfo.CoverpageImages instead of returning a node.
  /// Each qualifying child element adds at most one reference.
  /// </summary>
  private static void ReadCoverpage(XmlTextReader reader, TitleInfo2 titleInfo)
  {
    if (reader.NodeType != XmlNodeType.Element || reader.Name != StringTable.GetString(2004219320))
      throw new InvalidFictionBookFormatException(StringTable.GetString(2004106102));

    if (reader.IsEmptyElement)
      return;

    while (reader.Read())
    {
      var nodeType = reader.NodeType;
      if (nodeType == XmlNodeType.Element)
      {
        if (reader.Name == StringTable.GetString(2004102584) && reader.HasAttributes)
        {
          // Attributes are matched by LocalName, so a prefixed attribute matches on its local part
          // alone. Only the first matching attribute per element is used, and empty values are
          // skipped.
          reader.MoveToFirstAttribute();
          // The reader is left on an attribute node, and the next Read continues with the node
          // after the owning element, so no MoveToElement call is needed.
          do
          {
            if (reader.LocalName == StringTable.GetString(2004104553))
            {
              if (!string.IsNullOrEmpty(reader.Value))
                titleInfo.CoverpageImages.Add(reader.Value);
              break;
            }
          } while (reader.MoveToNextAttribute());
        }
      }
      else if (nodeType == XmlNodeType.EndElement && reader.Name == StringTable.GetString(2004219320))
        return;
    }
  }

  /// <summary>
  /// Both names share the title layout; ReadDescription decides whether the result becomes
  /// TitleInfo or SrcTitleInfo.
  /// </summary>
  private static bool IsTitleInfoElementName(string name)
  {
    return name == StringTable.GetString(2004106507) || name == StringTable.GetString(2004106520);
  }

  /// <summary>
  /// Dispatches each known child element into a new TitleInfo2. Lists accumulate entries, scalar
  /// fields keep the last occurrence, and the loop returns on either title element name's end tag.
  /// </summary>
  private static ITitleInfoNode ReadTitleInfo(XmlTextReader reader)
  {
    if (reader.NodeType != XmlNodeType.Element || !IsTitleInfoElementName(reader.Name))
      throw new InvalidFictionBookFormatException(StringTable.GetString(2004106102));

    var titleInfo = new TitleInfo2();
    if (reader.IsEmptyElement)
      return titleInfo;

    while (reader.Read())
    {
      var nodeType = reader.NodeType;
      if (nodeType == XmlNodeType.Element)
      {
        var name = reader.Name;
        if (name == StringTable.GetString(2004158469))
          titleInfo.Genres.Add(ReadGenre(reader));
        else if (name == StringTable.GetString(2004158512))
          titleInfo.Authors.Add(ReadAuthor(reader));
        else if (name == StringTable.GetString(2004106071))
          titleInfo.BookTitle = reader.ReadString();
        else if (name == StringTable.GetString(2004106148))
        {
          var annotation = new AnnotationInfo();
          // The subtree reader covers this element and its descendants.
          // XslTransformer.TransformToText turns it into the annotation text, and the outer reader
          // resumes from where the subtree ended.
          var subtree = reader.ReadSubtree();
          annotation.Annotation = XslTransformer.TransformToText(subtree);
          titleInfo.Annotation = annotation;
        }
        else if (name == StringTable.GetString(2004106165))
          titleInfo.Keywords = reader.ReadString();
        else if (name == StringTable.GetString(2004106116))
        {
          if (reader.HasAttributes)
          {
            // The date attribute and the element text are stored separately. If the attribute is
            // missing or matches no format, Date stays null, but DateString still receives the
            // text.
            var value = reader.GetAttribute(StringTable.GetString(2004210170));
            DateTime date;
            if (!string.IsNullOrEmpty(value)
                && DateTime.TryParseExact(value, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
              titleInfo.Date = date;
          }
          titleInfo.DateString = reader.ReadString();
        }
        else if (name == StringTable.GetString(2004219320))
          ReadCoverpage(reader, titleInfo);
        else if (name == StringTable.GetString(2004102160))
          titleInfo.Lang = reader.ReadString();
        else if (name == StringTable.GetString(2004106123))
          titleInfo.SourceLang = reader.ReadString();
        else if (name == StringTable.GetString(2004106421))
          titleInfo.Translators.Add(ReadAuthor(reader));
        else if (name == StringTable.GetString(2004106036))
          titleInfo.Sequences.Add(ReadSequence(reader));
      }
      else if (nodeType == XmlNodeType.EndElement && IsTitleInfoElementName(reader.Name))
        return titleInfo;
    }
    return titleInfo;
  }

  /// <summary>
  /// Fills a DocumentInfo2 from child elements. Authors and publishers are parsed with ReadAuthor,
  /// and the method returns on this element's end tag.
  /// </summary>
  private static IDocumentInfoNode ReadDocumentInfo(XmlTextReader reader)
  {
    if (reader.NodeType != XmlNodeType.Element || reader.Name != StringTable.GetString(2004106613))
      throw new InvalidFictionBookFormatException(StringTable.GetString(2004106138));

    var documentInfo = new DocumentInfo2();
    while (reader.Read())
    {
      var nodeType = reader.NodeType;
      if (nodeType == XmlNodeType.Element)
      {
        var name = reader.Name;
        if (name == StringTable.GetString(2004158512))
          documentInfo.Authors.Add(ReadAuthor(reader));
        else if (name == StringTable.GetString(2004106182))
          documentInfo.ProgramUsed = reader.ReadString();
        else if (name == StringTable.GetString(2004106116))
        {
          if (reader.HasAttributes)
          {
            var value = reader.GetAttribute(StringTable.GetString(2004210170));
            DateTime date;
            if (!string.IsNullOrEmpty(value)
                && DateTime.TryParseExact(value, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
              documentInfo.Date = date;
          }
          documentInfo.DateString = reader.ReadString();
        }
        else if (name == StringTable.GetString(2004106197))
          documentInfo.SourceUrl.Add(reader.ReadString());
        else if (name == StringTable.GetString(2004105767))
          documentInfo.SourceOCR = reader.ReadString();
        else if (name == StringTable.GetString(2004207457))
          documentInfo.Id = reader.ReadString();
        else if (name == StringTable.GetString(2004105769))
        {
          float version;
          // Parsed with the invariant culture, so "1.5" gives 1.5 in any locale; text that does
          // not parse leaves Version null.
          if (float.TryParse(reader.ReadString(), NumberStyles.Float, CultureInfo.InvariantCulture, out version))
            documentInfo.Version = version;
        }
        else if (name == StringTable.GetString(2004105787))
        {
          // History is kept as markup via TransformToMarkup, whereas the annotation in
          // ReadTitleInfo is reduced to text.
          var subtree = reader.ReadSubtree();
          documentInfo.History = XslTransformer.TransformToMarkup(subtree);
        }
        else if (name == StringTable.GetString(2004106370))
          documentInfo.Publishers.Add(ReadAuthor(reader));
      }
      else if (nodeType == XmlNodeType.EndElement && reader.Name == StringTable.GetString(2004106613))
        return documentInfo;
    }
    return documentInfo;
  }

  /// <summary>
  /// Reads the publish-info fields. Unlike in document info, the publisher here is a plain string
  /// rather than an author node.
  /// </summary>
  private static IPublishInfoNode ReadPublishInfo(XmlTextReader reader)
  {
    if (reader.NodeType != XmlNodeType.Element || reader.Name != StringTable.GetString(2004106561))
      throw new InvalidFictionBookFormatException(StringTable.GetString(2004105741));

    var publishInfo = new PublishInfo2();
    if (reader.IsEmptyElement)
      return publishInfo;

    while (reader.Read())
    {
      var nodeType = reader.NodeType;
      if (nodeType == XmlNodeType.Element)
      {
        var name = reader.Name;
        if (name == StringTable.GetString(2004105832))
          publishInfo.BookName = reader.ReadString();
        else if (name == StringTable.GetString(2004106370))
          publishInfo.Publisher = reader.ReadString();
        else if (name == StringTable.GetString(2004105848))
          publishInfo.City = reader.ReadString();
        else if (name == StringTable.GetString(2004105807))
        {
          int year;
          // Uses the current culture's integer parsing; "2010" gives 2010, and text like "c. 2010"
          // leaves Year null.
          if (int.TryParse(reader.ReadString(), out year))
            publishInfo.Year = year;
        }
        else if (name == StringTable.GetString(2004105810))
          publishInfo.ISBN = reader.ReadString();
        else if (name == StringTable.GetString(2004106036))
          publishInfo.Sequences.Add(ReadSequence(reader));
      }
      else if (nodeType == XmlNodeType.EndElement && reader.Name == StringTable.GetString(2004106561))
        return publishInfo;
    }
    return publishInfo;
  }

  /// <summary>
  /// Stores each section on the book as it is found; a repeated section replaces the earlier one,
  /// while custom-info entries accumulate.
  /// </summary>
  private static void ReadDescription(XmlTextReader reader, FictionBookDocument book)
  {
    if (reader.NodeType != XmlNodeType.Element || reader.Name != StringTable.GetString(2004106557))
      throw new InvalidFictionBookFormatException(StringTable.GetString(2004105991));

    try
    {
      while (reader.Read())
      {
        var nodeType = reader.NodeType;
        if (nodeType == XmlNodeType.Element)
        {
          var name = reader.Name;
          if (name == StringTable.GetString(2004106507))
            book.TitleInfo = ReadTitleInfo(reader);
          else if (name == StringTable.GetString(2004106520))
            book.SrcTitleInfo = ReadTitleInfo(reader);
          else if (name == StringTable.GetString(2004106613))
            book.DocumentInfo = ReadDocumentInfo(reader);
          else if (name == StringTable.GetString(2004106561))
            book.PublishInfo = ReadPublishInfo(reader);
          else if (name == StringTable.GetString(2004106588))
            book.CustomInfo.Add(ReadCustomInfo(reader));
        }
        else if (nodeType == XmlNodeType.EndElement && reader.Name == StringTable.GetString(2004106557))
          return;
      }
    }
    finally
    {
      // Runs on normal return and on exceptions alike, so after this call DocumentInfo is never
      // null, even when the section was absent or a nested reader threw.
      if (book.DocumentInfo == null)
        book.DocumentInfo = new DocumentInfo2();
    }
  }

  public static IFictionBook ReadFictionBookDefault(XmlTextReader reader)
  {
    // Convenience overload that uses the default FictionBook MIME type.
    return ReadFictionBook(reader, DefaultMimeTypes.FictionBook);
  }

  /// <summary>
  /// Validates arguments, requires a root element, then scans all descendant elements of the root.
  /// Only the description and matching binary elements are acted on, and other elements are passed
  /// over.
  /// </summary>
  public static IFictionBook ReadFictionBook(XmlTextReader reader, IMimeType mimeType)
  {
    if (reader == null)
      throw new ArgumentNullException(StringTable.GetString(2004103256));
    if (mimeType == null)
      throw new ArgumentNullException(StringTable.GetString(2004193932));
    if (!ReadRootElement(reader))
      throw new InvalidFictionBookFormatException(StringTable.GetString(2004105817));

    var book = new FictionBookDocument();
    book.MimeType = mimeType;
    string coverpageId = null;

    while (reader.Read())
    {
      if (reader.NodeType != XmlNodeType.Element)
        continue;

      var name = reader.Name;
      // For either of these element names, the reader jumps forward to the next sibling with the
      // target name and handles it as that element. If no such sibling exists, ReadToNextSibling
      // leaves the reader on the parent's end tag; ReadDescription then throws, while the binary
      // branch is skipped because an end tag has no attributes.
      if (name == StringTable.GetString(2004105915))
      {
        reader.ReadToNextSibling(StringTable.GetString(2004106557));
        name = StringTable.GetString(2004106557);
      }
      else if (name == StringTable.GetString(2004099924))
      {
        reader.ReadToNextSibling(StringTable.GetString(2004105864));
        name = StringTable.GetString(2004105864);
      }

      if (name == StringTable.GetString(2004106557))
      {
        ReadDescription(reader, book);
        var titleInfo = book.TitleInfo as TitleInfo2;
        if (titleInfo == null)
          continue;

        // Takes the first cover reference that starts with the given prefix and drops its first
        // character; the result is null when there is none. Only the main title info is consulted,
        // not the source title.
        coverpageId = titleInfo.CoverpageImages
                               .Where(x => x.StartsWith(StringTable.GetString(2004092262)))
                               .Select(x => x.Remove(0, 1))
                               .FirstOrDefault();
      }
      else if (name == StringTable.GetString(2004105864))
      {
        // coverpageId is set only after the description has been read, so this comparison depends
        // on the description preceding the binary elements. A later matching element overwrites an
        // earlier image.
        if (reader.HasAttributes && string.Compare(reader.GetAttribute(StringTable.GetString(2004207457)), coverpageId) == 0)
        {
          var content = reader.ReadString();
          try
          {
            // If strict decoding throws FormatException, the content goes through
            // TextSanitizer.RemoveWhitespace and then TextSanitizer.DecodeBase64, and that result
            // is stored; exceptions from this fallback propagate.
            book.CoverpageImage = Convert.FromBase64String(content);
          }
          catch (FormatException)
          {
            book.CoverpageImage = TextSanitizer.DecodeBase64(TextSanitizer.RemoveWhitespace(content));
          }
        }
      }
    }
    return book;
  }

  /// <summary>
  /// Annotation node created only in ReadTitleInfo; only Annotation is assigned there, so Id stays
  /// null.
  /// </summary>
  private sealed class AnnotationInfo : IAnnotationInfoNode
  {
    public string Id { get; set; }

    public string Annotation { get; set; }
  }

  /// <summary>
  /// Author, translator or publisher record. The lists are created once and exposed without
  /// setters, so ReadAuthor appends to them; AuthorInfo is not set by this reader.
  /// </summary>
  private sealed class AuthorInfo2 : IAuthorInfoNode
  {
    private readonly IList<string> homepage = new List<string>();
    private readonly IList<string> email = new List<string>();

    public string Id { get; set; }

    public string FirstName { get; set; }

    public string MiddleName { get; set; }

    public string LastName { get; set; }

    public string NickName { get; set; }

    public string AuthorInfo { get; set; }

    public IList<string> Homepage
    {
      get { return homepage; }
    }

    public IList<string> Email
    {
      get { return email; }
    }

    /// <summary>
    /// Chooses a display string by which name parts are non-empty. Last plus first uses one format
    /// (last, first, middle); only first uses another (first, middle). Only middle, then only
    /// nickname, come next, else a fixed fallback string. String.Format renders a null MiddleName
    /// as empty, and Trim removes whitespace left at the ends.
    /// </summary>
    [Localizable(false)]
    public string DisplayName
    {
      get
      {
        if (!string.IsNullOrEmpty(FirstName) && !string.IsNullOrEmpty(LastName))
          return string.Format(StringTable.GetString(2004106640), LastName, FirstName, MiddleName).Trim();
        if (string.IsNullOrEmpty(FirstName) && !string.IsNullOrEmpty(LastName))
          return LastName.Trim();
        if (!string.IsNullOrEmpty(FirstName) && string.IsNullOrEmpty(LastName))
          return string.Format(StringTable.GetString(2004220199), FirstName, MiddleName).Trim();
        if (string.IsNullOrEmpty(FirstName) && string.IsNullOrEmpty(LastName) && !string.IsNullOrEmpty(MiddleName))
          return MiddleName.Trim();
        if (string.IsNullOrEmpty(FirstName) && string.IsNullOrEmpty(LastName) && !string.IsNullOrEmpty(NickName))
          return NickName.Trim();
        return StringTable.GetString(2004193590);
      }
    }
  }

  private sealed class CustomInfo2 : ICustomInfoNode
  {
    public string Type { get; set; }

    public string Value { get; set; }
  }

  /// <summary>
  /// Result object filled by ReadFictionBook. After ReadDescription has run, DocumentInfo is
  /// non-null, and CoverpageImage is set only when a binary element's id matches the cover
  /// reference.
  /// </summary>
  private sealed class FictionBookDocument : IFictionBook
  {
    private readonly IList<ICustomInfoNode> customInfo = new List<ICustomInfoNode>();

    public IDocumentInfoNode DocumentInfo { get; set; }

    public ITitleInfoNode TitleInfo { get; set; }

    public ITitleInfoNode SrcTitleInfo { get; set; }

    public IPublishInfoNode PublishInfo { get; set; }

    public IList<ICustomInfoNode> CustomInfo
    {
      get { return customInfo; }
    }

    public object BookId
    {
      get { return null; }
    }

    public IMimeType MimeType { get; set; }

    public byte[] CoverpageImage { get; set; }

    public void SetCoverpageImage(byte[] image, string fileName, string contentType)
    {
    }

    public void ClearCoverpageImage()
    {
    }
  }

  /// <summary>
  /// Document-info record. Version and Date stay null when their text fails to parse, and the three
  /// lists only grow during reading.
  /// </summary>
  private sealed class DocumentInfo2 : IDocumentInfoNode
  {
    private readonly IList<IAuthorInfoNode> authors = new List<IAuthorInfoNode>();
    private readonly IList<string> sourceUrl = new List<string>();
    private readonly IList<IAuthorInfoNode> publishers = new List<IAuthorInfoNode>();

    public string ProgramUsed { get; set; }

    public DateTime? Date { get; set; }

    public string DateString { get; set; }

    public string SourceOCR { get; set; }

    public string Id { get; set; }

    public float? Version { get; set; }

    public string History { get; set; }

    public IList<IAuthorInfoNode> Authors
    {
      get { return authors; }
    }

    public IList<string> SourceUrl
    {
      get { return sourceUrl; }
    }

    public IList<IAuthorInfoNode> Publishers
    {
      get { return publishers; }
    }
  }

  /// <summary>
  /// Match is null when the attribute is absent or not an integer.
  /// </summary>
  private sealed class GenreInfo2 : IGenreInfoNode
  {
    public string Genre { get; set; }

    public int? Match { get; set; }
  }

  private sealed class PublishInfo2 : IPublishInfoNode
  {
    private readonly IList<ISequenceInfoNode> sequences = new List<ISequenceInfoNode>();

    public string BookName { get; set; }

    public string Publisher { get; set; }

    public string City { get; set; }

    public int? Year { get; set; }

    public string ISBN { get; set; }

    public IList<ISequenceInfoNode> Sequences
    {
      get { return sequences; }
    }
  }

  /// <summary>
  /// Sequence node; Children holds same-named nested sequences, so a sequence's entries form a
  /// tree.
  /// </summary>
  private sealed class SequenceInfo2 : ISequenceInfoNode
  {
    private readonly IList<ISequenceInfoNode> children = new List<ISequenceInfoNode>();

    public string Name { get; set; }

    public int? Number { get; set; }

    public IList<ISequenceInfoNode> Children
    {
      get { return children; }
    }
  }

  /// <summary>
  /// Title-info record used for both TitleInfo and SrcTitleInfo. CoverpageImages holds raw
  /// reference attribute values in document order, and ReadFictionBook derives the cover id from
  /// them.
  /// </summary>
  private sealed class TitleInfo2 : ITitleInfoNode
  {
    private readonly IList<IGenreInfoNode> genres = new List<IGenreInfoNode>();
    private readonly IList<IAuthorInfoNode> authors = new List<IAuthorInfoNode>();
    private readonly IList<IAuthorInfoNode> translators = new List<IAuthorInfoNode>();
    private readonly IList<ISequenceInfoNode> sequences = new List<ISequenceInfoNode>();
    private readonly IList<string> coverpageImages = new List<string>();

    public string BookTitle { get; set; }

    public string Keywords { get; set; }

    public DateTime? Date { get; set; }

    public string Lang { get; set; }

    public string SourceLang { get; set; }

    public string DateString { get; set; }

    public IList<IGenreInfoNode> Genres
    {
      get { return genres; }
    }

    public IList<IAuthorInfoNode> Authors
    {
      get { return authors; }
    }

    public IAnnotationInfoNode Annotation { get; set; }

    public IList<IAuthorInfoNode> Translators
    {
      get { return translators; }
    }

    public IList<ISequenceInfoNode> Sequences
    {
      get { return sequences; }
    }

    public IList<string> CoverpageImages
    {
      get { return coverpageImages; }
    }
  }
}
