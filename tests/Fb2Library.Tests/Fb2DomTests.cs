using System.Xml;
using Fb2Library.ObjectModel;
using Xunit;

namespace Fb2Library.Tests
{
    /// <summary>
    /// The FB2 DOM nodes (issue 9) spell their element names out, so they read a book's description
    /// parts as FB2 writes them, in the FictionBook namespace.
    /// </summary>
    public class Fb2DomTests
    {
        private const string Description =
            "<FictionBook xmlns='http://www.gribuser.ru/xml/fictionbook/2.0'><description>" +
            "<title-info><author><first-name>Лев</first-name><middle-name>Николаевич</middle-name>" +
            "<last-name>Толстой</last-name><home-page>http://tolstoy.ru</home-page><id>lt-1</id></author></title-info>" +
            "<publish-info><book-name>Война и мир</book-name><publisher>Эксмо</publisher><city>Москва</city>" +
            "<year>2005</year><isbn>5-699-12014-7</isbn><sequence name='Русская классика' number='3'/></publish-info>" +
            "</description></FictionBook>";

        [Fact]
        public void ABooksAuthorAndPublishInfoAreReadThroughTheDomNodes()
        {
            var document = new XmlDocument();
            document.LoadXml(Description);
            var names = new XmlNamespaceManager(document.NameTable);
            names.AddNamespace("fb", SerializableNode.FictionBookNamespaceUri);

            var author = new Author2 { NamespaceManager = names };
            author.ReadXml((XmlElement)document.SelectSingleNode("//fb:title-info/fb:author", names));
            var publishInfo = new PublishInfoElement { NamespaceManager = names };
            publishInfo.ReadXml((XmlElement)document.SelectSingleNode("//fb:publish-info", names));

            Assert.Equal("Толстой, Лев Николаевич", author.DisplayName);
            Assert.Equal(new[] { "http://tolstoy.ru" }, author.Homepage);
            Assert.Equal("lt-1", author.Id);
            Assert.False(author.IsDirty);
            Assert.Equal("Война и мир", publishInfo.BookName);
            Assert.Equal("Эксмо", publishInfo.Publisher);
            Assert.Equal("Москва", publishInfo.City);
            Assert.Equal(2005, publishInfo.Year);
            Assert.Equal("5-699-12014-7", publishInfo.ISBN);
            ISequenceInfoNode sequence = Assert.Single(publishInfo.Sequences);
            Assert.Equal("Русская классика", sequence.Name);
            Assert.Equal(3, sequence.Number);
        }

        [Fact]
        public void AnEditedPublishInfoIsWrittenAsFb2AndReadsBackTheSame()
        {
            var publishInfo = new PublishInfoElement { BookName = "Война и мир", Year = 2005 };
            publishInfo.Sequences.Add(new SequenceInfoElement { Name = "Русская классика", Number = 3 });
            Assert.True(publishInfo.IsDirty);

            var document = new XmlDocument();
            XmlElement element = publishInfo.WriteXml(document, document.CreateElement("publish-info", SerializableNode.FictionBookNamespaceUri));
            var copy = new PublishInfoElement();
            copy.ReadXml(element);

            Assert.False(publishInfo.IsDirty);
            Assert.Equal("Война и мир", copy.BookName);
            Assert.Null(copy.Publisher);
            Assert.Equal(2005, copy.Year);
            ISequenceInfoNode sequence = Assert.Single(copy.Sequences);
            Assert.Equal("Русская классика", sequence.Name);
            Assert.Equal(3, sequence.Number);
        }
    }
}
