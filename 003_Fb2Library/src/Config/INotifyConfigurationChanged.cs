/*
 * Lets listeners subscribe to configuration changes through a ConfigurationChangedEventHandler.
 */
using Fb2Library.Events;

namespace Fb2Library.Config
{
	public interface INotifyConfigurationChanged
	{
		event ConfigurationChangedEventHandler ConfigurationChanged;
	}
}
