/*
 * Wraps the online-library configuration section for editing. The password is kept encrypted in
 * memory with Windows DPAPI under the current user's scope, and the download mirrors are kept in
 * an observable collection of wrappers. Edits stay in the wrapper until AcceptChanges copies the
 * decrypted password and each accepted mirror back into the section, while RejectChanges rebuilds
 * the mirror list from the section. A collection-change handler keeps each mirror's Index
 * one-based and in step with its position.
 */
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Threading;
using Fb2Library.Config;

public sealed class OnlineLibraryConfigWrapper : ConfigSectionWrapper
{
	private readonly OnlineLibraryConfigSection configSection;
	/// <summary>
	/// Holds only DPAPI output; null means no password was stored, which the getter reports as
	/// null.
	/// </summary>
	private byte[] encryptedPassword;
	private readonly ObservableCollection<DownloadMirrorElementWrapper> mirrors;

	public OnlineLibraryConfigWrapper(OnlineLibraryConfigSection configSection)
		: base(configSection)
	{
		this.configSection = configSection;
		if (configSection.PlainTextPassword != null) {
			encryptedPassword = ProtectedData.Protect(
				Encoding.UTF8.GetBytes(configSection.PlainTextPassword),
				null,
				DataProtectionScope.CurrentUser);
		}
		mirrors = new ObservableCollection<DownloadMirrorElementWrapper>();
		// Subscribed before the initial fill so mirrors loaded from the section get indexes 1, 2,
		// 3 and so on as they are added.
		mirrors.CollectionChanged += OnMirrorsCollectionChanged;
		foreach (MirrorConfigElement mirrorElement in configSection.Mirrors) {
			mirrors.Add(new DownloadMirrorElementWrapper(mirrorElement));
		}
	}

	private void OnMirrorsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		uint index;
		switch (e.Action) {
			case NotifyCollectionChangedAction.Add:
				// Numbering is one-based: the pre-increment gives the first new item
				// NewStartingIndex + 1, e.g. an item added at position 2 gets Index 3.
				index = (uint)e.NewStartingIndex;
				foreach (DownloadMirrorElementWrapper mirror in e.NewItems) {
					mirror.Index = (int?)++index;
				}
				break;
			case NotifyCollectionChangedAction.Remove:
				// After a removal every mirror from the removed position onward is renumbered,
				// e.g. removing position 1 of four leaves indexes 1, 2, 3.
				if (e.OldStartingIndex >= 0) {
					index = (uint)e.OldStartingIndex;
					for (int i = e.OldStartingIndex; i < mirrors.Count; i++) {
						mirrors[i].Index = (int?)++index;
					}
				}
				break;
			case NotifyCollectionChangedAction.Move:
			case NotifyCollectionChangedAction.Replace:
				// Move and Replace renumber the whole list later, at DataBind priority on the
				// current thread's dispatcher, rather than inside the change notification.
				Dispatcher.CurrentDispatcher.BeginInvoke(
					DispatcherPriority.DataBind,
					new Action(OnMirrorOrderChanged));
				break;
			default:
				break;
		}
	}

	public string PlainTextPassword
	{
		get
		{
			if (encryptedPassword == null) {
				return null;
			}
			try {
				var decryptedPassword = ProtectedData.Unprotect(
					encryptedPassword,
					null,
					DataProtectionScope.CurrentUser);
				return Encoding.UTF8.GetString(decryptedPassword);
			} catch (CryptographicException) {
				// Password is broken, not suitable for current user.
				return null;
			}
		}
		set
		{
			// Null or empty input still encrypts zero bytes, so afterwards the getter returns an
			// empty string rather than null.
			byte[] binaryPassword = new byte[0];
			if (!string.IsNullOrEmpty(value)) {
				binaryPassword = Encoding.UTF8.GetBytes(value);
			}
			encryptedPassword = ProtectedData.Protect(
				binaryPassword,
				null,
				DataProtectionScope.CurrentUser);
		}
	}

	public ObservableCollection<DownloadMirrorElementWrapper> Mirrors { get { return mirrors; } }

	public override void AcceptChanges()
	{
		base.AcceptChanges();
		// Writes the decrypted value; if decryption fails for this user the section receives null.
		configSection.PlainTextPassword = PlainTextPassword;
		// The section's list is rebuilt in wrapper order, so a reorder made in the wrapper becomes
		// the saved order.
		configSection.Mirrors.Clear();
		foreach (var mirror in mirrors) {
			mirror.AcceptChanges();
			configSection.Mirrors.Add((MirrorConfigElement)mirror.ConfigSection);
		}
	}

	public override void RejectChanges()
	{
		base.RejectChanges();
		// Clearing raises Reset, which the handler ignores; the re-adds that follow renumber from
		// 1.
		mirrors.Clear();
		foreach (MirrorConfigElement mirrorElement in configSection.Mirrors) {
			mirrors.Add(new DownloadMirrorElementWrapper(mirrorElement));
		}
	}

	private void OnMirrorOrderChanged()
	{
		for (var i = 0; i < mirrors.Count; i++) {
			var mirror = mirrors[i];
			mirror.Index = (int?)(i + 1);
		}
	}
}
