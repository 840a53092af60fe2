using System;
using Fb2Library.EventBroker;
using Fb2Library.Services;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="ApplicationUpdateAvailableEvent"/>.
    /// </summary>
    public class ApplicationUpdateAvailableEventArgs : EventArgs {
        private readonly ApplicationUpdateInfo updateInfo;

        public ApplicationUpdateAvailableEventArgs(ApplicationUpdateInfo updateInfo) {
            this.updateInfo = updateInfo;
        }

        public Version Version {
            get { return updateInfo.Version; }
        }

        /// <summary>
        /// The release notes of the new version; null when the feed names none.
        /// </summary>
        public Uri ChangesUri {
            get { return updateInfo.ReleaseNotesLink != null ? new Uri(updateInfo.ReleaseNotesLink) : null; }
        }

        public string ReleaseNotesLink {
            get { return updateInfo.ReleaseNotesLink; }
        }

        public Uri DownloadUri {
            get { return updateInfo.DownloadUri; }
        }
    }

    /// <summary>
    /// Событие публикуется при установление наличия новой версии Fb2Library.
    /// </summary>
    public class ApplicationUpdateAvailableEvent : CompositePresentationEvent<ApplicationUpdateAvailableEventArgs> { }
}
