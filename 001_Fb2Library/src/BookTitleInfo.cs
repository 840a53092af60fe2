/*
 * Presents a BookTable record as an ITitleInfoNode so it can be used as a book's title
 * information. BookTitle, Lang and the annotation text read and write straight through to the
 * BookTable. Authors and sequences are cast lists built once in the constructor, and each genre
 * string is wrapped in a GenreInfo2. Translators start empty, and keywords, date, date string and
 * source language live only on this object.
 */
using System;
using System.Collections.Generic;
using Fb2Library.ObjectModel;
using Fb2Library.Properties;

internal sealed partial class BookTitleInfo : ITitleInfoNode
{
    private readonly BookTable source;
    private readonly IList<IAuthorInfoNode> authors;
    private readonly IList<IGenreInfoNode> genres;
    private readonly IList<IAuthorInfoNode> translators;
    private IList<ISequenceInfoNode> sequences;
    private readonly IAnnotationInfoNode annotation;

    private string keywords;
    private DateTime? date;
    private string sourceLang;
    private string dateString;

    public BookTitleInfo(BookTable entity)
    {
        if (entity == null)
        {
            // A null record is rejected at once, because every pass-through property dereferences
            // source.
            throw new ArgumentNullException(Resources.Text005);
        }

        this.source = entity;
        this.translators = new List<IAuthorInfoNode>();
        // Each author is cast to IAuthorInfoNode. An element that does not implement it fails
        // here, with InvalidCastException, rather than later.
        this.authors = entity.Authors.ConvertAll(a => (IAuthorInfoNode)a);
        this.sequences = entity.Sequences.ConvertAll(a => (ISequenceInfoNode)a);
        // Genres arrive as plain strings and are wrapped one by one, so every GenreInfo2 starts
        // with the given name and a null Match.
        this.genres = new List<IGenreInfoNode>();
        foreach (var item in entity.Genres)
        {
            this.genres.Add(new GenreInfo2(item));
        }

        // The annotation wraps the same record, so setting its Annotation text changes
        // entity.Description.
        this.annotation = new AnnotationInfo(entity);
    }

    #region ITitleInfoNode Members

    public IList<IGenreInfoNode> Genres
    {
        get
        {
            return this.genres;
        }
    }

    public IList<IAuthorInfoNode> Authors
    {
        get
        {
            return this.authors;
        }
    }

    public IList<IAuthorInfoNode> Translators
    {
        get
        {
            return this.translators;
        }
    }

    public IList<ISequenceInfoNode> Sequences
    {
        get
        {
            return this.sequences;
        }
    }

    public string BookTitle
    {
        get
        {
            return this.source.BookTitle;
        }
        set
        {
            this.source.BookTitle = value;
        }
    }

    public string Lang
    {
        get
        {
            return this.source.Lang;
        }
        set
        {
            this.source.Lang = value;
        }
    }

    /// <summary>
    /// Keywords, Date, SourceLang and DateString have no backing on the BookTable. Values set here
    /// are kept only on this instance.
    /// </summary>
    public string Keywords
    {
        get
        {
            return this.keywords;
        }
        set
        {
            this.keywords = value;
        }
    }

    public DateTime? Date
    {
        get
        {
            return this.date;
        }
        set
        {
            this.date = value;
        }
    }

    public string SourceLang
    {
        get
        {
            return this.sourceLang;
        }
        set
        {
            this.sourceLang = value;
        }
    }

    public string DateString
    {
        get
        {
            return this.dateString;
        }
        set
        {
            this.dateString = value;
        }
    }

    public IAnnotationInfoNode Annotation
    {
        get
        {
            return this.annotation;
        }
        set
        {
            // The annotation object cannot be replaced. Callers change its text through
            // Annotation.Annotation instead.
            throw new NotSupportedException();
        }
    }
    #endregion

    #region Internal classes
    /// <summary>
    /// Exposes the book's Description as annotation text. The record is shared with the outer
    /// object, not copied.
    /// </summary>
    private sealed class AnnotationInfo : IAnnotationInfoNode
    {
        private readonly BookTable source;
        /// <summary>
        /// Id is held only here and starts null.
        /// </summary>
        private string id;

        public AnnotationInfo(BookTable entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(Resources.Text005);
            }

            this.source = entity;
        }
        #region IAnnotationInfoNode Members

        public string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public string Annotation
        {
            get
            {
                return this.source.Description;
            }
            set
            {
                this.source.Description = value;
            }
        }
        #endregion
    }

    private sealed partial class GenreInfo2 : IGenreInfoNode
    {
        private string name;
        /// <summary>
        /// Match starts null for every genre built by the outer constructor.
        /// </summary>
        private int? match;

        public GenreInfo2(string genre)
        {
            this.name = genre;
        }

        public string Genre
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public int? Match
        {
            get
            {
                return this.match;
            }

            set
            {
                this.match = value;
            }
        }
    }
    #endregion
}
