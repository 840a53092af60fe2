/*
 * Replaces the first occurrence of the template in a file name with the cleaned-up first name of
 * the book's first author. Both members apply the same null, count and empty checks, so HasValue
 * is true exactly when ApplyPattern would insert a non-empty name.
 */
using System.ComponentModel.Composition;
using System.Text.RegularExpressions;
using Fb2Library;
using Fb2Library.ObjectModel;
using Fb2Library.Properties;

[ExportPatternElement("*NF*", "AuthorFirstNameElement_Description", ResourceType = typeof(Strings))]
internal sealed class AuthorFirstNamePatternElement : FileNamePatternElement
{
	private Regex templateRegex;

	protected override void OnTemplateChanged()
	{
		// Escaping makes the '*' characters in a template such as "*NF*" match literally.
		templateRegex = new Regex(Regex.Escape(Template));
	}

	public override string ApplyPattern(string fileName, IFictionBook book)
	{
		string value = string.Empty;
		if (book.TitleInfo.Authors != null)
		{
			if (book.TitleInfo.Authors.Count > 0)
			{
				IAuthorInfoNode author = book.TitleInfo.Authors[0];
				if (!string.IsNullOrEmpty(author.FirstName))
				{
					value = CleanupValue(author.FirstName);
				}
			}
		}

		// The count of 1 replaces only the first match: "*NF* - *NF*" with "Leo" becomes "Leo -
		// *NF*", and with no name the template is removed.
		return templateRegex.Replace(fileName, value, 1);
	}

	public override bool HasValue(IFictionBook book)
	{
		if (book.TitleInfo.Authors != null)
		{
			if (book.TitleInfo.Authors.Count > 0)
			{
				IAuthorInfoNode author = book.TitleInfo.Authors[0];
				if (!string.IsNullOrEmpty(author.FirstName))
					return true;
			}
		}

		return false;
	}
}
