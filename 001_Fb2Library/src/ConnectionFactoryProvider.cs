using Fb2Library.Data;
using Fb2Library.Providers;
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;

[System.ComponentModel.Composition.Export(typeof(Fb2Library.Providers.IConnectionFactoryProvider))]
internal sealed class ConnectionFactoryProvider : Fb2Library.Providers.IConnectionFactoryProvider
{
	private readonly System.ComponentModel.Composition.Hosting.CompositionContainer container;
	private readonly Fb2Library.MainWindow mainWindow;
	[System.ComponentModel.Composition.ImportingConstructor]
	public ConnectionFactoryProvider(System.ComponentModel.Composition.Hosting.CompositionContainer container, [System.ComponentModel.Composition.Import("MainWindow", typeof(System.Windows.Window))] Fb2Library.MainWindow window)
	{
		this.container = container;
		this.mainWindow = window;
	}
	/// <summary>
	/// Maps a type name to a factory: "SQLite" gives ArchiveDatabaseFactory, "Firebird" gives
	/// LegacyDatabaseFactory, and another name the factory a module exports under it ("MsSql2008").
	/// The match is exact and case-sensitive, and each call asks the container again.
	/// </summary>
	public Fb2Library.Data.IConnectionFactory GetConnectionFactory(string dbmsType)
	{
		if (dbmsType == null)
		{
			throw new System.ArgumentNullException("dbmsType");
		}
		string text = dbmsType;
		if (text != null)
		{
			if (!(text == "SQLite"))
			{
				if (text == "Firebird")
				{
					return this.container.GetExportedValue<LegacyDatabaseFactory>();
				}
			}
			else
			{
				return this.container.GetExportedValue<ArchiveDatabaseFactory>();
			}
		}
		foreach (System.Lazy<Fb2Library.Data.IConnectionFactory, Fb2Library.IConnectionFactoryMetadata> factory in this.container.GetExports<Fb2Library.Data.IConnectionFactory, Fb2Library.IConnectionFactoryMetadata>())
		{
			if (factory.Metadata.ProviderName == dbmsType)
			{
				return factory.Value;
			}
		}
		// A name no factory is exported under throws here.
		throw new System.ArgumentOutOfRangeException(string.Empty);
	}
	public void OpenDatabaseFile(Fb2Library.Data.IConnectionFactory factory, string filename)
	{
		if (factory == null)
		{
			throw new System.ArgumentNullException("factory");
		}
		if (filename == null)
		{
			throw new System.ArgumentNullException("filename");
		}
		this.mainWindow.OpenDatabaseFile(factory, filename);
	}
}
