/*
 * Declares three static command objects that switch the fb2 reader's page layout. Attributes
 * export each one with a label key looked up in Strings, a small image path, and "PageUri"
 * metadata that ties it to "/Fb2Reader.xaml".
 */
namespace Fb2Library
{
    using System.ComponentModel.Composition;
    using Fb2Library.Commands;
    using Fb2Library.Properties;

    /// <summary>
    /// Global commands used by the fb2 reader
    /// </summary>
    internal static class Fb2ReaderCommands
    {
        #region FB2 Reader

        /// <summary>
        /// Each field is its own CompositeCommand, created once when the class is first
        /// initialized. IsMultiple = true makes MEF gather "PageUri" values into an array, so
        /// consumers read the value as a collection even when it has one entry.
        /// </summary>
        [ExportSwitchLayoutCommand(
                                   LabelTitle = "Fb2Reader_PageMode",
                                   SmallImage = "/Images/Views/onepageview.png",
                                   ResourceType = typeof(Strings))]
        [ExportMetadata("PageUri", "/Fb2Reader.xaml", IsMultiple = true)]
        public static CompositeCommand SetOnePageViewingMode = new CompositeCommand();

        [ExportSwitchLayoutCommand(
                                   LabelTitle = "Fb2Reader_TwoPageMode",
                                   SmallImage = "/Images/Views/twopagesview.png",
                                   ResourceType = typeof(Strings))]
        [ExportMetadata("PageUri", "/Fb2Reader.xaml", IsMultiple = true)]
        public static CompositeCommand SetTwoPageViewingMode = new CompositeCommand();

        [ExportSwitchLayoutCommand(
                                   LabelTitle = "Fb2Reader_ScrollMode",
                                   SmallImage = "/Images/Views/scrollview.png",
                                   ResourceType = typeof(Strings))]
        [ExportMetadata("PageUri", "/Fb2Reader.xaml", IsMultiple = true)]
        public static CompositeCommand SetScrollViewViewingMode = new CompositeCommand();

        #endregion
    }
}
