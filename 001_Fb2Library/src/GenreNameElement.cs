using System.ComponentModel.Composition;
using System.Text.RegularExpressions;
using Fb2Library;
using Fb2Library.ObjectModel;
using Fb2Library.Properties;

/// <summary>
/// Genre name pattern element.
/// </summary>
[ExportPatternElement("*GN*", "GenreNameElement_Description", ResourceType = typeof(Strings))]
internal sealed class GenreNameElement : FileNamePatternElement
{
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
        // Escaped because templates such as "*GN*" contain '*', which would otherwise act as a
        // quantifier.
        this._matchRegEx = new Regex(Regex.Escape(this.Template));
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
        string name = string.Empty;
        // Only the first genre counts. With no genres or an empty code, the template is replaced
        // by an empty string.
        if (book.TitleInfo.Genres != null && book.TitleInfo.Genres.Count > 0)
        {
            IGenreInfoNode bookGenre = book.TitleInfo.Genres[0];
            if (!string.IsNullOrEmpty(bookGenre.Genre))
            {
                // Inserts the genre code itself, cleaned, not a lookup of its description.
                name = CleanupValue(bookGenre.Genre);
            }
        }

        return this._matchRegEx.Replace(sourceString, name, 1);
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
        // Uses the same conditions as ApplyPattern, so true means a non-empty code will be
        // inserted.
        if (book.TitleInfo.Genres != null && book.TitleInfo.Genres.Count > 0)
        {
            IGenreInfoNode bookGenre = book.TitleInfo.Genres[0];
            if (!string.IsNullOrEmpty(bookGenre.Genre))
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    #region Inner members

    /// <summary>
    /// RegEx to match in pattern.
    /// </summary>
    private Regex _matchRegEx;

    #endregion
}
