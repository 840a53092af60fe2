/*
 * Implements the file-name pattern element whose template is a case option. It removes its own
 * marker from the name and then changes the case of the rest of the name. OnTemplateChanged must
 * have run before ApplyPattern, because that is where both fields are set.
 */
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Text.RegularExpressions;

using Fb2Library.ObjectModel;

namespace Fb2Library.Services
{
	[Export(typeof(OptionPatternElement))]
	internal sealed class OptionPatternElement : FileNamePatternElement
	{
		private Regex m_regexCaseSensitive;
		private string m_caseSensitivePattern;

		protected override void OnTemplateChanged()
		{
			// Regex.Escape makes the whole marker literal, so for the template "upper" it matches
			// exactly the text $(upper)${.
			m_regexCaseSensitive = new Regex(Regex.Escape("$(" + Template + ")${"));
			m_caseSensitivePattern = Template;
		}

		public override String ApplyPattern(string fileName, IFictionBook sender)
		{
			// Only the first marker is removed. For "a$(upper)${b" this leaves "ab", which the
			// upper case then turns into "AB".
			fileName = m_regexCaseSensitive.Replace(fileName, String.Empty, 1);
			switch (m_caseSensitivePattern)
			{
				case "upper":
					fileName = fileName.ToUpper(CultureInfo.InvariantCulture);
					break;
				case "lower":
					fileName = fileName.ToLower(CultureInfo.InvariantCulture);
					break;
				case "title":
					fileName = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(fileName);
					break;
				default:
					// Any other template replaces every run of word characters with the template
					// text, read as a .NET replacement pattern.
					fileName = Regex.Replace(fileName, @"\w+", m_caseSensitivePattern);
					break;
			}
			return fileName;
		}

		public override bool HasValue(IFictionBook sender)
		{
			return false;
		}
	}
}
