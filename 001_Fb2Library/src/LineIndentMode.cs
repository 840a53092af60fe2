/// <summary>
/// The sign of a paragraph's first-line indent, as the reader options offer it.
/// </summary>
public enum LineIndentMode
{
    None,
    Positive,
    Negative
}
