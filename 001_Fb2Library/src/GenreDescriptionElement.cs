using System.ComponentModel.Composition;
using System.Text.RegularExpressions;
using Fb2Library;
using Fb2Library.ObjectModel;
using Fb2Library.Properties;

/// <summary>
/// Genre description pattern element.
/// </summary>
[ExportPatternElement("*GNR*", "GenreDescriptionElement_RussianDescription", ResourceType = typeof(Strings))]
[ExportPatternElement("*GNE*", "GenreDescriptionElement_EnglishDescription", ResourceType = typeof(Strings))]
internal sealed class GenreDescriptionElement : FileNamePatternElement
{
    private const string TemplateGenreDescriptionRussian = "*GNR*";
    private const string TemplateGenreDescriptionEnglish = "*GNE*";

    #region FileNamePatternElement Members

    /// <summary>
    /// Raised after the <see cref="FileNamePatternElement.Template">Template</see> is changed.
    /// </summary>
    /// <remarks>
    /// Descendants can override this method and null their helper variables which then should be initialized on the first call to <see cref="FileNamePatternElement.ApplyPattern">ApplyPattern</see>
    /// and/or <see cref="FileNamePatternElement.HasValue">HasValue</see> methods.
    /// </remarks>
    protected override void OnTemplateChanged()
    {
        // Escaped because templates contain '*', which is a regex quantifier.
        this._matchRegEx = new Regex(Regex.Escape(this.Template));

        string pattern = this.Template;
        // A template other than these two leaves the previous column, or null, in place.
        switch (pattern)
        {
            case TemplateGenreDescriptionRussian:
                this._descriptionColumn = GroupCatalog.GenreDescriptionRussianColumnName;
                break;

            case TemplateGenreDescriptionEnglish:
                this._descriptionColumn = GroupCatalog.GenreDescriptionEnglishColumnName;
                break;
        }
    }

    /// <summary>
    /// Evaluates the specified <paramref name="sourceString">string</paramref> and
    /// returns a string in which the element's template is replaced with the evaluated value.
    /// </summary>
    /// <param name="sourceString">The string to be evaluated.</param>
    /// <param name="book">Book.</param>
    /// <returns>
    /// Resulting string.
    /// </returns>
    public override string ApplyPattern(string sourceString, IFictionBook book)
    {
        string desc = string.Empty;
        // Only the first genre is used. Without one, the template is replaced by an empty string.
        if (book.TitleInfo.Genres != null && book.TitleInfo.Genres.Count > 0)
        {
            IGenreInfoNode bookGenre = book.TitleInfo.Genres[0];
            if (!string.IsNullOrEmpty(bookGenre.Genre))
            {
                // A null entry leaves the description empty.
                SettingGroup genreEntry = this._genreTable[bookGenre.Genre];
                if (genreEntry != null)
                {
                    desc = CleanupValue(genreEntry.GetValue(this._descriptionColumn));
                }
            }
        }

        // Replaces only the first occurrence. With "*GNE* - *GNE*", the result is "desc - *GNE*".
        return this._matchRegEx.Replace(sourceString, desc, 1);
    }

    /// <summary>
    /// Check if the the element has already been evaluated.
    /// </summary>
    /// <param name="book">Book to check.</param>
    /// <returns> 
    /// True if the element has already been evaluated; otherwise, false.
    /// </returns>
    public override bool HasValue(IFictionBook book) 
    {
        if (book.TitleInfo.Genres != null && book.TitleInfo.Genres.Count > 0)
        {
            IGenreInfoNode bookGenre = book.TitleInfo.Genres[0];
            if (!string.IsNullOrEmpty(bookGenre.Genre))
            {
                SettingGroup genreEntry = this._genreTable[bookGenre.Genre];
                if (genreEntry != null)
                {
                    // Tests the raw column value, while ApplyPattern inserts the cleaned value.
                    string desc = genreEntry.GetValue(this._descriptionColumn);
                    if (!string.IsNullOrEmpty(desc))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Genre table
    /// </summary>
    [Import(typeof(GroupCatalog))]
    protected GroupCatalog GenreTable
    {
        // Set by MEF composition; ApplyPattern and HasValue need it set before they run.
        set
        {
            this._genreTable = value;
        }
    }

    #endregion

    #region Inner members

    /// <summary>
    /// RegEx to match in pattern.
    /// </summary>
    private Regex _matchRegEx;

    /// <summary>
    /// Database column name
    /// </summary>
    private string _descriptionColumn;

    /// <summary>
    /// Genre table
    /// </summary>
    private GroupCatalog _genreTable;
    
    #endregion
}
