/*
 * Declares the routed commands for two context menus of the import view: the process log menu and
 * the selected files menu. Each field carries an ExportCommand attribute giving its menu key, a
 * label key, the resource class for that key and the command it comes after. Each AfterCommand
 * string matches the second constructor argument of an earlier command, so the entries form one
 * chain per menu. Renaming that argument means updating the AfterCommand of the entry that follows
 * it.
 */
namespace Fb2Library
{
  using System.Windows.Input;
  using Fb2Library.Properties;

  internal class ImportViewCommands
  {
    /// <summary>
    /// This entry follows ShowSourceInExplorerCommand and has BeginGroup set.
    /// </summary>
    [ExportCommand("ProcessLog.ContextMenu", LabelTitle = "ImportView_RemoveFromListCommand", AfterCommand = "ShowSourceInExplorerCommand", BeginGroup = true, ResourceType = typeof(Strings))]
    public static RoutedUICommand RemoveFromListCommand = new RoutedUICommand("RemoveFromList", "RemoveFromListCommand", typeof(ImportView));

    [ExportCommand("ProcessLog.ContextMenu", LabelTitle = "ImportView_DeleteSourceFileCommand", AfterCommand = "RemoveFromListCommand", ResourceType = typeof(Strings))]
    public static RoutedUICommand DeleteSourceFileCommand = new RoutedUICommand("DeleteSourceFile", "DeleteSourceFileCommand", typeof(ImportView));

    /// <summary>
    /// This is the only command here with a SmallImageSource, and it starts a second group in the
    /// log menu: save, then clear.
    /// </summary>
    [ExportCommand("ProcessLog.ContextMenu", LabelTitle = "ImportView_SaveProcessLogCommand", AfterCommand = "DeleteSourceFileCommand", BeginGroup = true, ResourceType = typeof(Strings), SmallImageSource = "/Images/Ribbon/save_small.png")]
    public static RoutedUICommand SaveProcessLogCommand = new RoutedUICommand("SaveProcessLog", "SaveProcessLogCommand", typeof(ImportView));

    [ExportCommand("ProcessLog.ContextMenu", LabelTitle = "ImportView_ClearProcessLogCommand", AfterCommand = "SaveProcessLogCommand", ResourceType = typeof(Strings))]
    public static RoutedUICommand ClearProcessLogCommand = new RoutedUICommand("ClearProcessLog", "ClearProcessLogCommand", typeof(ImportView));

    /// <summary>
    /// This is the head of the selected-files chain, with no AfterCommand, and its label key comes
    /// from Properties.ImportView rather than Strings.
    /// </summary>
    [ExportCommand("SelectedFiles.ContextMenu", LabelTitle = "SelectAll", ResourceType = typeof(Properties.ImportView))]
    public static RoutedUICommand SelectAllCommand = new RoutedUICommand("SelectAll", "SelectAllCommand", typeof(ImportView));

    /// <summary>
    /// The next entry names this command by its second argument, UnselectAllCommand, not by its
    /// first, ClearSelection.
    /// </summary>
    [ExportCommand("SelectedFiles.ContextMenu", LabelTitle = "ClearSelection", AfterCommand = "SelectAllCommand", ResourceType = typeof(Properties.ImportView))]
    public static RoutedUICommand UnselectAllCommand = new RoutedUICommand("ClearSelection", "UnselectAllCommand", typeof(ImportView));

    [ExportCommand("SelectedFiles.ContextMenu", LabelTitle = "ImportViewCommands_RemoveFromFileListCommand", AfterCommand = "UnselectAllCommand", BeginGroup = true, ResourceType = typeof(Strings))]
    public static RoutedUICommand RemoveFromFileListCommand = new RoutedUICommand("RemoveFromFileList", "RemoveFromFileListCommand", typeof(ImportView));

    [ExportCommand("SelectedFiles.ContextMenu", LabelTitle = "RemoveProcessed", AfterCommand = "RemoveFromFileListCommand", ResourceType = typeof(Properties.ImportView))]
    public static RoutedUICommand RemoveProcessedItemsCommand = new RoutedUICommand("RemoveProcessed", "RemoveProcessedItemsCommand", typeof(ImportRunner));

    /// <summary>
    /// This is the last link of the selected-files chain, placed after RemoveProcessedItemsCommand.
    /// </summary>
    [ExportCommand("SelectedFiles.ContextMenu", LabelTitle = "Clear", AfterCommand = "RemoveProcessedItemsCommand", ResourceType = typeof(Properties.ImportView))]
    public static RoutedUICommand ClearFileListCommand = new RoutedUICommand("ClearList", "ClearFileListCommand", typeof(ImportView));
  }
}
