// Stand-in for EQATEC.Analytics.Monitor (not served here): the factory gives a monitor that records
// nothing and sends nothing.
using System;

namespace EQATEC.Analytics.Monitor
{
	/// <summary>
	/// Create ignores its settings, product id and proxy included; every monitor method returns at
	/// once and VersionAvailable is never raised, so update handlers never run.
	/// </summary>
	public static class AnalyticsMonitorFactory
	{
		public static IAnalyticsMonitor Create(AnalyticsMonitorSettings settings)
		{
			return new NullAnalyticsMonitor();
		}

		private sealed class NullAnalyticsMonitor : IAnalyticsMonitor, IInstallationSettings
		{
			public event EventHandler<VersionAvailableEventArgs> VersionAvailable;

			public void Start() { }
			public void Stop() { }
			public void TrackException(Exception exception) { }
			public void TrackException(Exception exception, string message) { }
			public void TrackException(Exception exception, string message, params object[] args) { }
			public void TrackFeature(string featureName) { }
			public void TrackFeatureStart(string featureName) { }
			public void TrackFeatureStop(string featureName) { }
			public void TrackFeatureCancel(string featureName) { }
			public void TrackFeatureValue(string featureName, long featureValue) { }
			public void SendLog(string message) { }
			public void SendLog(string message, params object[] args) { }

			public IInstallationSettings SetInstallationInfo(string installationID)
			{
				return this;
			}

			public void Dispose() { }
		}
	}

	public class AnalyticsMonitorSettings
	{
		public AnalyticsMonitorSettings(string productId)
		{
		}

		public ProxyConfiguration ProxyConfig { get; set; }
		public bool SynchronizeAutomatically { get; set; }
	}

	public class ProxyConfiguration
	{
		public string ProxyConnectionStr { get; set; }
		public string ProxyUserName { get; set; }
		public string ProxyPass { get; set; }
	}
}
