/*
 * Maps one named style set from the application configuration. Each set is identified by a
 * required Id and carries an optional StyleElement for each part of a book, such as paragraphs,
 * titles, epigraphs, code, quotes, stanzas and verses. Every property is described by a static
 * ConfigurationProperty object, and these are gathered into one shared collection that the
 * Properties override returns. Each public property is a thin wrapper over the base indexer, keyed
 * by the matching static object, so values live in ConfigurationElement storage rather than in
 * fields of this class.
 */
using System.Configuration;
using Fb2Library.Config;

/// <summary>
/// Стили элементов книги
/// </summary>
public sealed class StyleConfigElement : ConfigurationElement
{
    /// <summary>
    /// The Id is marked required and key, so loading an entry without an Id attribute fails, and
    /// the key flag marks it as the entry's identifying value.
    /// </summary>
    private static readonly ConfigurationProperty propKey = new ConfigurationProperty("Id", typeof(string), null, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
    /// <summary>
    /// BaseStyle and every part style below use no options, so each may be left out of the
    /// configuration; a missing one reads back as null.
    /// </summary>
    private static readonly ConfigurationProperty propBase = new ConfigurationProperty("BaseStyle", typeof(Fb2Library.Config.StyleElement), null, ConfigurationPropertyOptions.None);

    private static readonly ConfigurationProperty propParagraph = new ConfigurationProperty("ParagraphStyle", typeof(Fb2Library.Config.StyleElement), null, ConfigurationPropertyOptions.None);
    private static readonly ConfigurationProperty propTitle = new ConfigurationProperty("TitleStyle", typeof(Fb2Library.Config.StyleElement), null, ConfigurationPropertyOptions.None);
    private static readonly ConfigurationProperty propSubTitle = new ConfigurationProperty("SubTitleStyle", typeof(Fb2Library.Config.StyleElement), null, ConfigurationPropertyOptions.None);
    private static readonly ConfigurationProperty propBookTitle = new ConfigurationProperty("BookTitleStyle", typeof(Fb2Library.Config.StyleElement), null, ConfigurationPropertyOptions.None);

    private static readonly ConfigurationProperty propEpigraph = new ConfigurationProperty("EpigraphStyle", typeof(Fb2Library.Config.StyleElement), null, ConfigurationPropertyOptions.None);
    private static readonly ConfigurationProperty propCode = new ConfigurationProperty("CodeStyle", typeof(Fb2Library.Config.StyleElement), null, ConfigurationPropertyOptions.None);
    private static readonly ConfigurationProperty propBlockQuote = new ConfigurationProperty("BlockQuoteStyle", typeof(Fb2Library.Config.StyleElement), null, ConfigurationPropertyOptions.None);
    private static readonly ConfigurationProperty propTextAuthor = new ConfigurationProperty("TextAuthorStyle", typeof(Fb2Library.Config.StyleElement), null, ConfigurationPropertyOptions.None);

    private static readonly ConfigurationProperty propStanza = new ConfigurationProperty("StanzaStyle", typeof(Fb2Library.Config.StyleElement), null, ConfigurationPropertyOptions.None);
    private static readonly ConfigurationProperty propVerse = new ConfigurationProperty("VerseStyle", typeof(Fb2Library.Config.StyleElement), null, ConfigurationPropertyOptions.None);

    /// <summary>
    /// Built once for the type and shared by every instance. A new style property must be both
    /// declared above and added here; otherwise an attribute or element of that name in the
    /// configuration is not recognized.
    /// </summary>
    private static readonly ConfigurationPropertyCollection staticProperties = new ConfigurationPropertyCollection() 
    { 
        propKey, propBase, propParagraph, propBookTitle, propTitle, propSubTitle, 
        propEpigraph, propCode, propBlockQuote, propTextAuthor, propStanza, propVerse
    };


    /// <summary>
    /// Returning the static collection means this element's schema comes from that list, and the
    /// same collection object is handed to every instance.
    /// </summary>
    protected override ConfigurationPropertyCollection Properties { get { return StyleConfigElement.staticProperties; } }

    [ConfigurationProperty("Id", DefaultValue = null)]
    public string Id
    {
        get
        {
            // The "as" cast turns an absent Id, whose default is null, into null instead of
            // throwing.
            return base[StyleConfigElement.propKey] as string;
        }
        set
        {
            // Writing goes through the base indexer, which ConfigurationElement rejects when the
            // element is read-only, as it is for sections loaded from a file and not opened for
            // editing.
            base[StyleConfigElement.propKey] = value;
        }
    }


    [ConfigurationProperty("BaseStyle", DefaultValue = null)]
    public StyleElement BaseStyle
    {
        get
        {
            // Returns null both when no base style is configured and when the stored value is not
            // a StyleElement.
            return base[propBase] as StyleElement;
        }
        set
        {
            base[propBase] = value;
        }
    }

    [ConfigurationProperty("ParagraphStyle", DefaultValue = null)]
    public StyleElement ParagraphStyle
    {
        get
        {
            return base[propParagraph] as StyleElement;
        }
        set
        {
            base[propParagraph] = value;
        }
    }

    [ConfigurationProperty("BookTitleStyle", DefaultValue = null)]
    public StyleElement BookTitleStyle
    {
        get
        {
            return base[propBookTitle] as StyleElement;
        }
        set
        {
            base[propBookTitle] = value;
        }
    }

    [ConfigurationProperty("TitleStyle", DefaultValue = null)]
    public StyleElement TitleStyle
    {
        get
        {
            return base[propTitle] as StyleElement;
        }
        set
        {
            base[propTitle] = value;
        }
    }

    [ConfigurationProperty("SubTitleStyle", DefaultValue = null)]
    public StyleElement SubTitleStyle
    {
        get
        {
            return base[propSubTitle] as StyleElement;
        }
        set
        {
            base[propSubTitle] = value;
        }
    }

    [ConfigurationProperty("EpigraphStyle", DefaultValue = null)]
    public StyleElement EpigraphStyle
    {
        get
        {
            return base[propEpigraph] as StyleElement;
        }
        set
        {
            base[propEpigraph] = value;
        }
    }

    [ConfigurationProperty("CodeStyle", DefaultValue = null)]
    public StyleElement CodeStyle
    {
        get
        {
            return base[propCode] as StyleElement;
        }
        set
        {
            base[propCode] = value;
        }
    }

    [ConfigurationProperty("BlockQuoteStyle", DefaultValue = null)]
    public StyleElement BlockQuoteStyle
    {
        get
        {
            return base[propBlockQuote] as StyleElement;
        }
        set
        {
            base[propBlockQuote] = value;
        }
    }

    [ConfigurationProperty("TextAuthorStyle", DefaultValue = null)]
    public StyleElement TextAuthorStyle
    {
        get
        {
            return base[propTextAuthor] as StyleElement;
        }
        set
        {
            base[propTextAuthor] = value;
        }
    }

    [ConfigurationProperty("StanzaStyle", DefaultValue = null)]
    public StyleElement StanzaStyle
    {
        get
        {
            return base[propStanza] as StyleElement;
        }
        set
        {
            base[propStanza] = value;
        }
    }

    [ConfigurationProperty("VerseStyle", DefaultValue = null)]
    public StyleElement VerseStyle
    {
        get
        {
            // As with every part style, the name "VerseStyle" given to the static property is the
            // one the configuration file must use; renaming the C# property alone does not change
            // it.
            return base[propVerse] as StyleElement;
        }
        set
        {
            base[propVerse] = value;
        }
    }
}
