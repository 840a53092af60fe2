/*
 * Turns an XML catalogue rooted at the FictionBook element into a lazy stream of import commands,
 * one for each author, genre group, genre, sequence, book and link element. EnumerateCommands
 * first reads the base, template and version attributes of the reader's current node, so the
 * reader must already sit on the root, where MoveToRootElement leaves it. Each Read method checks
 * the element name, asks the command factory for a command and fills it from attributes through
 * the Parse helpers, which turn missing or unparsable values into 0 or null. As enumeration runs,
 * the importer records the highest author, book and sequence ids and the genre group codes that
 * later genres look up.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Fb2Library;
using Fb2Library.Data;
using Fb2Library.Elements;
using Fb2Library.Import;
using Fb2Library.ObjectModel;

internal partial class FictionBookImporter
{
    /// <summary>
    /// The same reader is used by LoadSettings and ReadVersionAttribute through this field and
    /// passed as a parameter to the Read and Fill methods, so all of them see one shared position.
    /// </summary>
    private readonly XmlTextReader reader;
    private readonly IImportCommandFactory commandFactory;
    private readonly string databaseId;
    /// <summary>
    /// Written by ReadGenreGroup and read by ReadGenre, so a genre gets its group code only if its
    /// group element appeared earlier in the stream; a repeated group id overwrites the earlier
    /// code.
    /// </summary>
    private readonly IDictionary<int, string> genreCodeMap = new Dictionary<int, string>();

    /// <summary>
    /// Running maxima that start at 0, so negative or missing ids never raise them; because ReadAll
    /// is lazy they hold final values only after the command sequence has been fully enumerated.
    /// </summary>
    private int maxAutorId;
    private int maxBookId;
    private int maxSequenceId;
    /// <summary>
    /// baseUri and template are set together by LoadSettings, and only when both attributes are
    /// non-empty; while baseUri is null, books get neither Md5 nor DownloadUrl.
    /// </summary>
    private Uri baseUri;
    private UriTemplate template;
    /// <summary>
    /// Holds whatever ReadVersionAttribute returned, which is null when the root has no version
    /// attribute.
    /// </summary>
    private string version;

    /// <summary>
    /// All three arguments are required; no reading happens here, so the reader's position is
    /// unchanged until MoveToRootElement or EnumerateCommands runs.
    /// </summary>
    public FictionBookImporter(XmlTextReader reader, IImportCommandFactory commandFactory, string databaseId)
    {
        if (reader == null)
        {
            throw new ArgumentNullException("reader");
        }
        if (commandFactory == null)
        {
            throw new ArgumentNullException("commandFactory");
        }
        if (databaseId == null)
        {
            throw new ArgumentNullException("databaseId");
        }
        this.reader = reader;
        this.commandFactory = commandFactory;
        this.databaseId = databaseId;
    }

    /// <summary>
    /// Reflects only the author elements enumerated so far, as do MaxBookId and MaxSequenceId.
    /// </summary>
    public int MaxAuthorId
    {
        get { return this.maxAutorId; }
    }

    public int MaxBookId
    {
        get { return this.maxBookId; }
    }

    public int MaxSequenceId
    {
        get { return this.maxSequenceId; }
    }

    public string DatabaseId
    {
        get { return this.databaseId; }
    }

    public string Version
    {
        get { return this.version; }
    }

    /// <summary>
    /// Each get returns a new DefaultImportContext, so two reads never give the same instance;
    /// derived importers can override it.
    /// </summary>
    public virtual BatchImportContext Context
    {
        get { return new DefaultImportContext(); }
    }

    /// <summary>
    /// Moves the XML reader to the first 'FictionBook' Element.
    /// </summary>
    /// <param name="reader">The XML reader.</param>
    /// <exception cref="InvalidFictionBookFormatException">
    /// Throws if the first element encountered is not the FictionBook element.
    /// </exception>
    protected virtual bool MoveToRootElement(XmlTextReader reader)
    {
        // Declarations, comments and whitespace are skipped; the first element decides the
        // outcome, and a document with no element returns false. On success the reader stays on
        // the root so LoadSettings can read its attributes.
        while (reader.Read())
        {
            XmlNodeType nodeType = reader.NodeType;
            if (nodeType == XmlNodeType.Element)
            {
                if (reader.Name != FB2Tag.ROOT)
                {
                    throw new InvalidFictionBookFormatException("Db2 format error, unknown element name: " + reader.Name);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Gets the integer value of an attribute named <paramref="attributeName"/> on the
    /// element the <see cref="XmlReader"/> is currently positioned on. Returns 0 if
    /// no such value.
    /// </summary>
    /// <param name="reader">The reader.</param>
    /// <param name="attributeName">Name of the attribute.</param>
    /// <returns>The value of the named attribute, or 0.</returns>
    protected static int ParseIntAttribute(XmlReader reader, string attributeName)
    {
        string value = reader.GetAttribute(attributeName);
        if (!string.IsNullOrEmpty(value))
        {
            int idValue;
            // NumberStyles.Integer allows surrounding whitespace and a leading sign, so " -7 "
            // gives -7, while "12.5" or a value beyond Int32 fails and gives 0, the same as an
            // explicit "0".
            if (Int32.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out idValue))
            {
                return idValue;
            }
        }
        return 0;
    }

    /// <summary>
    /// Gets the float value of an attribute named <paramref="attributeName"/> on the
    /// element the <see cref="XmlReader"/> is currently positioned on. Returns 0 if
    /// no such value.
    /// </summary>
    /// <param name="reader">The reader.</param>
    /// <param name="attributeName">Name of the attribute.</param>
    /// <returns>The value of the named attribute, or 0.</returns>
    protected static float ParseFloatAttribute(XmlReader reader, string attributeName)
    {
        string value = reader.GetAttribute(attributeName);
        if (!string.IsNullOrEmpty(value))
        {
            float result;
            // NumberStyles.Float accepts a decimal point and an exponent but no thousands
            // separator, so "1.5" gives 1.5 while "1,5" fails and gives 0.
            if (Single.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
        }
        return 0;
    }

    /// <summary>
    /// Gets the long value of an attribute named <paramref="attributeName"/> on the
    /// element the <see cref="XmlReader"/> is currently positioned on. Returns 0 if
    /// no such value.
    /// </summary>
    /// <param name="reader">The reader.</param>
    /// <param name="attributeName">Name of the attribute.</param>
    /// <returns>The value of the named attribute, or 0.</returns>
    protected static long ParseLongAttribute(XmlReader reader, string attributeName)
    {
        string value = reader.GetAttribute(attributeName);
        if (!string.IsNullOrEmpty(value))
        {
            long result;
            if (Int64.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
        }
        return 0;
    }

    /// <summary>
    /// Gets the DateTime value of an attribute named <paramref="attributeName"/> on the
    /// element the <see cref="XmlReader"/> is currently positioned on. Returns <c>null</c>
    /// if no such value.
    /// </summary>
    /// <param name="reader">The reader.</param>
    /// <param name="attributeName">Name of the attribute.</param>
    /// <returns>The value of the named attribute, or null.</returns>
    protected static DateTime? ParseDateAttribute(XmlReader reader, string attributeName)
    {
        string value = reader.GetAttribute(attributeName);
        if (!string.IsNullOrEmpty(value))
        {
            try
            {
                // Text that is not in an XML Schema date or time form throws FormatException,
                // which the catch swallows so the method returns null; the parsed value keeps
                // Unspecified kind.
                return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Unspecified);
            }
            catch (FormatException)
            {                    
            }
        }
        return null;
    }

    /// <summary>
    /// String attributes are copied as they stand and are null when absent; the method is generic
    /// so derived importers can fill a subtype of the author command.
    /// </summary>
    protected T FillAuthorCommand<T>(XmlTextReader reader, T commandBase)
        where T : ImportAuthorCommandBase
    {
        commandBase.AuthorId = ParseIntAttribute(reader, ItemAuthorTag.ID);
        commandBase.FirstName = reader.GetAttribute(ItemAuthorTag.FIRST_NAME);
        commandBase.MiddleName = reader.GetAttribute(ItemAuthorTag.MIDDLE_NAME);
        commandBase.LastName = reader.GetAttribute(ItemAuthorTag.LAST_NAME);
        commandBase.NickName = reader.GetAttribute(ItemAuthorTag.NICK_NAME);
        commandBase.FullName = reader.GetAttribute(ItemAuthorTag.FULL_NAME);
        return commandBase;
    }

    private AbstractImportCommand ReadAuthor(XmlTextReader reader)
    {
        if (reader.NodeType != XmlNodeType.Element || reader.Name != ItemAuthorTag.ROOT)
        {
            throw new InvalidFictionBookFormatException("Unexpected format when scanning the author.");
        }
        ImportAuthorCommandBase command = FillAuthorCommand(reader, commandFactory.CreateImportAuthorCommand());
        // Widens the running maximum; an author without an id parses as 0 and leaves it unchanged.
        maxAutorId = Math.Max(maxAutorId, command.AuthorId);
        return command;
    }

    protected AbstractImportCommand ReadGenreGroup(XmlTextReader reader)
    {
        if (reader.NodeType != XmlNodeType.Element || reader.Name != ItemGenreGroupTag.ROOT)
        {
            throw new InvalidFictionBookFormatException("Unexpected format when scanning the genreGroup.");
        }
        ImportGenreGroupCommandBase command = commandFactory.CreateImportGenreGroupCommand();
        // A missing id parses as 0, so several groups without ids share one map entry and the last
        // code read wins.
        command.Id = ParseIntAttribute(reader, ItemGenreGroupTag.ID);
        command.Name = reader.GetAttribute(ItemGenreGroupTag.NAME);
        command.EnName = reader.GetAttribute(ItemGenreGroupTag.EN_NAME);
        command.Code = reader.GetAttribute(ItemGenreGroupTag.CODE);

        // Store the genre code in case we need to look it up by id later.
        genreCodeMap[command.Id] = command.Code;

        return command;
    }

    protected AbstractImportCommand ReadGenre(XmlTextReader reader)
    {
        if (reader.NodeType != XmlNodeType.Element || reader.Name != ItemGenreTag.ROOT)
        {
            throw new InvalidFictionBookFormatException("Unexpected format when scanning the genre.");
        }
        ImportGenreCommandBase command = commandFactory.CreateImportGenreCommand();
        command.Id = ParseIntAttribute(reader, ItemGenreTag.ID);
        command.GroupId = ParseIntAttribute(reader, ItemGenreTag.GROUP_ID);
        command.GenreCode = reader.GetAttribute(ItemGenreTag.CODE);
        command.Desc = reader.GetAttribute(ItemGenreTag.DESC);
        command.EnDesc = reader.GetAttribute(ItemGenreTag.EN_DESC);

        string genreCode;
        // GroupId is 0 when absent; if no group with that id came earlier, GenreGroupCode is left
        // as the factory created it.
        if (genreCodeMap.TryGetValue(command.GroupId, out genreCode))
        {
            command.GenreGroupCode = genreCode;
        }

        return command;
    }

    protected T FillSequenceCommand<T>(XmlTextReader reader, T command) where T : ImportSequenceCommandBase
    {
        command.Id = ParseIntAttribute(reader, ItemSequenceTag.ID);
        command.Name = reader.GetAttribute(ItemSequenceTag.NAME);
        return command;
    }

    private AbstractImportCommand ReadSequence(XmlTextReader reader)
    {
        if (reader.NodeType != XmlNodeType.Element || reader.Name != ItemSequenceTag.ROOT)
        {
            throw new InvalidFictionBookFormatException("Unexpected format when scanning the sequence.");
        }
        ImportSequenceCommandBase command = FillSequenceCommand(reader, commandFactory.CreateImportSequenceCommand());
        maxSequenceId = Math.Max(maxSequenceId, command.Id);
        return command;
    }

    protected T FillBookInfoCommand<T>(XmlTextReader reader, T command)
        where T : ImportBookInfoCommandBase
    {

        command.Id = ParseIntAttribute(reader, ItemBookTag.ID);
        command.GenreList = reader.GetAttribute(ItemBookTag.GENRE_LIST);
        command.AuthorList = reader.GetAttribute(ItemBookTag.AUTHOR_LIST);
        command.Title = reader.GetAttribute(ItemBookTag.TITLE);
        command.SubTitle = reader.GetAttribute(ItemBookTag.SUB_TITLE);
        command.Lang = reader.GetAttribute(ItemBookTag.LANG);
        command.SrcLang = reader.GetAttribute(ItemBookTag.SOURCE_LANG);
        command.Version = ParseFloatAttribute(reader, ItemBookTag.VERSION);
        command.FileType = reader.GetAttribute(ItemBookTag.FILE_TYPE);
        command.FileSize = ParseLongAttribute(reader, ItemBookTag.FILE_SIZE);
        command.Created = ParseDateAttribute(reader, ItemBookTag.CREATED);

        // Sequence name and part number are read only when the sequence id parses, so a part
        // number on a book without a valid sequence id is ignored.
        string sequenceId = reader.GetAttribute(ItemBookTag.SEQUENCE_ID);
        if (!String.IsNullOrEmpty(sequenceId))
        {
            int seqIdValue;
            if (Int32.TryParse(sequenceId, NumberStyles.Integer, CultureInfo.InvariantCulture, out seqIdValue))
            {
                command.SequenceId = seqIdValue;
                command.SequenceName = reader.GetAttribute(ItemBookTag.SEQUENCE_NAME);
                // The local variable is reused here to hold the part number text.
                sequenceId = reader.GetAttribute(ItemBookTag.PART_NUMBER);
                if (!String.IsNullOrEmpty(sequenceId))
                {
                    int partNumber;
                    if (Int32.TryParse(sequenceId, NumberStyles.Integer, CultureInfo.InvariantCulture, out partNumber))
                    {
                        // Numeric part numbers are padded to two digits, e.g. "3" becomes "03",
                        // "12" stays "12" and "123" stays "123"; text such as "IV" is kept
                        // verbatim below.
                        command.SequenceNumber = partNumber.ToString("00", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        command.SequenceNumber = sequenceId;
                    }
                }
            }
        }

        // Download links are built only when LoadSettings found both a base URI and a template.
        if (this.baseUri != null)
        {
            command.Md5 = reader.GetAttribute(FB2Tag.MD5);
            // Every public non-indexed property of T becomes a template variable under its
            // property name, with values converted using the invariant culture and null becoming
            // an empty string; Md5 is assigned just above so the template can use it, while
            // DownloadUrl still holds its earlier value here.
            Uri uri = this.template.BindByName(this.baseUri, typeof(T).GetProperties().Where(p => p.GetIndexParameters().Length == 0).ToDictionary(p => p.Name, p => Convert.ToString(p.GetValue(command, null), CultureInfo.InvariantCulture)));
            // With no query variables in the template, the link is rebuilt from scheme, host, port
            // and path only, which drops any query or fragment from the bound URI.
            if (this.template.QueryValueVariableNames.Count == 0)
            {
                // Remove the query string if it is empty
                command.DownloadUrl = uri.GetComponents(UriComponents.Scheme | UriComponents.Host | UriComponents.Port | UriComponents.Path, UriFormat.UriEscaped);
            }
            else
            {
                command.DownloadUrl = uri.ToString();
            }
        }
        return command;
    }

    private AbstractImportCommand ReadBook(XmlTextReader reader)
    {
        if (reader.NodeType != XmlNodeType.Element || reader.Name != ItemBookTag.ROOT)
        {
            throw new InvalidFictionBookFormatException("Unexpected format when scanning the book.");
        }
        ImportBookInfoCommandBase command = FillBookInfoCommand(reader, commandFactory.CreateImportBookCommand());
        // A book without an id parses as 0 and leaves the maximum unchanged.
        maxBookId = Math.Max(maxBookId, command.Id);
        return command;
    }

    /// <summary>
    /// Both ids fall back to 0 when missing or unparsable.
    /// </summary>
    protected static T FillBookAuthorCommand<T>(XmlTextReader reader, T command)
        where T : ImportBookAuthorCommandBase
    {
        
        command.AuthorId = ParseIntAttribute(reader, ItemBookAuthorTag.AUTHOR_ID);
        command.BookId = ParseIntAttribute(reader, ItemBookAuthorTag.BOOK_ID);
        return command;
    }

    private AbstractImportCommand ReadBookAuthor(XmlTextReader reader)
    {
        if (reader.NodeType != XmlNodeType.Element || reader.Name != ItemBookAuthorTag.ROOT)
        {
            throw new InvalidFictionBookFormatException("Unexpected format when scanning the book-author.");
        }
        return FillBookAuthorCommand(reader, commandFactory.CreateImportBookAuthorCommand());
    }

    protected static T FillBookGenreCommand<T>(XmlTextReader reader, T command)
        where T : ImportBookGenreCommandBase
    {
        
        // The genre id is kept as text and is not resolved through genreCodeMap.
        command.GenreId = reader.GetAttribute(ItemBookGenreTag.GENRE_ID);
        command.BookId = ParseIntAttribute(reader, ItemBookTag.BOOK_ID);
        return command;
    }

    private AbstractImportCommand ReadBookGenre(XmlTextReader reader)
    {
        if (reader.NodeType != XmlNodeType.Element || reader.Name != ItemBookGenreTag.ROOT)
        {
            throw new InvalidFictionBookFormatException("Unexpected format when scanning the book-genre.");
        }
        return FillBookGenreCommand(reader, commandFactory.CreateImportBookGenreCommand());
    }

    protected static T FillBookSequenceCommand<T>(XmlTextReader reader, T command)
        where T : ImportBookSequenceCommandBase
    {
        
        // Unlike the book command's padded string, SequenceNumber here is an int, left unset when
        // the attribute is missing or not numeric.
        command.SequenceId = ParseIntAttribute(reader, ItemBookTag.SEQUENCE_ID);
        command.BookId = ParseIntAttribute(reader, ItemBookTag.BOOK_ID);
        string numAttribute = reader.GetAttribute(ItemBookTag.PART_NUMBER);
        if (!String.IsNullOrEmpty(numAttribute))
        {
            int num;
            if (Int32.TryParse(numAttribute, NumberStyles.Integer, CultureInfo.InvariantCulture, out num))
            {
                command.SequenceNumber = num;
            }
        }
        return command;
    }

    private AbstractImportCommand ReadBookSequence(XmlTextReader reader)
    {
        if (reader.NodeType != XmlNodeType.Element || reader.Name != ItemBookSequenceTag.ROOT)
        {
            throw new InvalidFictionBookFormatException("Unexpected format when scanning the book-sequence.");
        }
        return FillBookSequenceCommand(reader, commandFactory.CreateImportBookSequenceCommand());
    }

    /// <summary>
    /// Reads all the snippet commands from the XmlTextReader, not including the final endElement.
    /// </summary>
    private IEnumerable<AbstractImportCommand> ReadAll(XmlTextReader reader)
    {

        // The node the reader is on is examined before any Read. The loop goes on through the
        // nodes deeper than the depth recorded here and stops at its end element. Elements with an
        // unknown name are skipped silently. This is an iterator, so nothing is read until it is
        // enumerated. A second enumeration resumes from wherever the reader was left.
        int elementDepth = reader.Depth;
        do
        {
            if (reader.NodeType == XmlNodeType.Element)
            {

                // Matching is by local name, and each Read method only reads attributes without
                // moving the reader, so the loop's own Read advances the stream; child elements of
                // a matched element are visited too, since the loop walks every deeper node.
                switch (reader.LocalName)
                {
                    case ItemAuthorTag.ROOT:
                        yield return ReadAuthor(reader);
                        break;
                    case ItemGenreGroupTag.ROOT:
                        yield return ReadGenreGroup(reader);
                        break;
                    case ItemGenreTag.ROOT:
                        yield return ReadGenre(reader);
                        break;
                    case ItemSequenceTag.ROOT:
                        yield return ReadSequence(reader);
                        break;
                    case ItemBookTag.ROOT:
                        yield return ReadBook(reader);
                        break;
                    case ItemBookAuthorTag.ROOT:
                        yield return ReadBookAuthor(reader);
                        break;
                    case ItemBookGenreTag.ROOT:
                        yield return ReadBookGenre(reader);
                        break;
                    case ItemBookSequenceTag.ROOT:
                        yield return ReadBookSequence(reader);
                        break;
                }
            }
        } while (reader.Read() && reader.Depth > elementDepth);
    }

    /// <summary>
    /// Reads from the reader's current node, so it gives the root's version only while the reader
    /// is still on the root; derived importers can read it differently.
    /// </summary>
    protected virtual string ReadVersionAttribute()
    {
        return this.reader.GetAttribute(FB2Tag.VERSION);
    }

    /// <summary>
    /// A base attribute that is not an absolute URI makes the Uri constructor throw before the
    /// template or version is stored.
    /// </summary>
    protected void LoadSettings()
    {
        string baseUri = this.reader.GetAttribute(FB2Tag.BASE);
        string template = this.reader.GetAttribute(FB2Tag.TEMPLATE);
        if (!String.IsNullOrEmpty(baseUri) && !String.IsNullOrEmpty(template))
        {
            this.baseUri = new Uri(baseUri, UriKind.Absolute);
            this.template = new UriTemplate(template);
        }
        this.version = ReadVersionAttribute();
    }

    /// <summary>
    /// LoadSettings runs at once when this is called, but ReadAll does nothing until the result is
    /// enumerated; calling this again reads the attributes of wherever the reader is at that
    /// moment.
    /// </summary>
    public virtual IEnumerable<AbstractImportCommand> EnumerateCommands()
    {
        LoadSettings();
        return ReadAll(this.reader);
    }
}
