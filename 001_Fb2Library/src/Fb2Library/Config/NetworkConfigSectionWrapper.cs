/*
 * Keeps an editable copy of the section's downloads path, notifying listeners only when it really
 * changes, and writes it back on AcceptChanges or restores it on RejectChanges.
 */
namespace Fb2Library.Config
{
	public sealed class NetworkConfigSectionWrapper : ConfigSectionWrapper
	{
		private readonly NetworkConfigSection configSection;
		private string downloadsPath;

		public NetworkConfigSectionWrapper(NetworkConfigSection configSection)
			: base(configSection)
		{
			this.configSection = configSection;
			// Copied once here; edits stay local until AcceptChanges.
			downloadsPath = configSection.DownloadsPath.Path;
		}

		public string DownloadsPathValue
		{
			get { return downloadsPath; }
			set
			{
				if (downloadsPath != value)
				{
					downloadsPath = value;
					NotifyPropertyChanged("DownloadsPathValue");
				}
			}
		}

		public override void AcceptChanges()
		{
			base.AcceptChanges();
			configSection.DownloadsPath.Path = downloadsPath;
		}

		public override void RejectChanges()
		{
			base.RejectChanges();
			DownloadsPathValue = configSection.DownloadsPath.Path;
		}
	}
}
