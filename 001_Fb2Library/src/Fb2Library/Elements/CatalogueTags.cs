namespace Fb2Library.Elements
{
    /// <summary>
    /// Element and attribute names of the catalogue root and its settings in a collection (catalogue) file.
    /// </summary>
    internal static class FB2Tag
    {
        public const string ROOT = "FictionBook";
        public const string VERSION = "version";
        public const string BASE = "base";
        public const string TEMPLATE = "template";
        public const string MD5 = "md5";
        public const string MD = "md";
    }

    /// <summary>
    /// Element and attribute names of an author of the catalogue in a collection (catalogue) file.
    /// </summary>
    internal static class ItemAuthorTag
    {
        public const string ROOT = "author";
        public const string ID = "id";
        public const string FIRST_NAME = "first-name";
        public const string MIDDLE_NAME = "middle-name";
        public const string LAST_NAME = "last-name";
        public const string NICK_NAME = "nickname";
        public const string FULL_NAME = "full-name";
    }

    /// <summary>
    /// Element and attribute names of a genre group in a collection (catalogue) file.
    /// </summary>
    internal static class ItemGenreGroupTag
    {
        public const string ROOT = "genre-group";
        public const string ID = "id";
        public const string NAME = "name";
        public const string EN_NAME = "en-name";
        public const string CODE = "code";
    }

    /// <summary>
    /// Element and attribute names of a genre in a collection (catalogue) file.
    /// </summary>
    internal static class ItemGenreTag
    {
        public const string ROOT = "genre";
        public const string ID = "id";
        public const string GROUP_ID = "group-id";
        public const string CODE = "code";
        public const string DESC = "desc";
        public const string EN_DESC = "en-desc";
    }

    /// <summary>
    /// Element and attribute names of a sequence in a collection (catalogue) file.
    /// </summary>
    internal static class ItemSequenceTag
    {
        public const string ROOT = "sequence";
        public const string ID = "id";
        public const string NAME = "name";
    }

    /// <summary>
    /// Element and attribute names of a book in a collection (catalogue) file.
    /// </summary>
    internal static class ItemBookTag
    {
        public const string ROOT = "book";
        public const string ID = "id";
        public const string BOOK_ID = "book-id";
        public const string GENRE_LIST = "genre-list";
        public const string AUTHOR_LIST = "author-list";
        public const string TITLE = "title";
        public const string SUB_TITLE = "sub-title";
        public const string LANG = "lang";
        public const string SOURCE_LANG = "src-lang";
        public const string VERSION = "version";
        public const string FILE_TYPE = "file-type";
        public const string FILE_SIZE = "file-size";
        public const string CREATED = "created";
        public const string SEQUENCE_ID = "sequence-id";
        public const string SEQUENCE_NAME = "sequence-name";
        public const string PART_NUMBER = "part-number";
    }

    /// <summary>
    /// Element and attribute names of a book's author link in a collection (catalogue) file.
    /// </summary>
    internal static class ItemBookAuthorTag
    {
        public const string ROOT = "book-author";
        public const string AUTHOR_ID = "author-id";
        public const string BOOK_ID = "book-id";
    }

    /// <summary>
    /// Element and attribute names of a book's genre link in a collection (catalogue) file.
    /// </summary>
    internal static class ItemBookGenreTag
    {
        public const string ROOT = "book-genre";
        public const string GENRE_ID = "genre-id";
    }

    /// <summary>
    /// Element and attribute names of a book's sequence link in a collection (catalogue) file.
    /// </summary>
    internal static class ItemBookSequenceTag
    {
        public const string ROOT = "book-sequence";
    }
}
