/*
 * Lists the states a module can be in, from NotLoaded to Initialized.
 */
namespace Fb2Library.Modularity
{
	public enum ModuleState
	{
		NotLoaded,
		LoadingTypes,
		ReadyForInitialization,
		Initializing,
		Initialized
	}
}
