/*
 * Replaces the *NFA* token in a file-name pattern with one character taken from the first author's
 * first name. OnTemplateChanged compiles the element's template into a literal regex. ApplyPattern
 * relies on it having run first, since _regex starts null. HasValue runs the same scan as
 * ApplyPattern, reporting only whether such a character exists.
 */
using System.ComponentModel.Composition;
using System.Text.RegularExpressions;
using Fb2Library;
using Fb2Library.ObjectModel;
using Fb2Library.Properties;

[ExportPatternElement("*NFA*", "FirstAuthorFirstNameCharElement_Description", ResourceType = typeof(Strings))]
internal sealed class FirstAuthorFirstNameCharElement : FileNamePatternElement {
    private Regex _regex = null;
    protected override void OnTemplateChanged() {
        // Escaping makes the asterisks in the template match literally instead of acting as
        // quantifiers.
        _regex = new Regex(Regex.Escape(this.Template));
    }

    //Заменяет реализацию метода ApplyPattern базового класса
    public override string ApplyPattern(string str, IFictionBook book) {
        //Первый символ (не пунктуация) имени первого автора
        var first_author_first_name_char = string.Empty;
        if (book.TitleInfo.Authors != null && book.TitleInfo.Authors.Count > 0) {
            IAuthorInfoNode first_author = book.TitleInfo.Authors[0];
            if (!string.IsNullOrEmpty(first_author.FirstName)) {
                foreach (var _char in first_author.FirstName) {
                    if (char.IsLetterOrDigit(_char)) {
                        // ToUpperInvariant gives the same result in every culture, e.g. '«anna'
                        // yields 'A'.
                        first_author_first_name_char = _char.ToString().ToUpperInvariant();
                        break;
                    }
                }
            }
        }
        // Only the first occurrence is replaced. With no authors or no letter or digit, the token
        // is replaced by an empty string.
        return _regex.Replace(str, first_author_first_name_char, 1);
    }
    public override bool HasValue(IFictionBook book) {
        if (book.TitleInfo.Authors != null && book.TitleInfo.Authors.Count > 0) {
            IAuthorInfoNode first_author = book.TitleInfo.Authors[0];
            if (!string.IsNullOrEmpty(first_author.FirstName)) {
                foreach (var _char in first_author.FirstName) {
                    if (char.IsLetterOrDigit(_char)) return true;
                }
            }
        }
        return false;

    }
}
