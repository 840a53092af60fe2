/*
 * Document info: the authors and publishers of the file, the program and sources used, its id,
 * version and history, and its date as a nullable DateTime and as text.
 */
using System;
using System.Collections.Generic;

namespace Fb2Library.ObjectModel
{
    public interface IDocumentInfoNode
    {
        IList<IAuthorInfoNode> Authors { get; }
        string ProgramUsed { get; }
        DateTime? Date { get; }
        string DateString { get; }
        IList<string> SourceUrl { get; }
        string SourceOCR { get; }
        string Id { get; }
        float? Version { get; }
        string History { get; }
        IList<IAuthorInfoNode> Publishers { get; }
    }
}
