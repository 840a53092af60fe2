/*
 * Checks the FB2 object model against FictionBook markup and against a book row from another
 * library's database. Author and publish-info nodes are filled from parsed XML, a SQLite book row
 * is read through its title-info, and genre and publish-info nodes are written to XML and read
 * back. Each test builds its own input, so none depends on another.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Xml;
using Fb2Library.ObjectModel;
using Xunit;

namespace Fb2Library.Tests
{
    /// <summary>
    /// The FB2 DOM nodes spell their element names out, so they read a book's description
    /// parts as FB2 writes them, in the FictionBook namespace.
    /// </summary>
    public class Fb2DomTests
    {
        /// <summary>
        /// Holds one author with first, middle and last name, home page and id, and a publish-info
        /// whose single sequence nests a second one; the nested number is beyond the Int32 maximum
        /// of 2147483647.
        /// </summary>
        private const string Description =
            "<FictionBook xmlns='http://www.gribuser.ru/xml/fictionbook/2.0'><description>" +
            "<title-info><author><first-name>Лев</first-name><middle-name>Николаевич</middle-name>" +
            "<last-name>Толстой</last-name><home-page>http://tolstoy.ru</home-page><id>lt-1</id></author></title-info>" +
            "<publish-info><book-name>Война и мир</book-name><publisher>Эксмо</publisher><city>Москва</city>" +
            "<year>2005</year><isbn>5-699-12014-7</isbn><sequence name='Русская классика' number='3'><sequence name='Толстой' number='99999999999'/></sequence></publish-info>" +
            "</description></FictionBook>";

        [Fact]
        public void ABooksAuthorAndPublishInfoAreReadThroughTheDomNodes()
        {
            var document = new XmlDocument();
            document.LoadXml(Description);
            var names = new XmlNamespaceManager(document.NameTable);
            // XPath 1.0 matches an unprefixed name only in no namespace, so the FictionBook
            // namespace is bound to the fb prefix for the lookups below.
            names.AddNamespace("fb", SerializableNode.FictionBookNamespaceUri);

            var author = new Author2 { NamespaceManager = names };
            author.ReadXml((XmlElement)document.SelectSingleNode("//fb:title-info/fb:author", names));
            var publishInfo = new PublishInfoElement { NamespaceManager = names };
            publishInfo.ReadXml((XmlElement)document.SelectSingleNode("//fb:publish-info", names));

            // The display name is expected as last name, a comma, then first and middle name.
            Assert.Equal("Толстой, Лев Николаевич", author.DisplayName);
            Assert.Equal(new[] { "http://tolstoy.ru" }, author.Homepage);
            Assert.Equal("lt-1", author.Id);
            // Reading an element is expected to leave the node with no unsaved change.
            Assert.False(author.IsDirty);
            Assert.Equal("Война и мир", publishInfo.BookName);
            Assert.Equal("Эксмо", publishInfo.Publisher);
            Assert.Equal("Москва", publishInfo.City);
            Assert.Equal(2005, publishInfo.Year);
            Assert.Equal("5-699-12014-7", publishInfo.ISBN);
            ISequenceInfoNode sequence = Assert.Single(publishInfo.Sequences);
            Assert.Equal("Русская классика", sequence.Name);
            Assert.Equal(3, sequence.Number);
            // The nested sequence is the outer one's only child, and its out-of-range number is
            // expected to read as null rather than throw.
            Assert.Equal("Толстой", Assert.Single(sequence.Children).Name);
            Assert.Null(sequence.Children[0].Number);
        }

        /// <summary>
        /// Another library's book row (LibraryImportStrategy reads them as BookTable) is a book whose
        /// title-info is the row: genre codes from its list (none where it has no list), the annotation
        /// from its description.
        /// </summary>
        [Fact]
        public void AnotherLibrarysBookRowReadsAsABookThroughItsTitleInfo()
        {
            // A fresh file name per run keeps runs from sharing a database; the Guid's N form is
            // 32 hex digits with no hyphens.
            string file = Path.Combine(Path.GetTempPath(), "fb2dom-" + Guid.NewGuid().ToString("N") + ".db");
            string connectionString = "Data Source=" + file;
            try
            {
                // The genres value 'sf_social::sf:' has empty pieces between and after its
                // separators, yet only the two codes are expected in the title-info's genre list.
                ImportTests.Execute(connectionString,
                    "CREATE TABLE books (id INTEGER, id_author INTEGER, title TEXT, genres TEXT, file_name TEXT, file_size INTEGER, description TEXT, lang TEXT)",
                    "INSERT INTO books VALUES (7, 3, 'Пикник на обочине', 'sf_social::sf:', 'picnic.fb2', 1200, 'Зона.', 'ru')");
                BookTable book;
                using (var connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();
                    using (var command = new DbCommandWrapper(connection.CreateCommand()))
                    {
                        command.CommandText = "SELECT id, id_author, title, genres, file_name, file_size, description, lang FROM books";
                        // ReadEntities maps the selected columns onto BookTable, and Assert.Single
                        // fails unless exactly one row comes back.
                        book = Assert.Single(command.ReadEntities<BookTable>());
                    }
                }

                ITitleInfoNode titleInfo = ((IFictionBook)book).TitleInfo;
                Assert.Equal(7, book.BookId);
                Assert.Equal("picnic.fb2", ((IDocumentContainer)book).FileName);
                Assert.Equal("Пикник на обочине", titleInfo.BookTitle);
                Assert.Equal("ru", titleInfo.Lang);
                Assert.Equal(new[] { "sf_social", "sf" }, titleInfo.Genres.Select(g => g.Genre));
                Assert.Equal("Зона.", titleInfo.Annotation.Annotation);
                // The title-info is a view over the row, not a copy: changing its annotation must
                // change the row's description.
                titleInfo.Annotation.Annotation = "Зона посещения.";
                Assert.Equal("Зона посещения.", book.Description);
                Assert.NotNull(((IFictionBook)book).DocumentInfo);
                // A row with no genres value is expected to give an empty genre list, not null.
                Assert.Empty(((IFictionBook)new BookTable()).TitleInfo.Genres);
            }
            finally
            {
                // Pooled connections can keep the file open, so pools are cleared before the file
                // is deleted.
                SQLiteConnection.ClearAllPools();
                File.Delete(file);
            }
        }

        [Fact]
        public void AGenreWithAnAmpersandIsWrittenBackAsText()
        {
            var source = new XmlDocument();
            source.LoadXml("<genre xmlns='http://www.gribuser.ru/xml/fictionbook/2.0' match='80'>Детектив &amp; триллер</genre>");
            var genre = new GenreEntry(null, null);
            genre.ReadXml(source.DocumentElement);

            var document = new XmlDocument();
            XmlElement element = genre.WriteXml(document, document.CreateElement("genre", SerializableNode.FictionBookNamespaceUri));

            // InnerText gives unescaped text, so one literal ampersand shows the genre was written
            // as text and escaped exactly once.
            Assert.Equal("Детектив & триллер", element.InnerText);
            Assert.Equal("80", element.GetAttribute("match"));
        }

        [Fact]
        public void AnEditedPublishInfoIsWrittenAsFb2AndReadsBackTheSame()
        {
            var publishInfo = new PublishInfoElement { BookName = "Война и мир", Year = 2005 };
            publishInfo.Sequences.Add(new SequenceInfoElement { Name = "Русская классика", Number = 3 });
            // Setting properties and adding a sequence mark the node as changed before it is
            // written.
            Assert.True(publishInfo.IsDirty);

            var document = new XmlDocument();
            XmlElement element = publishInfo.WriteXml(document, document.CreateElement("publish-info", SerializableNode.FictionBookNamespaceUri));
            var copy = new PublishInfoElement();
            copy.ReadXml(element);

            // Writing is expected to clear the changed state.
            Assert.False(publishInfo.IsDirty);
            Assert.Equal("Война и мир", copy.BookName);
            // Publisher was never set, so the copy reads it as null rather than an empty string.
            Assert.Null(copy.Publisher);
            Assert.Equal(2005, copy.Year);
            ISequenceInfoNode sequence = Assert.Single(copy.Sequences);
            Assert.Equal("Русская классика", sequence.Name);
            Assert.Equal(3, sequence.Number);
        }
    }
}
