using System.ComponentModel.Composition;

using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Config;
using Fb2Library.Providers;

/// <summary>
/// <see cref="INetworkStatusProvider"/> that keeps the working mode in the network configuration section.
/// </summary>
[Export(typeof(INetworkStatusProvider))]
internal sealed class NetworkStatusProvider : INetworkStatusProvider
{
	private readonly IEventAggregator eventAggregator;
	private readonly IConfigManager configManager;

	private NetworkStatus networkStatus;

	/// <summary>
	/// Initializes a new instance of the <see cref="NetworkStatusProvider"/> class.
	/// </summary>
	/// <param name="eventAggregator">The event aggregator.</param>
	/// <param name="configManager">The configuration manager.</param>
	[ImportingConstructor]
	public NetworkStatusProvider(IEventAggregator eventAggregator, IConfigManager configManager)
	{
		this.eventAggregator = eventAggregator;
		this.configManager = configManager;

		// The starting mode is read from the settings; no change event is published for it.
		NetworkConfigSection config = configManager.GetConfigSection<NetworkConfigSection>(NetworkConfigSection.Name);
		this.networkStatus = config.WorkingMode;
	}

	public NetworkStatus NetworkStatus
	{
		get
		{
			return networkStatus;
		}
	}

	/// <summary>
	/// Switches the <see cref="INetworkStatusProvider"/> to <see cref="NetworkStatus.Online"/> mode
	/// </summary>
	public void GoOnline()
	{
		// Switching to the current mode does nothing: no event and no save.
		if (networkStatus != NetworkStatus.Online)
		{
			networkStatus = NetworkStatus.Online;
			OnNetworkStatusChanged();
		}
	}

	/// <summary>
	/// Switches the <see cref="INetworkStatusProvider"/> to <see cref="NetworkStatus.Offline"/> mode
	/// </summary>
	public void GoOffline()
	{
		if (networkStatus != NetworkStatus.Offline)
		{
			networkStatus = NetworkStatus.Offline;
			OnNetworkStatusChanged();
		}
	}

	/// <summary>
	/// The event is published before the settings are saved, so subscribers see the new mode even
	/// if the save throws.
	/// </summary>
	private void OnNetworkStatusChanged()
	{
		// Publish network status change event.
		eventAggregator.GetEvent<NetworkStatusChangedEvent>().Publish(new NetworkStatusChangedEventArgs(networkStatus));

		// Save network offline/online state in the configuration.
		NetworkConfigSection config = configManager.GetConfigSection<NetworkConfigSection>(NetworkConfigSection.Name);
		// The in-memory mode is already switched, so it is written here and persisted by
		// SaveChanges.
		config.WorkingMode = networkStatus;
		configManager.SaveChanges();
	}
}
