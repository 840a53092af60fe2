/*
 * Shows and edits the FB2 format settings. After MEF supplies the config manager,
 * OnImportsSatisfied wraps the "Fb2Config" section for XAML binding, and AcceptChanges commits the
 * wrapper's edits. The page also offers the system's text encodings, sorted by display name, for
 * selection.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Windows;
using Fb2Library.Config;

namespace Fb2Library.Options
{
	/// <summary>
	/// Interaction logic for Fb2FormatOptionsPage.xaml
	/// </summary>
	[ExportOptionPage("/Options/Fb2FormatOptionsPage.xaml", "Fb2FormatOptionsPage_CategoryName",
		ResourceType = typeof(Properties.Strings), Position = 1)]
	public partial class Fb2FormatOptionsPage : IOptionsPage, IPartImportsSatisfiedNotification
	{
		private IConfigManager _manager;

		public static readonly DependencyProperty Fb2FormatConfigProperty = DependencyProperty.Register("Fb2FormatConfig", typeof(ConfigSectionWrapper), typeof(Fb2FormatOptionsPage), new UIPropertyMetadata(null));

		[Import(typeof(IConfigManager))]
		protected IConfigManager Manager
		{
			set { _manager = value; }
		}

		public Fb2FormatOptionsPage()
		{
			InitializeComponent();
		}

		public IEnumerable<EncodingInfo> Encodings
		{
			get
			{
				// Each read of the property queries the encodings again and returns a lazy
				// OrderBy, so the sort runs every time the result is enumerated.
				EncodingInfo[] encodings = Encoding.GetEncodings();
				return encodings.OrderBy(x => x.DisplayName);
			}
		}

		public ConfigSectionWrapper Fb2FormatConfig
		{
			get { return (ConfigSectionWrapper)GetValue(Fb2FormatConfigProperty); }
			set { SetValue(Fb2FormatConfigProperty, value); }
		}

		public void OnImportsSatisfied()
		{
			Fb2ConfigSection config = _manager.GetConfigSection<Fb2ConfigSection>("Fb2Config");
			Fb2FormatConfig = new ConfigSectionWrapper(config);
		}

		public void AcceptChanges()
		{
			// The null check in this one-element loop makes AcceptChanges do nothing before
			// OnImportsSatisfied has created the wrapper.
			foreach (ConfigSectionWrapper config in new[] { Fb2FormatConfig })
			{
				if (config != null)
				{
					config.AcceptChanges();
				}
			}
		}

		public void RejectChanges()
		{
		}
	}
}
