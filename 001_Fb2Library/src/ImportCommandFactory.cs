using System.ComponentModel.Composition;
using Fb2Library.Data;

/// <summary>
/// The import commands a SQLite library is indexed with: the generic ones, as for Firebird.
/// </summary>
[Export(typeof(ImportCommandFactory))]
internal sealed class ImportCommandFactory : GenericCommandFactory
{
}
