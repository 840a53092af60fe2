/*
 * Wraps an analytics monitor for export through MEF and forwards every tracking, logging and event
 * call to an inner monitor while holding a reader lock. Once the imports are set,
 * OnImportsSatisfied builds the inner monitor from the configured proxy and the current network
 * status. It then subscribes to network-status changes and loads or creates an installation id
 * kept in machine isolated storage. On each status change the handler takes the write lock,
 * disposes and rebuilds the monitor, and starts it again if the user has accepted. Read locks let
 * tracking calls run at the same time, while the write lock keeps them away from a monitor that is
 * being replaced or disposed.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.IsolatedStorage;
using Fb2Library;
using Fb2Library.Config;
using Fb2Library.Events;
using Fb2Library.EventBroker;
using Fb2Library.Providers;
using Fb2Library.Services;
using EQATEC.Analytics.Monitor;
using ThreadOption = Fb2Library.EventBroker.ThreadOption;
using System.Threading;
using System.Xml.Serialization;
using ProxyServerSettings = Fb2Library.Config.ProxyServerSettings;

[Export(typeof(IAnalyticsMonitor))]
internal sealed class AnalyticsMonitorAdapter : IAnalyticsMonitor, IPartImportsSatisfiedNotification, IDisposable
{
	/// <summary>
	/// Replaced only while the write lock is held; callers read it under the read lock.
	/// </summary>
	private volatile IAnalyticsMonitor monitor;
	private IConfigManager configManager;
	private IEventAggregator eventAggregator;
	private INetworkStatusProvider networkStatusProvider;
	private readonly ReaderWriterLockSlim monitorLock = new ReaderWriterLockSlim();

	[Import(typeof (IConfigManager))]
	protected IConfigManager ConfigManager
	{
		set { configManager = value; }
	}

	[Import(typeof (IEventAggregator))]
	protected IEventAggregator EventAggregator
	{
		set { eventAggregator = value; }
	}

	[Import(typeof (INetworkStatusProvider))]
	protected INetworkStatusProvider NetworkStatusProvider
	{
		set { networkStatusProvider = value; }
	}

	/// <summary>
	/// MEF calls this only after all three imports are set, and CreateMonitor needs the config
	/// manager and network status provider, so the monitor cannot be built any earlier.
	/// </summary>
	public void OnImportsSatisfied()
	{
		monitor = CreateMonitor();
		// PublisherThread runs the handler on whichever thread publishes the status change, so it
		// must take the lock itself.
		eventAggregator.GetEvent<NetworkStatusChangedEvent>().Subscribe(ThreadOption.PublisherThread, OnNetworkStatusChanged);
		try
		{
			XmlSerializer serializer = new XmlSerializer(typeof(XmlStatisticsData));
			IsolatedStorageFile store = IsolatedStorageFile.GetMachineStoreForAssembly();
			// The first run stores a new GUID, and later runs read it back, so the analytics
			// service sees the same installation id across restarts.
			if (store.FileExists("FileStatisticsId.dat"))
			{
				using (IsolatedStorageFileStream readStream = new IsolatedStorageFileStream("FileStatisticsId.dat", FileMode.Open, FileAccess.Read, store))
				{
					XmlStatisticsData data = (XmlStatisticsData)serializer.Deserialize(readStream);
					monitor.SetInstallationInfo(data.Id);
				}
			}
			else
			{
				XmlStatisticsData data = new XmlStatisticsData();
				// "D" format is 32 hex digits in hyphenated 8-4-4-4-12 groups.
				data.Id = Guid.NewGuid().ToString("D");
				using (IsolatedStorageFileStream writeStream = new IsolatedStorageFileStream("FileStatisticsId.dat", FileMode.Create, FileAccess.Write, store))
				{
					serializer.Serialize(writeStream, data);
					monitor.SetInstallationInfo(data.Id);
				}
			}
		}
		catch (Exception) { }
	}

	private IAnalyticsMonitor CreateMonitor()
	{
		AnalyticsMonitorSettings settings = new AnalyticsMonitorSettings("YOUR_ANALYTICS_PRODUCT_ID");
		NetworkConfigSection _cs = configManager.GetConfigSection<NetworkConfigSection>(FB2LibraryConfigSections.Network);
		ProxySettingsElement cfg = _cs.HttpProxy;
		// A proxy is set only in ConnectThrough mode; for example, server "proxy" and port 8080
		// give "http=proxy:8080;https=proxy:8080".
		if (cfg.Mode == ProxyServerSettings.ConnectThrough)
		{
			ProxyConfiguration proxy = new ProxyConfiguration();
			proxy.ProxyConnectionStr = string.Format("http={0}:{1};https={0}:{1}", cfg.ProxyServer, cfg.Port);
			proxy.ProxyUserName = cfg.UserName;
			proxy.ProxyPass = cfg.PlainTextPassword;
			settings.ProxyConfig = proxy;
		}

		// Taken as a snapshot when the monitor is created, which is why OnNetworkStatusChanged
		// rebuilds the monitor instead of changing this setting.
		settings.SynchronizeAutomatically = networkStatusProvider.NetworkStatus == NetworkStatus.Online;

		return AnalyticsMonitorFactory.Create(settings);
	}

	public void Start()
	{
		monitorLock.EnterReadLock();
		try
		{
			monitor.Start();
		}
		finally
		{
			monitorLock.ExitReadLock();
		}
	}

	public void Stop()
	{
		monitorLock.EnterReadLock();
		try
		{
			monitor.Stop();
		}
		finally
		{
			monitorLock.ExitReadLock();
		}
	}

	/// <summary>
	/// The write lock waits for any forwarding call still in progress before the inner monitor is
	/// disposed.
	/// </summary>
	public void Dispose()
	{
		monitorLock.EnterWriteLock();
		try
		{
			monitor.Dispose();
		}
		finally
		{
			monitorLock.ExitWriteLock();
		}
	}

	public void TrackException(Exception exception)
	{
		monitorLock.EnterReadLock();
		try
		{
			monitor.TrackException(exception);
		}
		finally
		{
			monitorLock.ExitReadLock();
		}
	}

	public void TrackException(Exception exception, string message)
	{
		monitorLock.EnterReadLock();
		try
		{
			monitor.TrackException(exception, message);
		}
		finally
		{
			monitorLock.ExitReadLock();
		}
	}

	public void TrackException(Exception exception, string message, params object[] args)
	{
		monitorLock.EnterReadLock();
		try
		{
			monitor.TrackException(exception, message, args);
		}
		finally
		{
			monitorLock.ExitReadLock();
		}
	}

	public void TrackFeature(string featureName)
	{
		monitorLock.EnterReadLock();
		try
		{
			monitor.TrackFeature(featureName);
		}
		finally
		{
			monitorLock.ExitReadLock();
		}
	}

	public void TrackFeatureStart(string featureName)
	{
		monitorLock.EnterReadLock();
		try
		{
			monitor.TrackFeatureStart(featureName);
		}
		finally
		{
			monitorLock.ExitReadLock();
		}
	}

	public void TrackFeatureStop(string featureName)
	{
		monitorLock.EnterReadLock();
		try
		{
			monitor.TrackFeatureStop(featureName);
		}
		finally
		{
			monitorLock.ExitReadLock();
		}
	}

	public void TrackFeatureCancel(string featureName)
	{
		monitorLock.EnterReadLock();
		try
		{
			monitor.TrackFeatureCancel(featureName);
		}
		finally
		{
			monitorLock.ExitReadLock();
		}
	}

	public void TrackFeatureValue(string featureName, long featureValue)
	{
		monitorLock.EnterReadLock();
		try
		{
			monitor.TrackFeatureValue(featureName, featureValue);
		}
		finally
		{
			monitorLock.ExitReadLock();
		}
	}

	public void SendLog(string message)
	{
		monitorLock.EnterReadLock();
		try
		{
			monitor.SendLog(message);
		}
		finally
		{
			monitorLock.ExitReadLock();
		}
	}

	public void SendLog(string message, params object[] args)
	{
		monitorLock.EnterReadLock();
		try
		{
			monitor.SendLog(message, args);
		}
		finally
		{
			monitorLock.ExitReadLock();
		}
	}

	public IInstallationSettings SetInstallationInfo(string installationID)
	{
		monitorLock.EnterReadLock();
		try
		{
			return monitor.SetInstallationInfo(installationID);
		}
		finally
		{
			monitorLock.ExitReadLock();
		}
	}

	/// <summary>
	/// Handlers are attached to whichever inner monitor is current at the time of the call.
	/// </summary>
	public event EventHandler<VersionAvailableEventArgs> VersionAvailable
	{
		add
		{
			monitorLock.EnterReadLock();
			try
			{
				monitor.VersionAvailable += value;
			}
			finally
			{
				monitorLock.ExitReadLock();
			}
		}
		remove
		{
			monitorLock.EnterReadLock();
			try
			{
				monitor.VersionAvailable -= value;
			}
			finally
			{
				monitorLock.ExitReadLock();
			}
		}
	}

	private void OnNetworkStatusChanged(NetworkStatusChangedEventArgs eventArgs)
	{
		// Exclusive, so no forwarding call can reach the old monitor after it is disposed or see
		// the field half-replaced.
		monitorLock.EnterWriteLock();
		try
		{
			monitor.Dispose();

			monitor = CreateMonitor();

			UserAcceptanceInfo userAccept = new UserAcceptanceInfo();
			// The new monitor starts only if acceptance is Accepted; otherwise it stays stopped,
			// even when the monitor it replaced was running.
			if (userAccept.AcceptState == UserAcceptState.Accepted)
			{
				monitor.Start();
			}
		}

		finally
		{
			monitorLock.ExitWriteLock();
		}
	}
}
