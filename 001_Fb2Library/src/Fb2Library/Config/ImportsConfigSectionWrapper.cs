/*
 * Holds editable string copies of the five import folder paths so a settings view can bind to them
 * without touching the section. The constructor takes a snapshot through the section's path
 * getters, so any unset paths already hold their defaults. Each setter raises a change
 * notification only when the value actually differs. AcceptChanges writes the copies back into the
 * section's path elements. RejectChanges reloads them through the setters, so a notification fires
 * for every path that reverts.
 */
namespace Fb2Library.Config
{
	public sealed class ImportsConfigSectionWrapper : ConfigSectionWrapper
	{
		private readonly ImportsConfigSection _configSection;
		private string _badPath;
		private string _tempPath;
		private string _sourcesPath;
		private string _dupesPath;
		private string _oldPath;

		public ImportsConfigSectionWrapper(ImportsConfigSection configSection)
			: base(configSection)
		{
			_configSection = configSection;
			_badPath = configSection.BadPath.Path;
			_tempPath = configSection.TempPath.Path;
			_sourcesPath = configSection.SourcesPath.Path;
			_dupesPath = configSection.DupesPath.Path;
			_oldPath = configSection.OldPath.Path;
		}

		public string BadPathValue
		{
			get { return _badPath; }
			set
			{
				// Comparing first stops assignments of the same value from raising PropertyChanged
				// events.
				if (_badPath != value)
				{
					_badPath = value;
					NotifyPropertyChanged("BadPathValue");
				}
			}
		}

		public string TempPathValue
		{
			get { return _tempPath; }
			set
			{
				if (_tempPath != value)
				{
					_tempPath = value;
					NotifyPropertyChanged("TempPathValue");
				}
			}
		}

		public string SourcesPathValue
		{
			get { return _sourcesPath; }
			set
			{
				if (_sourcesPath != value)
				{
					_sourcesPath = value;
					NotifyPropertyChanged("SourcesPathValue");
				}
			}
		}

		public string DupesPathValue
		{
			get { return _dupesPath; }
			set
			{
				if (_dupesPath != value)
				{
					_dupesPath = value;
					NotifyPropertyChanged("DupesPathValue");
				}
			}
		}

		public string OldPathValue
		{
			get { return _oldPath; }
			set
			{
				if (_oldPath != value)
				{
					_oldPath = value;
					NotifyPropertyChanged("OldPathValue");
				}
			}
		}

		/// <summary>
		/// The section is updated only here. Until then, edits live only in the wrapper's fields.
		/// </summary>
		public override void AcceptChanges()
		{
			base.AcceptChanges();

			_configSection.BadPath.Path = _badPath;
			_configSection.TempPath.Path = _tempPath;
			_configSection.SourcesPath.Path = _sourcesPath;
			_configSection.DupesPath.Path = _dupesPath;
			_configSection.OldPath.Path = _oldPath;
		}

		public override void RejectChanges()
		{
			base.RejectChanges();

			// The value goes through the public setter rather than the field so that bound views
			// are notified of the reverted value.
			BadPathValue = _configSection.BadPath.Path;
			TempPathValue = _configSection.TempPath.Path;
			SourcesPathValue = _configSection.SourcesPath.Path;
			DupesPathValue = _configSection.DupesPath.Path;
			OldPathValue = _configSection.OldPath.Path;
		}
	}
}
