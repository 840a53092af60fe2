// BookTable, BooksBySeriesCommands and ShowSourceInExplorerCommand import this namespace; none of them
// names a type of it (the command exports they make go through Fb2Library.ExportCommandAttribute), so it
// is declared here with no members.
namespace Fb2Library.Extensibility
{
}
