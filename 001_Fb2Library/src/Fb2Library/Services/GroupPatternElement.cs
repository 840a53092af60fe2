/*
 * Expands one bracketed group of a file-name pattern for a book: child elements fill in the
 * template, and the group's first occurrence is replaced by that text, or dropped if no child has
 * a value.
 */
using System;
using System.ComponentModel.Composition;
using System.Text.RegularExpressions;

namespace Fb2Library.Services
{
  [Export(typeof(GroupPatternElement))]
  internal sealed class GroupPatternElement : TemplatePatternElementBase
  {
    private Regex regex;

    protected override void OnTemplateChanged()
    {
      // Escaping makes the template match literally inside its square brackets.
      regex = new Regex(@"\[" + Regex.Escape(Template) + @"\]");
    }

    public override string ApplyPattern(string result, Fb2Library.ObjectModel.IFictionBook book)
    {
      string newResult = Template;
      bool hasChildValue = false;
      foreach (Fb2Library.FileNamePatternElement element in this.Elements)
      {
        if (element.HasValue(book))
        {
          hasChildValue = true;
        }

        newResult = element.ApplyPattern(newResult, book);
      }

      if (!hasChildValue)
      {
        // The count of 1 limits replacement to the first match.
        return regex.Replace(result, string.Empty, 1);
      }
      else
      {
        return regex.Replace(result, newResult, 1);
      }
    }
  }
}
