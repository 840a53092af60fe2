/*
 * Splits a full author name into nickname, suffix, last name, prefix, first name and middle name
 * by running a fixed sequence of case-insensitive regular expressions over a shrinking NameCursor.
 * Each match is cut out of the cursor's text before the next pattern runs, so every later pattern
 * sees only what earlier ones left. Whatever remains at the end becomes the middle name. The
 * patterns are built once in the static constructor and shared by every parse.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;

internal partial class AuthorNameParser {
    private static readonly Regex NickNameRegex;
    private static readonly Regex SuffixRegex;
    private static readonly Regex LastNameRegex;
    private static readonly Regex PrefixRegex;
    private static readonly Regex FirstNameRegex;

    [Localizable(false)]
    static AuthorNameParser() {
        string[] suffixes = new string[] {
            "", "", "", "", "", "", "", ""
        };
        string[] lastNameParticles = new string[] {
            "", "", "", "", "", "", "",
            "", "", "", "", "", "", "",
            "", "", "", "", "", "", ""
        };
        NickNameRegex = new Regex("", RegexOptions.IgnoreCase);
        // The suffix and last-name particle lists are joined into the text of these two patterns,
        // so editing a list changes what the pattern accepts.
        SuffixRegex = new Regex("" + string.Join("", suffixes) + "", RegexOptions.IgnoreCase);
        LastNameRegex = new Regex("" + string.Join("", lastNameParticles) + "", RegexOptions.IgnoreCase);
        PrefixRegex = new Regex("", RegexOptions.IgnoreCase);
        FirstNameRegex = new Regex("", RegexOptions.IgnoreCase);
    }

    public virtual IAuthorNameParts Parse(string fullName) {
        if (fullName == null) {
            throw new ArgumentNullException("fullName");
        }
        // The order below matters: moving a step lets its pattern claim text that a later step
        // expects. A missing part comes back null, but MiddleName is the leftover text, which is
        // an empty string rather than null when nothing is left.
        var cursor = new NameCursor(fullName);
        var result = new ParsedAuthorName();
        result.NickName = cursor.Extract(NickNameRegex, 2);
        result.Suffix = cursor.Extract(SuffixRegex, 1);
        cursor.Extract(',');
        result.LastName = cursor.Extract(LastNameRegex, 0);
        result.Prefix = cursor.Extract(PrefixRegex, 1);
        result.FirstName = cursor.Extract(FirstNameRegex, 0);
        result.MiddleName = cursor.Value;
        return result;
    }

    private sealed partial class NameCursor {
        private string _value;
        public NameCursor(string value) {
            _value = value;
        }
        public string Value {
            get { return _value; }
        }

        /// <summary>
        /// Takes the first match out of the value and returns the given group of it, or null when
        /// nothing (or only blanks) matched.
        /// </summary>
        public string Extract(Regex regex, int group) {
            Match match = regex.Match(_value);
            if (!match.Success) {
                return null;
            }
            string part = match.Groups[group].Value.Trim();
            // The whole match is removed even when the chosen group trims to nothing, and the
            // remainder is trimmed for the next pattern.
            _value = _value.Remove(match.Index, match.Length).Trim();
            return part.Length == 0 ? null : part;
        }

        /// <summary>
        /// Drops the separator where it is left at either end of the value.
        /// </summary>
        public void Extract(char separator) {
            // Strips whitespace, then every copy of the separator at either end, then whitespace
            // again: '  , Smith ,' becomes 'Smith'.
            _value = _value.Trim().Trim(separator).Trim();
        }
    }

    protected sealed class ParsedAuthorName : IAuthorNameParts {
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string NickName { get; set; }
        public string Suffix { get; set; }
        public string Prefix { get; set; }
    }
}
