/*
 * Holds document-info fields for a book in plain properties. It starts with empty author, source
 * URL and publisher lists and an empty Id. The lists are created once and can only be changed in
 * place.
 */
using System;
using System.Collections.Generic;
using Fb2Library.ObjectModel;

internal sealed class DocumentInfo : IDocumentInfoNode
{
    private readonly IList<IAuthorInfoNode> authors;
    private readonly IList<String> sourceUrl;
    private readonly IList<IAuthorInfoNode> publishers;

    public DocumentInfo(BookTable table)
    {
        // A null table fails at once with ArgumentNullException.
        if (table == null)
            throw new ArgumentNullException(">" + 
                                            "\x58eb" +
                                            "\x58e7" +
                                            "\x58ee" +
                                            "\x58e5" +
                                            "\x58f2" +
                                            "\x58e8" +
                                            "\x58fb" +
                                            "\x58e1");

        this.authors = new List<IAuthorInfoNode>();
        this.sourceUrl = new List<String>();
        this.publishers = new List<IAuthorInfoNode>();

        // Id starts empty rather than null, while the other scalar properties start null.
        this.Id = String.Empty;
    }

    public String ProgramUsed { get; set; }

    public DateTime? Date { get; set; }

    public String SourceOCR { get; set; }

    public String Id { get; set; }

    public float? Version { get; set; }

    public String History { get; set; }

    public IList<IAuthorInfoNode> Authors
    {
        get { return authors; }
    }

    /// <summary>
    /// DateString always reads null and ignores any value set, so the date is held only in Date.
    /// </summary>
    public String DateString
    {
        get { return null; }
        set { ;}
    }

    public IList<String> SourceUrl
    {
        get { return sourceUrl; }
    }

    public IList<IAuthorInfoNode> Publishers
    {
        get { return publishers; }
    }
}
