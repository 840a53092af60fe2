/*
 * Options page that shows and edits the update settings stored in the "updates" configuration
 * section, and lets the user check for a new version on demand. Once composition supplies the
 * config manager, the section is wrapped and exposed through a dependency property for XAML
 * binding. Changes to a few of the wrapper's properties are republished on the event aggregator
 * under an "updates." prefix. The check command asks the updates manager for the latest version on
 * the chosen channel and shows either an update dialog or a no-updates dialog. It then records the
 * check time and saves the configuration, while AcceptChanges commits the wrapper's pending edits.
 */
namespace Fb2Library.Options
{

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Fb2Library.Config;
    using Fb2Library.Dialogs;
    using Fb2Library.EventBroker;
    using Fb2Library.Events;
    using Fb2Library.Properties;
    using Fb2Library.Services;

    /// <summary>
    /// Interaction logic for UpdatesOptionsPage.xaml
    /// </summary>
    [ExportOptionPage("/Options/UpdatesOptionsPage.xaml", "UpdatesOptionsPage_CategoryName", Position = 1, ResourceType = typeof(Strings))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class UpdatesOptionsPage : Page, IOptionsPage, IPartImportsSatisfiedNotification
    {

        /// <summary>
        /// Backing store for UpdatesConfigSection; it defaults to null until OnImportsSatisfied
        /// assigns the wrapper, so bindings against it resolve nothing before composition.
        /// </summary>
        public static readonly DependencyProperty UpdatesConfigSectionProperty = DependencyProperty.Register("UpdatesConfigSection",
                                                                                                             typeof(UpdatesConfigWrapper),
                                                                                                             typeof(UpdatesOptionsPage),
                                                                                                             new UIPropertyMetadata(null));

        /// <summary>
        /// Routed command identity for the manual update check, created once per type and shared by
        /// every page instance.
        /// </summary>
        public static RoutedCommand CheckForUpdatesCommand = new RoutedCommand("CheckForUpdates", typeof(UpdatesOptionsPage));

        /// <summary>
        /// Maps a check interval in hours to its display label; exposed only through the sorted
        /// CheckFrequency sequence.
        /// </summary>
        private readonly IDictionary<int, string> checkFrequency;
        /// <summary>
        /// Maps a channel key to its display label, with the empty key carrying the default channel
        /// label; exposed only through Channels.
        /// </summary>
        private readonly IDictionary<string, string> channels;

        /// <summary>
        ///     Gets or sets the <see cref="EventBroker.IEventAggregator" /> used to acccess events in composite presentation
        ///     event system.
        /// </summary>
        /// <value>
        ///     The <see cref="EventBroker.IEventAggregator" /> used to acccess events in composite presentation
        ///     event system.
        /// </value>
        public UpdatesOptionsPage()
        {
            this.InitializeComponent();
            // Hours between checks, and the channel names the update feed's address ends with.
            this.checkFrequency = new Dictionary<int, string>
                {
                    { 1, Strings.UpdatesOptionsPage_CheckFrequency_Hourly },
                    { 24, Strings.UpdatesOptionsPage_CheckFrequency_Daily },
                    { 168, Strings.UpdatesOptionsPage_CheckFrequency_Weekly },
                    { 720, Strings.UpdatesOptionsPage_CheckFrequency_Monthly }
                };
            this.channels = new Dictionary<string, string>
                {
                    { string.Empty, Strings.UpdatesOptionsPage_DefaultReleaseChannel },
                    { "beta", Strings.UpdatesOptionsPage_BetaReleaseChannel },
                    { "eap", Strings.UpdatesOptionsPage_EAPReleaseChannel },
                    { "milestone", Strings.UpdatesOptionsPage_MilestoneReleasChannel }
                };
        }

        /// <summary>
        /// Injected by composition and used only to publish the forwarded configuration change
        /// events.
        /// </summary>
        [Import(typeof(IEventAggregator))]
        protected IEventAggregator EventAggregator { private get; set; }

        /// <summary>
        ///     Gets the configuration manager attached to the group owner.
        /// </summary>
        /// <value>
        ///     The <see cref="Config.IConfigManager" /> object representing manager bound to
        ///     the group owner.
        /// </value>
        [Import(typeof(IConfigManager))]
        protected IConfigManager Manager { private get; set; }

        /// <summary>
        /// Supplies the latest version info for a channel during a manual check.
        /// </summary>
        [Import(typeof(IUpdatesManager))]
        protected IUpdatesManager UpdatesManager { private get; set; }

        internal UpdatesConfigWrapper UpdatesConfigSection
        {
            get
            {
                return (UpdatesConfigWrapper)GetValue(UpdatesConfigSectionProperty);
            }

            set
            {
                SetValue(UpdatesConfigSectionProperty, value);
            }
        }

        public IEnumerable<KeyValuePair<int, string>> CheckFrequency
        {
            get
            {
                // Sorted by hours, so the list reads 1, 24, 168, 720, which is hourly, daily,
                // weekly, monthly; a new ordered sequence is produced on each get.
                return this.checkFrequency.OrderBy(x => x.Key);
            }
        }

        public IEnumerable<KeyValuePair<string, string>> Channels
        {
            get
            {
                // Sorted with the default string comparer, so the empty default key comes first,
                // followed by beta, eap and milestone.
                return this.channels.OrderBy(x => x.Key);
            }
        }

        #region IOptionsPage Members

        /// <summary>
        /// Called by composition after every import is set, which is the first point where Manager
        /// can be used; it wraps the "updates" section and subscribes to its changes.
        /// </summary>
        public void OnImportsSatisfied()
        {
            UpdatesConfigSection = new UpdatesConfigWrapper(Manager.GetConfigSection<UpdatesConfigSection>("updates"));
            UpdatesConfigSection.ConfigurationChanged += this.HandleConfigurationChanged;
        }

        /// <summary>
        /// Commits the wrapper's pending edits; the null check covers a call made before
        /// OnImportsSatisfied has created the wrapper.
        /// </summary>
        public void AcceptChanges()
        {
            foreach (ConfigSectionWrapper wrapper in new ConfigSectionWrapper[] { UpdatesConfigSection })
            {
                if (wrapper != null)
                {
                    wrapper.AcceptChanges();
                }
            }
        }

        public void RejectChanges()
        {
        }

        #endregion

        /// <summary>
        /// Starts the URI through the shell so the system's default handler opens it; a
        /// Win32Exception from a failed start is swallowed and nothing is shown to the user.
        /// </summary>
        private static void AnalyticsHyperlink_RequestNavigate(Uri uri)
        {
            var process = new ProcessStartInfo();
            process.FileName = uri.ToString();
            process.UseShellExecute = true;
            try
            {
                Process.Start(process);
            }
            catch (Win32Exception)
            {
                // Do not handle
            }
        }

        private void HandleCheckForUpdatesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // This is the raw config section, not the wrapper; it receives LastChecked and
            // SkippedVersion before SaveChanges persists them.
            var manager = this.Manager.GetConfigSection<UpdatesConfigSection>("updates");
            // The time is stamped on the wrapper before the lookup, so it is recorded even when no
            // update is found; it is copied to the raw section at the end.
            this.UpdatesConfigSection.LastChecked = DateTime.UtcNow;

            // A null result leads to the no-updates dialog below; a non-null one leads to the
            // update dialog.
            var latestVersionInfo = this.UpdatesManager.GetLatestVersionInfo(UpdatesConfigSection.UpdateChannel);
            if (latestVersionInfo != null)
            {
                var dialog = new Dialogs.UpdateAvailableDialog();
                dialog.Title = Strings.TaskDialogTitle;
                dialog.Owner = Window.GetWindow(this);
                dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.SecurityShieldBlue);
                dialog.UpdateVersion = latestVersionInfo.Version;
                // Command link IDs are matched by the switch after Show returns: 0 download, 1
                // release notes, 2 remind later, 3 ignore.
                dialog.CommandLinks.Add(new TaskDialogButtonData(0, Strings.UpdateAvailableDialog_DownloadNow, null, true));
                // The release notes link is offered only when the version info carries a non-empty
                // link.
                if (!String.IsNullOrEmpty(latestVersionInfo.ReleaseNotesLink))
                {
                    dialog.CommandLinks.Add(new TaskDialogButtonData(1, Strings.UpdateAvailableDialog_ReleaseNotes, null));
                }

                dialog.CommandLinks.Add(new TaskDialogButtonData(2, Strings.UpdateAvailableDialog_RemindMeLater, null));
                dialog.CommandLinks.Add(new TaskDialogButtonData(3, Strings.UpdateAvailableDialog_IgnoreThisUpdate, null));
                dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
                dialog.Show();
                // A null ButtonData leaves every setting untouched apart from LastChecked.
                if (dialog.Result.ButtonData != null)
                {
                    switch (dialog.Result.ButtonData.Value)
                    {
                        case 2:
                            // Remind me later, do nothing
                            break;
                        case 0:
                            // Download now, open download url
                            var downloadUri = latestVersionInfo.DownloadUri;
                            // Without an absolute http or https download URI, the application website is opened instead.
                            if (downloadUri == null || !downloadUri.IsAbsoluteUri ||
                                (downloadUri.Scheme != Uri.UriSchemeHttp && downloadUri.Scheme != Uri.UriSchemeHttps))
                            {
                                downloadUri = new Uri(Constants.ApplicationWebsite);
                            }

                            // For example, a relative URI or one with an ftp scheme has already
                            // been replaced by the application website at this point.
                            AnalyticsHyperlink_RequestNavigate(downloadUri);
                            break;
                        case 1:
                            // Open release notes
                            Uri releaseNotesUri;
                            // The link is checked again here: it must parse as an absolute http or
                            // https URI, otherwise choosing this button opens nothing.
                            if (!String.IsNullOrEmpty(latestVersionInfo.ReleaseNotesLink) && Uri.TryCreate(latestVersionInfo.ReleaseNotesLink, UriKind.Absolute, out releaseNotesUri) &&
                                (releaseNotesUri.Scheme == Uri.UriSchemeHttp || releaseNotesUri.Scheme == Uri.UriSchemeHttps))
                            {
                                AnalyticsHyperlink_RequestNavigate(releaseNotesUri);
                            }
                            break;
                        // Records the offered version as skipped on the raw section; the
                        // SaveChanges call at the end persists it.
                        case 3:
                            // Ignore this update
                            manager.SkippedVersion = latestVersionInfo.Version;
                            break;
                    }
                }
            }
            else
            {
                // Shown when no version info is returned; it has only a Cancel button and its
                // result is not read.
                var dialog = new TaskDialog();
                dialog.Title = Strings.TaskDialogTitle;
                dialog.Header = Strings.UpdatesOptionsPage_NoUpdatesFoundHeader;
                dialog.Content = Strings.UpdatesOptionsPage_NoUpdatesFoundContent;
                dialog.Owner = Window.GetWindow(this);
                dialog.MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.SecurityShieldBlue);
                dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
                dialog.Show();
            }

            // Copies the time stamped earlier from the wrapper to the section, then saves in one
            // call, so the check time and any skipped version are written together.
            manager.LastChecked = UpdatesConfigSection.LastChecked;
            Manager.SaveChanges();
        }

        /// <summary>
        /// Forwards only LastChecked, LastRunVersion and UpdateChannel changes; any other property
        /// name returns without publishing.
        /// </summary>
        private void HandleConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "LastChecked":
                case "LastRunVersion":
                case "UpdateChannel":
                    break;
                default:
                    return;
            }

            // The published name is prefixed with the section key, so UpdateChannel becomes
            // "updates.UpdateChannel".
            EventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(new ConfigurationChangedEventArgs("updates." + e.PropertyName));
        }
    }
}
