/*
 * Holds the configured databases, each reachable by string key or by index.
 */
namespace Fb2Library.Config
{
	public interface IDatabaseConfigSection
	{
		IConfigurationElementCollection<string, IDatabaseSettingsElement> Databases { get; }
	}
}
