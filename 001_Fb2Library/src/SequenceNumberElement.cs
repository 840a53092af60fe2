using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Fb2Library;
using Fb2Library.ObjectModel;

/// <summary>
/// Represents the pattern element that can 
/// be used to insert the sequence number of the book
/// </summary>
[ExportPatternElement("*SIII*", "SequenceNumberElement_Description001", ResourceType = typeof(Fb2Library.Properties.Strings))]
[ExportPatternElement("*SI*", "SequenceNumberElement_Description1", ResourceType = typeof(Fb2Library.Properties.Strings))]
[ExportPatternElement("*SII*", "SequenceNumberElement_Description01", ResourceType = typeof(Fb2Library.Properties.Strings))]
internal sealed class SequenceNumberElement : FileNamePatternElement
{
  private Regex regex;
  private string format;

  protected override void OnTemplateChanged()
  {
    // The template is matched literally, so the asterisks are not regex syntax.
    this.regex = new Regex(Regex.Escape(this.Template));
    this.format = string.Empty;
    // One zero per 'I': "*SIII*" gives "000", so 7 becomes "007".
    for (int i = 0; i < this.Template.Length; i++)
    {
      if (this.Template[i] == 'I')
      {
        this.format += "0";
      }
    }

    // A single 'I' ("*SI*") uses the default format, so 7 stays "7" and 12 stays "12".
    if (this.format.Length == 1)
    { // regular number
      this.format = string.Empty;
    }
  }

  /// <summary>
  /// Applies the pattern to the specified string using the specified fictionbook document.
  /// </summary>
  /// <param name="input">The input string.</param>
  /// <param name="book">The book.</param>
  /// <returns>
  /// The provided string with this element replaced with the appropriate value from the book.
  /// </returns>
  public override string ApplyPattern(string input, IFictionBook book)
  {
    // With no sequence or number the element is replaced by an empty string.
    string output = string.Empty;
    if (book.TitleInfo.Sequences != null)
    {
      if (book.TitleInfo.Sequences.Count > 0)
      {
        // Only the first sequence of the book is used.
        ISequenceInfoNode seq = book.TitleInfo.Sequences[0];
        if (seq.Number != null)
        {
          output = seq.Number.Value.ToString(this.format, CultureInfo.InvariantCulture);
        }
      }
    }

    // Only the first occurrence of the template is replaced.
    return this.regex.Replace(input, output, 1);
  }

  public override bool HasValue(IFictionBook book)
  {
    // Same condition as ApplyPattern: a number on the first sequence.
    if (book.TitleInfo.Sequences != null && book.TitleInfo.Sequences.Count > 0)
    {
      ISequenceInfoNode seq = book.TitleInfo.Sequences[0];
      if (seq.Number != null)
      {
        return true;
      }
    }

    return false;
  }
}
