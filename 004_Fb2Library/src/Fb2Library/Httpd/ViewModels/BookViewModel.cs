/*
 * Holds one book's data for catalog views and is mapped to the BOOK table. Authors and genres are
 * kept in private keyed collections, and the Add methods skip duplicates there. Derived properties
 * build a tag id, an XML timestamp and format names from the mime types. CanCompress is true only
 * for a known mime type that is not in the archive format list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Xml;

using Fb2Library.Entities;
using Fb2Library.Services;

namespace Fb2Library.Httpd.ViewModels
{
    [Table(Name = "BOOK")]
    public class BookViewModel
    {
        /// <summary>
        /// Keyed by author Id. Authors hands out this same collection as IList, so a caller's
        /// direct Add skips AddAuthor's duplicate check and throws on a repeated Id.
        /// </summary>
        private readonly AuthorCollection authors;
        /// <summary>
        /// Keyed by genre Name, which is why AddGenre can test for membership by name.
        /// </summary>
        private readonly GenreCollection genres;
        public BookViewModel()
        {
            authors = new AuthorCollection();
            genres = new GenreCollection();
        }

        public int BookId { get; set; }

        public string BookTitle { get; set; }

        public string Annotation { get; set; }

        public string Lang { get; set; }

        public string FileUrl { get; set; }

        public bool IsNotExists { get; set; }

        public bool HasCoverpage { get; set; }

        public string Extension { get; set; }

        public IMimeType MimeType { get; set; }

        public IMimeType FileMimeType { get; set; }

        public DateTime? BookCreated { get; set; }

        public DateTime? BookUpdated { get; set; }

        public string Id
        {
            get
            {
                // Example: BookId 42 gives "tag:book:42".
                return "tag:book:" + BookId;
            }
        }

        public string Updated
        {
            get 
            { 
                // Falls back from BookUpdated to BookCreated and then to the current local time,
                // so a book with neither date shows a new value on each read. Unspecified mode
                // writes no time zone offset.
                return XmlConvert.ToString((BookUpdated ?? BookCreated) ?? DateTime.Now, XmlDateTimeSerializationMode.Unspecified);
            }
        }

        public IList<Author> Authors
        {
            get 
            { 
                return authors;
            }
        }

        public IList<GenreInfo> Genres
        {
            get 
            { 
                return genres;
            }
        }

        public string BookFormat
        {
            get 
            { 
                var mimeType = this.MimeType;
                if (mimeType != null)
                {
                    // The FictionBook mime name is matched case-insensitively and reported as
                    // application/fb2. Any other name passes through unchanged, and a null
                    // MimeType gives null.
                    if (string.Compare(mimeType.Name, "application/x-fictionbook+xml", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return "application/fb2";
                    }
                    return mimeType.Name;
                }
                return null;
            }
        }
        
        public string FileFormat
        {
            get 
            { 
                if (FileMimeType != null)
                {
                    return FileMimeType.Name;
                }
                return null;
            }
        }

        public bool CanCompress 
        {
            get 
            {
                var mimeType = this.MimeType;
                if (mimeType != null)
                {
                    var knownArchiveFormats = MimeUtils.KnownArchiveFormats;
                    // Returns true only when MimeType is set and its name is not in
                    // MimeUtils.KnownArchiveFormats. A null MimeType gives false.
                    if (!knownArchiveFormats.Contains(mimeType.Name))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void AddAuthor(Author author)
        {
            if (author == null)
            {
                throw new ArgumentNullException("author");
            }

            // A repeated Id is skipped here, because KeyedCollection would throw on a duplicate
            // key. The first author added with a given Id wins.
            if (!authors.Contains(author.Id))
            {
                authors.Add(author);
            }
        }

        public void AddGenre(GenreInfo genre)
        {
            if (genre == null)
            {
                throw new ArgumentNullException("genre");
            }

            // Same rule as AddAuthor, keyed by genre Name: the first genre with a given name is
            // kept and later ones are dropped.
            if (!genres.Contains(genre.Name))
            {
                genres.Add(genre);
            }
        }

        private class AuthorCollection : KeyedCollection<int, Author>
        {
            protected override int GetKeyForItem(Author item)
            {
                return item.Id;
            }
        }

        private class GenreCollection : KeyedCollection<string, GenreInfo>
        {
            protected override string GetKeyForItem(GenreInfo item)
            {
                return item.Name;
            }
        }
    }
}
