/* Fb2Library library schema 1.2.1 for Firebird (dialect 3): the tables the program's mappings and SQL name on
   the way to create, open, log in and upgrade a library. Later changes come as migrations (SCHEMAINFO). */

CREATE TABLE DbHeader (
    DatabaseId     VARCHAR(40),
    DatabaseName   VARCHAR(252),
    SchemaVersion  VARCHAR(15),
    NamingPattern  VARCHAR(252),
    MountPoint     VARCHAR(4096),
    WorkMode       INTEGER DEFAULT 0 NOT NULL,
    Description    VARCHAR(4096),
    "LIMIT"        INTEGER DEFAULT 0 NOT NULL,
    ObjectCount    BIGINT DEFAULT 0 NOT NULL,
    Options        BIGINT DEFAULT 0 NOT NULL,
    Deleted        INTEGER DEFAULT 0 NOT NULL,
    Cover          BIGINT DEFAULT 0 NOT NULL
);

/* DatabaseInfo reads and writes the header row under this name; its Version is the header's SchemaVersion. */
CREATE VIEW Database (DatabaseId, DatabaseName, Version, NamingPattern, MountPoint, WorkMode, Description, "LIMIT",
    ObjectCount, Options, Deleted, Cover)
AS SELECT DatabaseId, DatabaseName, SchemaVersion, NamingPattern, MountPoint, WorkMode, Description, "LIMIT",
    ObjectCount, Options, Deleted, Cover FROM DbHeader;

/* The database tools page reads the header row as VERINFO. */
CREATE VIEW VERINFO AS SELECT DatabaseId, Version, NamingPattern, MountPoint, WorkMode FROM Database;

CREATE TABLE SCHEMAINFO (
    Prefix   VARCHAR(15) NOT NULL,
    Version  INTEGER NOT NULL,
    CONSTRAINT PK_SCHEMAINFO PRIMARY KEY (Prefix)
);

CREATE GENERATOR GEN_USERS_ID;

CREATE TABLE USERS (
    UserId       INTEGER NOT NULL,
    UserName     VARCHAR(64) NOT NULL,
    UserPass     VARCHAR(64),
    HasPassword  CHAR(1) DEFAULT '0' NOT NULL,
    Name         VARCHAR(252),
    IsOwner      CHAR(1) DEFAULT '0' NOT NULL,
    CanEdit      CHAR(1) DEFAULT '0' NOT NULL,
    CONSTRAINT PK_USERS PRIMARY KEY (UserId),
    CONSTRAINT UNQ_USERS_NAME UNIQUE (UserName)
);

SET TERM ^ ;
CREATE TRIGGER USERS_BI FOR USERS ACTIVE BEFORE INSERT POSITION 0 AS
BEGIN
  IF (NEW.UserId IS NULL) THEN NEW.UserId = GEN_ID(GEN_USERS_ID, 1);
END^
SET TERM ; ^

CREATE TABLE Collections (
    DatabaseId    VARCHAR(40),
    CollectionId  VARCHAR(40),
    UpdateUrl     VARCHAR(4096),
    Version       VARCHAR(40),
    LastBookId    INTEGER
);

/* The books and their people, series and reading marks: the tables DataAccessBase, DatabaseStorage, ImportRunner
   and the folder views' base query name through their entities (whole Books rows are read, so every mapped
   BookInfo column stands here; Date and Year are reserved words, so they are quoted). The ids come from generators,
   as USERS does. */
CREATE GENERATOR GEN_BOOKS_ID;

CREATE TABLE Books (
    BookId               INTEGER NOT NULL,
    File                 VARCHAR(252),
    Path                 VARCHAR(1024),
    Size                 BIGINT DEFAULT 0 NOT NULL,
    Extension            VARCHAR(40),
    KnownAuthors         INTEGER DEFAULT 0 NOT NULL,
    UnknownAuthors       INTEGER DEFAULT 0 NOT NULL,
    KnownTranslators     INTEGER DEFAULT 0 NOT NULL,
    UnknownTranslators   INTEGER DEFAULT 0 NOT NULL,
    Annotation           BLOB SUB_TYPE TEXT,
    LE                   INTEGER DEFAULT 0 NOT NULL,
    KnownSequences       INTEGER DEFAULT 0 NOT NULL,
    UnknownSequences     INTEGER DEFAULT 0 NOT NULL,
    "DATE"               INTEGER DEFAULT 0 NOT NULL,
    Demographics         BIGINT DEFAULT 0 NOT NULL,
    Cover                BIGINT DEFAULT 0 NOT NULL,
    Zip                  BIGINT DEFAULT 0 NOT NULL,
    ZipFile              BIGINT DEFAULT 0 NOT NULL,
    BookTitle            VARCHAR(252),
    FileName             VARCHAR(252),
    FilePath             VARCHAR(1024),
    FileSize             BIGINT,
    FileDate             TIMESTAMP,
    Genrelist            VARCHAR(1024),
    AuthorList           BLOB SUB_TYPE TEXT,
    Keywords             BLOB SUB_TYPE TEXT,
    Lang                 VARCHAR(40),
    SrcLang              VARCHAR(40),
    DateValue            TIMESTAMP,
    DateText             VARCHAR(252),
    SequenceId           INTEGER,
    Sequence             VARCHAR(252),
    SequenceNumber       VARCHAR(40),
    ProgrammUsed         VARCHAR(252),
    DocumentDateValue    TIMESTAMP,
    DocumentDateText     VARCHAR(252),
    SrcUrl               BLOB SUB_TYPE TEXT,
    SrcOcr               VARCHAR(252),
    Id                   VARCHAR(252),
    Version              VARCHAR(40),
    History              BLOB SUB_TYPE TEXT,
    BookName             VARCHAR(252),
    Publisher            VARCHAR(252),
    City                 VARCHAR(252),
    "YEAR"               VARCHAR(40),
    Isbn                 VARCHAR(252),
    DateInserted         TIMESTAMP,
    DateUpdated          TIMESTAMP,
    Coverpage            BLOB,
    Text                 BLOB,
    Userid               INTEGER DEFAULT 0 NOT NULL,
    Username             VARCHAR(64),
    SurrogateId          VARCHAR(252),
    AuthorsList          BLOB SUB_TYPE TEXT,
    TranslatorsList      BLOB SUB_TYPE TEXT,
    GenresList           BLOB SUB_TYPE TEXT,
    SequencesList        BLOB SUB_TYPE TEXT,
    CollectionName       VARCHAR(252),
    CONSTRAINT PK_BOOKS PRIMARY KEY (BookId)
);

/* The database tools page counts the books and reads their first and last dates and total size from BOOK. */
CREATE VIEW BOOK (BOOKID, DATEIN, FILESIZE) AS SELECT BookId, DateInserted, FileSize FROM Books;

CREATE GENERATOR GEN_AUTHORS_ID;

CREATE TABLE Authors (
    AuthorId    INTEGER NOT NULL,
    FirstName   VARCHAR(252),
    MiddleName  VARCHAR(252),
    LastName    VARCHAR(252),
    NickName    VARCHAR(252),
    EMail       VARCHAR(1024),
    Homepage    VARCHAR(1024),
    Info        BLOB SUB_TYPE TEXT,
    FullName    VARCHAR(1024),
    FullNameFl   VARCHAR(1024),
    FullNameRu   VARCHAR(1024),
    DisplayName  VARCHAR(1024),
    LibraryId    INTEGER,
    Visible      CHAR(1) DEFAULT '1' NOT NULL,
    Photo        BLOB,
    Bibliography BLOB SUB_TYPE TEXT,
    CONSTRAINT PK_AUTHORS PRIMARY KEY (AuthorId)
);

/* Editing an author (AuthorInfoView, AuthorInfoViewModel) reads and writes the author's row with its photo and
   bibliography under this name; the database tools page counts the authors by AUTORID. */
CREATE VIEW AUTOR (AuthorId, LastName, MiddleName, FirstName, NickName, FullName, FullNameFl, FullNameRu, DisplayName,
    EMail, Homepage, Info, LibraryId, Visible, PHOTO, BIBLIOGRAPHI, AUTORID)
AS SELECT AuthorId, LastName, MiddleName, FirstName, NickName, FullName, FullNameFl, FullNameRu, DisplayName,
    EMail, Homepage, Info, LibraryId, Visible, Photo, Bibliography, AuthorId FROM Authors;

CREATE GENERATOR GEN_AUTOR_SYNONIMS_ID;

CREATE TABLE AUTOR_SYNONIMS (
    Id          INTEGER NOT NULL,
    AuthorId    INTEGER NOT NULL,
    FirstName   VARCHAR(252),
    MiddleName  VARCHAR(252),
    LastName    VARCHAR(252),
    NickName    VARCHAR(252),
    Visible     CHAR(1) DEFAULT '1' NOT NULL,
    CONSTRAINT PK_AUTOR_SYNONIMS PRIMARY KEY (Id)
);

CREATE GENERATOR GEN_TRANSLATE_ID;

CREATE TABLE TRANSLATE (
    AuthorId    INTEGER NOT NULL,
    FirstName   VARCHAR(252),
    MiddleName  VARCHAR(252),
    LastName    VARCHAR(252),
    NickName    VARCHAR(252),
    EMail       VARCHAR(1024),
    Homepage    VARCHAR(1024),
    CONSTRAINT PK_TRANSLATE PRIMARY KEY (AuthorId)
);

CREATE GENERATOR GEN_DOCAUTHOR_ID;

CREATE TABLE DOCAUTHOR (
    AuthorId    INTEGER NOT NULL,
    Document    VARCHAR(1024),
    FirstName   VARCHAR(252),
    MiddleName  VARCHAR(252),
    LastName    VARCHAR(252),
    NickName    VARCHAR(252),
    CONSTRAINT PK_DOCAUTHOR PRIMARY KEY (AuthorId)
);

CREATE GENERATOR GEN_SEQUENCES_ID;

CREATE TABLE Sequences (
    SequenceId      INTEGER NOT NULL,
    SequenceName    VARCHAR(1024),
    SequenceNumber  INTEGER,
    ParentId        INTEGER,
    /* the HTTP series catalog reads the name as SEQUENCES.SEQUENCE */
    Sequence        COMPUTED BY (SequenceName),
    CONSTRAINT PK_SEQUENCES PRIMARY KEY (SequenceId)
);

CREATE TABLE BOOK_AUTOR (
    BookId    INTEGER NOT NULL,
    AuthorId  INTEGER NOT NULL,
    /* the authors page's link record reads the author as AUTORID */
    AUTORID   COMPUTED BY (AuthorId)
);

/* The genre catalog and the books' genre, series and document-author links. A collection file is indexed into a
   Firebird library with the generic import commands (GenericCommandFactory: GenreGroupImportCommand, GenreImportCommand,
   AuthorImportCommand with FullName above, BookGenreImportCommand, BookSequenceImportCommand); the genres and series
   pages, the HTTP module's genre and book catalogs and BookInfoAdapter read them (the HTTP book list reads whole
   Genres rows, the series page whole Sequences rows, AuthorCache the series' ParentId). Group names are cut to 30
   characters and genre descriptions to 51 and 50 before they are written. The import links a book's translators
   (BOOK_TRANSLATE) and document authors (BOOK_DOCAUTOR), which the import view's library book reads; editing them
   (BookInfoNode) writes BOOK_DOCAUTOR and reads it in SortKey order. The pages count the books at hand through
   Linq.IsBookExists, which asks BOOK_STORAGE. */
CREATE TABLE GRGENRE (
    Id      VARCHAR(40) NOT NULL,
    RuName  VARCHAR(30),
    EnName  VARCHAR(30),
    CONSTRAINT PK_GRGENRE PRIMARY KEY (Id)
);

CREATE GENERATOR GEN_GENRES_ID;

CREATE TABLE Genres (
    GenreId        INTEGER NOT NULL,
    GenreCode      VARCHAR(40),
    GenreAlias     VARCHAR(252),
    ParentCode     VARCHAR(40),
    RuDescription  VARCHAR(51),
    EnDescription  VARCHAR(50),
    CONSTRAINT PK_GENRES PRIMARY KEY (GenreId)
);

CREATE TABLE BOOK_GENRE (
    BookId   INTEGER NOT NULL,
    GenreId  VARCHAR(40) NOT NULL
);

CREATE TABLE BOOK_SEQUENCE (
    BookId      INTEGER NOT NULL,
    SequenceId  INTEGER NOT NULL,
    SEQNUMBER   VARCHAR(40)
);

CREATE TABLE BOOK_TRANSLATE (
    BookId    INTEGER NOT NULL,
    AuthorId  INTEGER NOT NULL
);

CREATE TABLE BOOK_DOCAUTOR (
    BookId    INTEGER NOT NULL,
    AuthorId  INTEGER NOT NULL,
    SortKey   INTEGER DEFAULT 0 NOT NULL
);

CREATE TABLE BOOK_STORAGE (
    Id      INTEGER NOT NULL,
    BookId  INTEGER NOT NULL,
    Ext     VARCHAR(40),
    Text    BLOB,
    CONSTRAINT PK_BOOK_STORAGE PRIMARY KEY (Id)
);

/* The HTTP module's authors catalog reads this list on a Firebird ("Fdp") library; on the others it projects the
   same two columns from Authors' AuthorId and FullName. */
CREATE VIEW VIEW_AUTHORS_LIST (AUTORID, NAME) AS SELECT AuthorId, FullName FROM Authors;

CREATE TABLE HISTORY (
    BookId    INTEGER NOT NULL,
    UserId    INTEGER NOT NULL,
    Read      CHAR(1) DEFAULT '0' NOT NULL,
    Favorite  CHAR(1) DEFAULT '0' NOT NULL,
    DateRead  TIMESTAMP,
    "DATE"    TIMESTAMP
);

CREATE TABLE TOREAD (
    BookId  INTEGER NOT NULL,
    UserId  INTEGER NOT NULL,
    Read    CHAR(1) DEFAULT '0' NOT NULL,
    "DATE"  TIMESTAMP
);

CREATE TABLE GRADE (
    BookId  INTEGER NOT NULL,
    UserId  INTEGER NOT NULL,
    Score   INTEGER DEFAULT 0 NOT NULL
);

/* The label colour menu (LabelColorCommand, ClearLabelCommand): a label row per colour and a book's label. */
CREATE GENERATOR GEN_BOOKLABELS_ID;

CREATE TABLE Booklabels (
    BookLabelId  INTEGER NOT NULL,
    LabelName    VARCHAR(252),
    Color        INTEGER DEFAULT 0 NOT NULL,
    CONSTRAINT PK_BOOKLABELS PRIMARY KEY (BookLabelId)
);

CREATE TABLE Books_Booklabels (
    BookId       VARCHAR(40) NOT NULL,
    BookLabelId  INTEGER NOT NULL
);

/* The user's collections (CollectionCommandBase, the library browser, the collection folders): a tree in nested-set
   numbering (LFT, RGT), and the books in each. */
CREATE GENERATOR GEN_COLLECTION_ID;

CREATE TABLE COLLECTION (
    COLLECTIONID  INTEGER NOT NULL,
    PARENTID      INTEGER,
    NAME          VARCHAR(252),
    TYPE          INTEGER DEFAULT 0 NOT NULL,
    "FILTER"      BLOB SUB_TYPE TEXT,
    LFT           INTEGER DEFAULT 0 NOT NULL,
    RGT           INTEGER DEFAULT 0 NOT NULL,
    UID           CHAR(16) CHARACTER SET OCTETS,
    LIMITED       CHAR(1) DEFAULT '0' NOT NULL,
    MAX_LIMIT     INTEGER DEFAULT 0 NOT NULL,
    CONSTRAINT PK_COLLECTION PRIMARY KEY (COLLECTIONID)
);

CREATE TABLE BOOK_COLLECTION (
    COLLECTIONID  INTEGER NOT NULL,
    BOOKID        INTEGER NOT NULL,
    USERID        INTEGER NOT NULL
);

SET TERM ^ ;
CREATE TRIGGER BOOKS_BI FOR Books ACTIVE BEFORE INSERT POSITION 0 AS
BEGIN
  IF (NEW.BookId IS NULL) THEN NEW.BookId = GEN_ID(GEN_BOOKS_ID, 1);
END^
CREATE TRIGGER AUTHORS_BI FOR Authors ACTIVE BEFORE INSERT POSITION 0 AS
BEGIN
  IF (NEW.AuthorId IS NULL) THEN NEW.AuthorId = GEN_ID(GEN_AUTHORS_ID, 1);
  /* An author written without a full name (by the import or by editing a book) gets "Last First Middle", or else its
     nickname, as its full and display name. An author from a collection file keeps the full name it brings. */
  IF (NEW.FullName IS NULL) THEN NEW.FullName = COALESCE(NULLIF(TRIM(COALESCE(NEW.LastName || ' ', '')
    || COALESCE(NEW.FirstName || ' ', '') || COALESCE(NEW.MiddleName, '')), ''), NEW.NickName);
  IF (NEW.DisplayName IS NULL) THEN NEW.DisplayName = NEW.FullName;
END^
CREATE TRIGGER TRANSLATE_BI FOR TRANSLATE ACTIVE BEFORE INSERT POSITION 0 AS
BEGIN
  IF (NEW.AuthorId IS NULL) THEN NEW.AuthorId = GEN_ID(GEN_TRANSLATE_ID, 1);
END^
CREATE TRIGGER DOCAUTHOR_BI FOR DOCAUTHOR ACTIVE BEFORE INSERT POSITION 0 AS
BEGIN
  IF (NEW.AuthorId IS NULL) THEN NEW.AuthorId = GEN_ID(GEN_DOCAUTHOR_ID, 1);
END^
CREATE TRIGGER SEQUENCES_BI FOR Sequences ACTIVE BEFORE INSERT POSITION 0 AS
BEGIN
  IF (NEW.SequenceId IS NULL) THEN NEW.SequenceId = GEN_ID(GEN_SEQUENCES_ID, 1);
END^
CREATE TRIGGER GENRES_BI FOR Genres ACTIVE BEFORE INSERT POSITION 0 AS
BEGIN
  IF (NEW.GenreId IS NULL) THEN NEW.GenreId = GEN_ID(GEN_GENRES_ID, 1);
END^
CREATE TRIGGER AUTOR_SYNONIMS_BI FOR AUTOR_SYNONIMS ACTIVE BEFORE INSERT POSITION 0 AS
BEGIN
  IF (NEW.Id IS NULL) THEN NEW.Id = GEN_ID(GEN_AUTOR_SYNONIMS_ID, 1);
END^
CREATE TRIGGER BOOKLABELS_BI FOR Booklabels ACTIVE BEFORE INSERT POSITION 0 AS
BEGIN
  IF (NEW.BookLabelId IS NULL) THEN NEW.BookLabelId = GEN_ID(GEN_BOOKLABELS_ID, 1);
END^
CREATE TRIGGER COLLECTION_BI FOR COLLECTION ACTIVE BEFORE INSERT POSITION 0 AS
BEGIN
  IF (NEW.COLLECTIONID IS NULL) THEN NEW.COLLECTIONID = GEN_ID(GEN_COLLECTION_ID, 1);
END^
SET TERM ; ^

/* Every library the program creates has its owner, who logs on without a password (MainWindow.GuessUserInfo). */
INSERT INTO USERS (UserName, IsOwner, CanEdit) VALUES ('owner', '1', '1');

COMMIT;
