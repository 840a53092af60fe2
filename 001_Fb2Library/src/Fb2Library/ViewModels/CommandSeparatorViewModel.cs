namespace Fb2Library.ViewModels
{
  /// <summary>
  /// A separator between groups of commands in a command list.
  /// </summary>
  public class CommandSeparatorViewModel
  {
  }
}
