/*
 * Fills a file-name pattern token with one character from the first author's last name, and is
 * registered under both *NLA* and *NA*. OnTemplateChanged compiles the element's template into a
 * literal regex, and ApplyPattern needs that to have run first, since _regex starts null. HasValue
 * repeats ApplyPattern's scan, reporting only whether a usable character exists.
 */
using System.ComponentModel.Composition;
using System.Text.RegularExpressions;
using Fb2Library;
using Fb2Library.ObjectModel;
using Fb2Library.Properties;

[ExportPatternElement("*NLA*", "FirstAuthorLastNameCharElement_Description", ResourceType = typeof(Strings))]
[ExportPatternElement("*NA*", "FirstAuthorLastNameCharElement_Description", ResourceType = typeof(Strings))]
internal sealed class FirstAuthorLastNameCharElement : FileNamePatternElement {
    private Regex _regex;
    protected override void OnTemplateChanged() {
        // Escaping makes the asterisks in the template match literally.
        _regex = new Regex(Regex.Escape(this.Template));
    }

    //Заменяет реализацию метода ApplyPattern базового класса
    public override string ApplyPattern(string str, IFictionBook book) {
        //Первый символ (не пунктуация) фамилии первого автора
        var first_author_last_name_char = string.Empty;
        if (book.TitleInfo.Authors != null && book.TitleInfo.Authors.Count > 0) {
            IAuthorInfoNode first_author = book.TitleInfo.Authors[0];
            if (!string.IsNullOrEmpty(first_author.LastName)) {
                foreach (var _char in first_author.LastName) {
                    if (char.IsLetterOrDigit(_char)) {
                        // The first letter or digit wins, e.g. '(smith)' yields 'S', whatever the
                        // current culture.
                        first_author_last_name_char = _char.ToString().ToUpperInvariant();
                        break;
                    }
                }
            }
        }
        // Only the first occurrence is replaced. When no character is found, the token is replaced
        // by an empty string.
        return _regex.Replace(str, first_author_last_name_char, 1);
    }
    public override bool HasValue(IFictionBook book) {
        if (book.TitleInfo.Authors != null && book.TitleInfo.Authors.Count > 0) {
            IAuthorInfoNode first_author = book.TitleInfo.Authors[0];
            if (!string.IsNullOrEmpty(first_author.LastName)) {
                foreach (var _char in first_author.LastName) {
                    if (char.IsLetterOrDigit(_char)) return true;
                }
            }
        }
        return false;

    }

}
