/*
 * Connection factory metadata: provider name, handled file extensions, and the settings and
 * options types.
 */
using System;

using Fb2Library.Data;

namespace Fb2Library
{
	public interface IConnectionFactoryMetadata
	{
		string ProviderName { get; }

		string[] Extensions { get; }

		Type ConnectionSettings { get; }

		Type CreateDbOptions { get; }
	}
}
