/*
 * Checks a release feed for a newer build of the running program and announces it through the
 * event aggregator. After MEF sets the imports, OnImportsSatisfied plans one check job from the
 * "updates" settings, and the application-ready event hands that job to the scheduler. The job's
 * handler downloads the RSS feed, keeps the entries for this process's platform, publishes the
 * newest version above both the running and the skipped version, and stores the check time.
 * Setting changes and network status changes cancel and rebuild the job through the shared
 * updatesCheckJob field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel.Syndication;
using System.Xml;
using Fb2Library.Config;
using Fb2Library.Events;
using Fb2Library.Scheduling;
using Fb2Library.EventBroker;
using Fb2Library.Providers;
using Fb2Library.Services;

[Export(typeof(IUpdatesManager))]
internal sealed class UpdatesManager : IUpdatesManager, IPartImportsSatisfiedNotification
{
	/// <summary>
	/// The one check job that is planned or submitted; null when checks are off, the mode doesn't
	/// repeat, or the network went offline.
	/// </summary>
	private Job updatesCheckJob;
	private IConfigManager configManager;
	private IEventAggregator eventAggregator;
	private INetworkStatusProvider networkStatusProvider;
	private readonly Scheduler scheduler = new Scheduler();

	public UpdatesManager()
	{
	}

	[Import(typeof(IConfigManager))]
	protected IConfigManager ConfigManager
	{
		set
		{
			this.configManager = value;
		}
	}

	[Import(typeof(IEventAggregator))]
	protected IEventAggregator EventAggregator
	{
		set
		{
			this.eventAggregator = value;
		}
	}

	[Import(typeof(INetworkStatusProvider))]
	protected INetworkStatusProvider NetworkStatusProvider
	{
		set
		{
			this.networkStatusProvider = value;
		}
	}

	private Version CurrentVersion
	{
		get
		{
			// A host that isn't the program (a test runner) has no entry assembly; the program's own stands for it.
			return (Assembly.GetEntryAssembly() ?? typeof(UpdatesManager).Assembly).GetName().Version;
		}
	}

	/// <summary>
	/// Matched against each download link's platform attribute, so a 32-bit process only picks up
	/// x86 builds.
	/// </summary>
	private string Platform
	{
		get
		{
			if (!Environment.Is64BitProcess)
			{
				return "x86";
			}
			return "x64";
		}
	}

	public void OnImportsSatisfied()
	{
		this.eventAggregator.GetEvent<ConfigurationChangedEvent>().Subscribe(ThreadOption.Background, new Action<ConfigurationChangedEventArgs>(this.OnConfigurationChanged));
		this.eventAggregator.GetEvent<ApplicationReadyEvent>().Subscribe(ThreadOption.Background, new Action<EventArgs>(this.OnConfigurationChanged));
		this.eventAggregator.GetEvent<NetworkStatusChangedEvent>().Subscribe(ThreadOption.Background, new Action<NetworkStatusChangedEventArgs>(this.OnConfigurationChanged));
		// The job is only built here, not submitted; the ApplicationReadyEvent handler submits it,
		// so no check runs before the application is ready.
		if (this.networkStatusProvider.NetworkStatus != NetworkStatus.Offline)
		{
			UpdatesConfigSection configSection = this.configManager.GetConfigSection<UpdatesConfigSection>("updates");
			if (configSection.CheckForUpdates)
			{
				Job job = new Job();
				switch (configSection.CheckMode)
				{
					case UpdatesCheckMode.CheckEveryStart:
						{
							job.Run.From(DateTime.Now).Once();
							break;
						}
					case UpdatesCheckMode.Interval:
						{
							this.OnConfigurationChanged(new JobSchedule(job), configSection);
							break;
						}
				}
				this.updatesCheckJob = job;
			}
		}
	}

	/// <summary>
	/// Sets an interval schedule so the first run falls one full period after the last check. With
	/// a frequency of 24 and a last check 20 hours ago, the first run is 4 hours from now, then
	/// every 24 hours.
	/// </summary>
	private void OnConfigurationChanged(JobSchedule schedule, UpdatesConfigSection configSection)
	{
		if (configSection.CheckMode == UpdatesCheckMode.Interval)
		{
			DateTime utcNow = DateTime.UtcNow;
			DateTime? lastChecked = configSection.LastChecked;
			TimeSpan? nullable = lastChecked.HasValue ? new TimeSpan?(utcNow - lastChecked.Value) : null;
			DateTime start;
			// No earlier check, a last check in the future (clock set back) or an overdue check
			// all start at once.
			if (!nullable.HasValue || nullable.Value < TimeSpan.Zero || nullable.Value >= TimeSpan.FromHours(configSection.CheckFrequency))
			{
				start = DateTime.Now;
			}
			else
			{
				start = DateTime.Now.Add(TimeSpan.FromHours(configSection.CheckFrequency) - nullable.Value);
			}
			schedule.From(start).Every.Hours(configSection.CheckFrequency);
		}
	}

	/// <summary>
	/// Rebuilds the job from the current settings; only the interval mode gets a new, already
	/// submitted job, so a check-at-start job is not re-created by a later change.
	/// </summary>
	private void OnConfigurationChanged()
	{
		Job job;
		Job job1 = this.updatesCheckJob;
		if (job1 != null)
		{
			this.scheduler.CancelJob(job1.JobId);
			this.updatesCheckJob = null;
		}
		UpdatesConfigSection configSection = this.configManager.GetConfigSection<UpdatesConfigSection>("updates");
		if (configSection.CheckForUpdates && configSection.CheckMode == UpdatesCheckMode.Interval)
		{
			Job job2 = new Job();
			this.OnConfigurationChanged(new JobSchedule(job2), configSection);
			this.scheduler.SubmitJob(job2, new Action<Job>(this.OnUpdatesCheck));
			job = job2;
		}
		else
		{
			job = null;
		}
		this.updatesCheckJob = job;
	}

	private static string GetAttachmentUrl(SyndicationItem item)
	{
		// Release-notes address taken from the item's enclosure extension element in the feed's
		// own namespace; null if the item has none.
		SyndicationElementExtension extension = item.ElementExtensions.FirstOrDefault<SyndicationElementExtension>((SyndicationElementExtension x) => {
			if (x.OuterName != "enclosure")
			{
				return false;
			}
			return x.OuterNamespace == "http://fb2library.com/rss";
		});
		if (extension == null)
		{
			return null;
		}
		return extension.GetObject<string>();
	}

	private static string GetVersionExtension(SyndicationLink link)
	{
		KeyValuePair<XmlQualifiedName, string> keyValuePair = link.AttributeExtensions.FirstOrDefault<KeyValuePair<XmlQualifiedName, string>>((KeyValuePair<XmlQualifiedName, string> x) => {
			if (x.Key.Name != "version")
			{
				return false;
			}
			return x.Key.Namespace == "http://fb2library.com/rss";
		});
		// FirstOrDefault yields a default pair with a null key when no attribute matches, which is
		// how a missing attribute is told apart.
		if (keyValuePair.Key == null)
		{
			return null;
		}
		return keyValuePair.Value;
	}

	private static bool HasVersionAttributeExtension(SyndicationLink link)
	{
		KeyValuePair<XmlQualifiedName, string> keyValuePair = link.AttributeExtensions.FirstOrDefault<KeyValuePair<XmlQualifiedName, string>>((KeyValuePair<XmlQualifiedName, string> x) => {
			if (x.Key.Name != "version")
			{
				return false;
			}
			return x.Key.Namespace == "http://fb2library.com/rss";
		});
		// An attribute that is present but empty counts as absent, so such links are never chosen.
		return keyValuePair.Key != null && !string.IsNullOrEmpty(keyValuePair.Value);
	}

	private static string GetBuildFlavorExtension(SyndicationLink link)
	{
		KeyValuePair<XmlQualifiedName, string> keyValuePair = link.AttributeExtensions.FirstOrDefault<KeyValuePair<XmlQualifiedName, string>>((KeyValuePair<XmlQualifiedName, string> x) => {
			if (x.Key.Name != "platform")
			{
				return false;
			}
			return x.Key.Namespace == "http://fb2library.com/rss";
		});
		if (keyValuePair.Key == null)
		{
			return null;
		}
		return keyValuePair.Value;
	}

	private static bool HasRelationshipTypeDownload(SyndicationLink link)
	{
		return link.RelationshipType == "download";
	}

	private static Version GetVersion(ApplicationUpdateInfo info)
	{
		return info.Version;
	}

	/// <summary>
	/// Returns an empty sequence when the download or XML parsing fails; other exceptions still
	/// reach the caller.
	/// </summary>
	private System.Collections.Generic.IEnumerable<ApplicationUpdateInfo> GetUpdateInfos(string channel)
	{
		Uri uri;
		SyndicationFeed feed;
		NetworkConfigSection section = this.configManager.GetConfigSection<NetworkConfigSection>(NetworkConfigSection.Name);
		WebClient client = new WebClient();
		client.Proxy = section.CreateProxy();
		try
		{
			Uri uri1 = new Uri("http://updates.example/updates");
			if (!string.IsNullOrEmpty(channel))
			{
				// The base address has no trailing slash, so by Uri resolution rules the channel
				// replaces the last path segment instead of being added after it.
				uri1 = new Uri(uri1, channel);
			}
			uri = uri1;
			using (Stream stream = client.OpenRead(uri))
			{
				// With a null resolver, external entities or DTDs named in the feed are not
				// fetched.
				using (XmlReader xmlReader = new XmlTextReader(stream) { XmlResolver = null })
				{
					Rss20FeedFormatter rss20FeedFormatter = new Rss20FeedFormatter();
					rss20FeedFormatter.ReadFrom(xmlReader);
					feed = rss20FeedFormatter.Feed;
				}
			}

			var updateInfos =
				from item in feed.Items
				select new
				{
					ReleaseNotesLink = UpdatesManager.GetAttachmentUrl(item),
					SyndicationLinks =
						from link in item.Links
						where UpdatesManager.HasRelationshipTypeDownload(link)
						select link
				};
			List<ApplicationUpdateInfo> applicationUpdateInfos = new List<ApplicationUpdateInfo>(feed.Items.Count());
			foreach (var updateInfo in updateInfos)
			{
				// Per item, the first download link with a non-empty version that matches this
				// process's platform is used; an item with no such link, or whose version won't
				// parse, is dropped.
				SyndicationLink syndicationLink = updateInfo.SyndicationLinks.FirstOrDefault(z => UpdatesManager.HasVersionAttributeExtension(z) && UpdatesManager.GetBuildFlavorExtension(z) == this.Platform);
				Version version;
				if (syndicationLink != null && Version.TryParse(UpdatesManager.GetVersionExtension(syndicationLink), out version))
				{
					ApplicationUpdateInfo applicationUpdateInfo = new ApplicationUpdateInfo(version);
					applicationUpdateInfo.ReleaseNotesLink = updateInfo.ReleaseNotesLink;
					applicationUpdateInfo.DownloadUri = syndicationLink.Uri;
					applicationUpdateInfo.Length = syndicationLink.Length;
					applicationUpdateInfo.MimeType = syndicationLink.MediaType;
					applicationUpdateInfos.Add(applicationUpdateInfo);
				}
			}
			return applicationUpdateInfos;
		}
		catch (WebException)
		{
			return Enumerable.Empty<ApplicationUpdateInfo>();
		}
		catch (XmlException)
		{
			return Enumerable.Empty<ApplicationUpdateInfo>();
		}
	}

	/// <summary>
	/// Runs on the scheduler for each job firing.
	/// </summary>
	private void OnUpdatesCheck(Job job)
	{
		UpdatesConfigSection configSection = this.configManager.GetConfigSection<UpdatesConfigSection>("updates");
		Version skippedVersion = configSection.SkippedVersion ?? new Version();
		ApplicationUpdateInfo latestVersionInfo = this.GetLatestVersionInfo(skippedVersion, configSection.UpdateChannel);
		if (latestVersionInfo != null)
		{
			ApplicationUpdateAvailableEventArgs applicationUpdateAvailableEventArg = new ApplicationUpdateAvailableEventArgs(latestVersionInfo);
			this.eventAggregator.GetEvent<ApplicationUpdateAvailableEvent>().Publish(applicationUpdateAvailableEventArg);
		}
		// Written even when nothing newer was found, because the interval schedule measures the
		// next run from this time.
		configSection.LastChecked = new DateTime?(DateTime.UtcNow);
		this.configManager.SaveChanges();
	}

	public ApplicationUpdateInfo GetLatestVersionInfo(string channel)
	{
		// A 0.0 skipped version excludes nothing, so only the running version limits the result.
		return this.GetLatestVersionInfo(new Version(), channel);
	}

	private ApplicationUpdateInfo GetLatestVersionInfo(Version skippedVersion, string channel)
	{
		// The list is sorted newest first, so the first entry above both limits is the answer.
		// With 2.1 and 2.0 in the feed, 1.9 running and 2.1 skipped, 2.0 is returned; null when
		// nothing qualifies.
		return this.GetUpdateInfos(channel).OrderByDescending<ApplicationUpdateInfo, Version>(UpdatesManager.GetVersion).FirstOrDefault<ApplicationUpdateInfo>((ApplicationUpdateInfo x) => x.Version > skippedVersion && x.Version > this.CurrentVersion);
	}

	private void OnConfigurationChanged(ConfigurationChangedEventArgs eventArgs)
	{
		string propertyName = eventArgs.PropertyName;
		// Only these three update settings rebuild the job; any other setting change is ignored.
		if (propertyName != "updatesCheckFrequency" && propertyName != "updatesCheck" && propertyName != "updatesCheckMode")
		{
			return;
		}
		this.OnConfigurationChanged();
	}

	/// <summary>
	/// Handler for ApplicationReadyEvent: submits the job built at import time, if any.
	/// </summary>
	private void OnConfigurationChanged(EventArgs eventArgs)
	{
		Job job = this.updatesCheckJob;
		if (job != null)
		{
			this.scheduler.SubmitJob(job, new Action<Job>(this.OnUpdatesCheck));
		}
	}

	private void OnConfigurationChanged(NetworkStatusChangedEventArgs eventArgs)
	{
		switch (eventArgs.NetworkStatus)
		{
			// Coming online rebuilds the job from the settings, which again yields a job only in
			// interval mode.
			case NetworkStatus.Online:
				{
					this.OnConfigurationChanged();
					return;
				}
			case NetworkStatus.Offline:
				{
					Job job = this.updatesCheckJob;
					if (job != null)
					{
						this.scheduler.CancelJob(job.JobId);
						this.updatesCheckJob = null;
					}
					break;
				}
			// Any other network status leaves the current job as it is.
			default:
				{
					return;
				}
		}
	}
}
