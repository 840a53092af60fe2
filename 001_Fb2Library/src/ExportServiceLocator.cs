/*
 * Resolves services for the service-locator base class from a MEF export provider. Single lookups
 * use the given key, or the type's contract name when the key is null. Bulk lookups return every
 * exported value under the type's contract name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Fb2Library.Services;

internal sealed class ExportServiceLocator: ServiceLocatorImplBase
{
	private System.ComponentModel.Composition.Hosting.ExportProvider exportProvider;

	public ExportServiceLocator( ExportProvider exportProvider )
	{
		this.exportProvider = exportProvider;
	}

	protected override object DoGetInstance( Type serviceType, string key )
	{
		if( key == null )
			key = AttributedModelServices.GetContractName( serviceType );
		IEnumerable<Lazy<object>> exports = exportProvider.GetExports<object>( key );
		// When several exports match, only the first one's value is returned. When none match,
		// ActivationException is raised with the contract name.
		if( exports.Any() )
			return exports.First().Value;
		else
			throw new ActivationException( string.Format( "Export not found; contract name: {0}", key ) );
	}

	protected override IEnumerable<object> DoGetAllInstances( Type serviceType )
	{
		IEnumerable<object> exports = exportProvider.GetExportedValues<object>( AttributedModelServices.GetContractName( serviceType ) );
		return exports;
	}
}
