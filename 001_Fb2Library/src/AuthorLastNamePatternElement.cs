using System;
using System.Text.RegularExpressions;
using Fb2Library;
using Fb2Library.ObjectModel;
using Fb2Library.Properties;

/// <summary>
/// Inserts the last name of the first author into a file name.
/// </summary>
[ExportPatternElement("*NL*", "AuthorLastNameElement_Description", ResourceType = typeof(Strings))]
internal sealed class AuthorLastNamePatternElement : FileNamePatternElement
{
    /// <summary>
    /// The regex is built by the template setter hook and stays null until a template has been set.
    /// </summary>
    private Regex regExp;

    /// <summary>
    /// Rebuilds the search expression when the template changes.
    /// </summary>
    protected override void OnTemplateChanged()
    {
        // Escaping makes the template match literally, so the '*' characters in "*NL*" are not
        // treated as quantifiers.
        this.regExp = new Regex(Regex.Escape(Template));
    }

    /// <summary>
    /// Calculated pattern of file name.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="fb2Document">The fb2 document.</param>
    /// <returns>Pattern for normalizing of file name.</returns>
    public override String ApplyPattern(String fileName, IFictionBook fb2Document)
    {
        var author = String.Empty;
        // A null or empty author list, or a first author with no last name, replaces the token
        // with an empty string.
        if (fb2Document.TitleInfo.Authors != null)
        {
            if (fb2Document.TitleInfo.Authors.Count > 0)
            {
                var firstAuthor = fb2Document.TitleInfo.Authors[0];

                if (!String.IsNullOrEmpty(firstAuthor.LastName))
                {
                    author = CleanupValue(firstAuthor.LastName);
                }
            }
        }

        // Only the first occurrence is replaced. For example, "*NL* - *NL*" with last name "Smith"
        // becomes "Smith - *NL*".
        return this.regExp.Replace(fileName, author, 1);
    }

    /// <summary>
    /// Determines whether the IFictionBook document has a suitable value for an element.
    /// </summary>
    /// <param name="fb2Document">The FictionBook document.</param>
    /// <returns>
    ///   <c>true</c> if the desired element has a value; otherwise, <c>false</c>.
    /// </returns>
    public override Boolean HasValue(IFictionBook fb2Document)
    {
        // This applies the same test as ApplyPattern: only the first author counts, and later
        // authors are never consulted.
        if (fb2Document.TitleInfo.Authors != null
            && fb2Document.TitleInfo.Authors.Count > 0)
        {
            var firstAuthor = fb2Document.TitleInfo.Authors[0];

            if (!String.IsNullOrEmpty(firstAuthor.LastName))
            {
                return true;
            }
        }

        return false;
    }
}
