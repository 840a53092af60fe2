using System.Windows.Controls;

namespace Fb2Library
{
    /// <summary>
    /// The text box that holds a file naming pattern; the pattern editor binds its Text and
    /// inserts elements through SelectedText.
    /// </summary>
    public class PatternTextBox : TextBox
    {
    }
}
