/*
 * A book's read-only title data: its title, authors, translators, genres, series, annotation and
 * keywords, its date as a nullable DateTime and as text, and its language and source language.
 */
using System;
using System.Collections.Generic;

namespace Fb2Library.ObjectModel
{
    public interface ITitleInfoNode
    {
        string BookTitle { get; }
        IList<IAuthorInfoNode> Authors { get; }
        IList<IAuthorInfoNode> Translators { get; }
        IList<IGenreInfoNode> Genres { get; }
        IList<ISequenceInfoNode> Sequences { get; }
        IAnnotationInfoNode Annotation { get; }
        string Keywords { get; }
        DateTime? Date { get; }
        string DateString { get; }
        string Lang { get; }
        string SourceLang { get; }
    }
}
