using System;

namespace Fb2Library.Config
{
    /// <summary>
    /// The properties a StyleElement gives; the member names match the element's property names.
    /// </summary>
    [Flags]
    public enum StyleFields
    {
        None = 0,
        FontFamily = 1,
        FontSize = 2,
        FontWeight = 4,
        FontStyle = 8,
        TextAlignment = 16,
        Margin = 32,
        Background = 64,
        Foreground = 128,
        LineHeight = 256,
        TextIndent = 512
    }
}
