using System;
using System.Text.RegularExpressions;
using Fb2Library;
using Fb2Library.ObjectModel;
using Fb2Library.Properties;

/// <summary>
/// Inserts the book id into a file name.
/// </summary>
[ExportPatternElement("*ID*", "BookIdElement_Description", ResourceType = typeof(Strings))]
internal sealed class BookIdPatternElement : FileNamePatternElement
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
        // Escaping makes the template match literally, so the '*' characters in "*ID*" are not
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
        // A null BookId removes the token. Any other value is converted with ToString and cleaned
        // before it is inserted.
        if (fb2Document.BookId != null) value = CleanupValue(fb2Document.BookId.ToString());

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
        // This depends only on BookId being non-null, not on what its text turns out to be.
        if (fb2Document.BookId != null) return true;
        return false;
    }
}
