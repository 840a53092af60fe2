using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.Storage;

/// <summary>
/// The storage of a Firebird library: book files kept in the library's own database, read and
/// written through the given connection provider with the program's format services.
/// </summary>
internal sealed class FbStorageService : DatabaseStorage
{
	public FbStorageService(LegacyDatabaseFactory.FirebirdConnectionProvider provider)
		: this(provider, provider.Container)
	{
	}

	private FbStorageService(IConnectionProvider provider, CompositionContainer container)
		: base(provider, container.GetExportedValue<IMimeDatabase>(), container.GetExportedValue<IBookFormatFactory>(),
			container.GetExportedValue<IBookMetadataService>(), container.GetExportedValue<IBookInfoService>())
	{
		container.SatisfyImportsOnce(this);
	}
}
