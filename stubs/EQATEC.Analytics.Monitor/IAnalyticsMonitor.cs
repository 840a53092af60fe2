// Stand-in for EQATEC.Analytics.Monitor (not served here): only the members Fb2Library calls.
using System;

namespace EQATEC.Analytics.Monitor
{
	/// <summary>
	/// The monitor contract; here IInstallationSettings and VersionAvailableEventArgs declare no
	/// members at all.
	/// </summary>
	public interface IAnalyticsMonitor : IDisposable
	{
		event EventHandler<VersionAvailableEventArgs> VersionAvailable;

		void Start();
		void Stop();
		void TrackException(Exception exception);
		void TrackException(Exception exception, string message);
		void TrackException(Exception exception, string message, params object[] args);
		void TrackFeature(string featureName);
		void TrackFeatureStart(string featureName);
		void TrackFeatureStop(string featureName);
		void TrackFeatureCancel(string featureName);
		void TrackFeatureValue(string featureName, long featureValue);
		void SendLog(string message);
		void SendLog(string message, params object[] args);
		IInstallationSettings SetInstallationInfo(string installationID);
	}

	public interface IInstallationSettings
	{
	}

	public class VersionAvailableEventArgs : EventArgs
	{
	}
}
