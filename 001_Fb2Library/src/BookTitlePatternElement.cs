using System;
using System.Text.RegularExpressions;
using Fb2Library;
using Fb2Library.ObjectModel;
using Fb2Library.Properties;

/// <summary>
/// Inserts the book title into a file name.
/// </summary>
[ExportPatternElement("*BN*", "BookTitleElement_Description", ResourceType = typeof(Strings))]
internal sealed class BookTitlePatternElement : FileNamePatternElement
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
        // Escaping makes the template match literally, so the '*' characters in "*BN*" are not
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
        var value = String.Empty;
        // A null or empty title replaces the token with an empty string. For example, "*BN*.fb2"
        // becomes ".fb2".
        if (!String.IsNullOrEmpty(fb2Document.TitleInfo.BookTitle)) value = CleanupValue(fb2Document.TitleInfo.BookTitle);

        // Only the first occurrence of the template is replaced.
        return this.regExp.Replace(fileName, value, 1);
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
        // This uses the same null-or-empty test as ApplyPattern, so the two always agree.
        if (!String.IsNullOrEmpty(fb2Document.TitleInfo.BookTitle)) return true;
        return false;
    }
}
