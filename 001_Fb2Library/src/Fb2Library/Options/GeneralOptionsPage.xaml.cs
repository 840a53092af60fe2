/*
 * Backs the general options page. It builds display-text tables for skins, text formatting modes,
 * text rendering modes and UI languages. Once MEF fills its imports, it loads the general config
 * section and wraps it for binding. A nested context object subscribes to the wrapper's change
 * notifications: it applies a new skin to the imported main window and relays other recognised
 * changes through the event aggregator. The handler and AcceptChanges only work once the imports
 * have been satisfied.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Fb2Library.Config;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Odyssey.Controls.Classes;
using CoolProps = System.Windows.DependencyProperty;
using Res = Fb2Library.Properties.Strings;
namespace Fb2Library.Options
{
	/// <summary>
	/// Interaction logic for GeneralOptionsPage.xaml
	/// </summary>
	[ExportOptionPage("/Options/GeneralOptionsPage.xaml", "GeneralOptionsPage_CategoryName", ResourceType = typeof(Res), Position = 0), PartCreationPolicy(CreationPolicy.NonShared), GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	public partial class GeneralOptionsPage : Page, IOptionsPage, IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// Holds the bindable wrapper, which stays null until OnImportsSatisfied assigns it.
		/// </summary>
		public static readonly CoolProps GeneralConfigProperty = CoolProps.Register("GeneralConfig", typeof(GeneralConfigSectionWrapper), typeof(GeneralOptionsPage), new UIPropertyMetadata(null));

		/// <summary>
		/// Maps each skin value to the text shown for it, and ColorSchemes exposes these pairs to
		/// the page.
		/// </summary>
		private readonly Dictionary<SkinId, string> ColorSchemeSet;

		/// <summary>
		/// The display texts here come from localized resources, unlike the fixed texts in the skin
		/// and rendering tables.
		/// </summary>
		private readonly Dictionary<TextFormattingMode, string> TextFormattingModeSet;

		private readonly Dictionary<TextRenderingMode, string> TextRenderingModeSet;

		private readonly Dictionary<Fb2LibraryCulture, string> FB2LibraryCultureSet;

		private IConfigManager manager;

		private IEventAggregator eventAggregator;

		/// <summary>
		/// Set through the import contract named MainWindow, and the change handler writes the
		/// chosen skin onto it.
		/// </summary>
		private MainWindow window;

		[Import(typeof(IConfigManager))]
		protected IConfigManager Manager
		{
			set
			{
				this.manager = value;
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

		[Import("MainWindow", typeof(System.Windows.Window))]
		protected MainWindow Window
		{
			set
			{
				this.window = value;
			}
		}

		public GeneralConfigSectionWrapper GeneralConfig
		{
			get
			{
				return (GeneralConfigSectionWrapper)base.GetValue(GeneralConfigProperty);
			}
			set
			{
				base.SetValue(GeneralConfigProperty, value);
			}
		}

		public System.Collections.IEnumerable ColorSchemes
		{
			get
			{
				// Yields KeyValuePair items sorted by enum key, so the list follows enum order
				// rather than the order the entries were added. The query is deferred, so it is
				// sorted again on each enumeration.
				return from key in this.ColorSchemeSet.AsEnumerable()
					orderby key.Key
					select key;
			}
		}

		public System.Collections.IEnumerable FormattingMode
		{
			get
			{
				return from key in this.TextFormattingModeSet.AsEnumerable()
					orderby key.Key
					select key;
			}
		}

		public System.Collections.IEnumerable RenderingMode
		{
			get
			{
				// Sorting by key uses WPF's numeric values (Auto 0, Aliased 1, Grayscale 2,
				// ClearType 3), so Auto is listed first even though Grayscale was added first.
				return from key in this.TextRenderingModeSet.AsEnumerable()
					orderby key.Key
					select key;
			}
		}

		public System.Collections.IEnumerable Languages
		{
			get
			{
				return from key in this.FB2LibraryCultureSet.AsEnumerable()
					orderby key.Key
					select key;
			}
		}

		public GeneralOptionsPage()
		{
			this.InitializeComponent();
			this.ColorSchemeSet = new Dictionary<SkinId, string>
			{
				{
					SkinId.Default,
					"Blue"
				},
				{
					SkinId.Black,
					"Dark"
				},
				{
					SkinId.Office2007Black,
					"Office 2007 Black"
				},
				{
					SkinId.Office2007Silver,
					"Office 2007 Silver"
				},
				{
					SkinId.Office2007Blue,
					"Office 2007 Blue"
				},
				{
					SkinId.Office2010Black,
					"Office 2010 Black"
				},
				{
					SkinId.Office2010Silver,
					"Office 2010 Silver"
				},
				{
					SkinId.Office2010Blue,
					"Office 2010 Blue"
				}
			};
			this.TextFormattingModeSet = new Dictionary<TextFormattingMode, string>
			{
				{
					TextFormattingMode.Display,
					Res.GeneralOptionsPage_TextFormattingModeDisplay
				},
				{
					TextFormattingMode.Ideal,
					Res.GeneralOptionsPage_TextFormattingModeIdeal
				}
			};
			this.TextRenderingModeSet = new Dictionary<TextRenderingMode, string>
			{
				{
					TextRenderingMode.Grayscale,
					"Grayscale"
				},
				{
					TextRenderingMode.Auto,
					"Auto"
				},
				{
					TextRenderingMode.Aliased,
					"Aliased"
				},
				{
					TextRenderingMode.ClearType,
					"ClearType"
				}
			};
			// Builds an entry for every Fb2LibraryCulture value and takes its display text from
			// the LanguageResourceAttribute on that member, so a value added to the enum shows up
			// in Languages.
			this.FB2LibraryCultureSet = Enum.GetValues(typeof(Fb2LibraryCulture)).Cast<Fb2LibraryCulture>().ToDictionary((Fb2LibraryCulture key) => key, (Fb2LibraryCulture key) => key.GetAttribute<LanguageResourceAttribute>().DisplayName);
		}

		/// <summary>
		/// Runs after MEF has set the imports, and manager must already be present because the
		/// section is read from it here.
		/// </summary>
		public void OnImportsSatisfied()
		{
			// The context keeps both the page and the raw section, so the handler can reach the
			// window, the aggregator and the new values.
			SatisfiedContext context = new SatisfiedContext();
			context.page = this;
			context.configSection = this.manager.GetConfigSection<GeneralConfigSection>(GeneralConfigSection.SectionName);
			this.GeneralConfig = new GeneralConfigSectionWrapper(context.configSection);
			// The handler reads values from the section itself, not from the wrapper.
			this.GeneralConfig.ConfigurationChanged += new ConfigurationChangedEventHandler(context.OnConfigurationChanged);
		}

		public void AcceptChanges()
		{
			ConfigSectionWrapper[] array = new ConfigSectionWrapper[]
			{
				this.GeneralConfig
			};
			ConfigSectionWrapper[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				ConfigSectionWrapper configSectionWrapper = array2[i];
				// Skips a wrapper that is still null, which happens if AcceptChanges runs before
				// OnImportsSatisfied.
				if (configSectionWrapper != null)
				{
					configSectionWrapper.AcceptChanges();
				}
			}
		}

		public void RejectChanges()
		{
		}

		private sealed partial class SatisfiedContext
		{
			public GeneralConfigSection configSection;

			public GeneralOptionsPage page;

			/// <summary>
			/// The skin is applied to the main window at once; the text modes and the language
			/// are passed on under the names their listeners wait for.
			/// </summary>
			public void OnConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
			{
				// The comparisons run in order and stop at the first match, and any name that no
				// branch matches is ignored.
				if (e.PropertyName == StringTable.ejy(2004208960))
				{
					this.page.window.SkinId = this.configSection.ColorScheme;
				}
				else if (e.PropertyName == StringTable.ejy(2004209076))
				{
					// Listeners get new event args that carry a qualified name, not the wrapper's
					// own event args.
					this.page.eventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(new ConfigurationChangedEventArgs("GeneralSection.TextFormattingMode"));
				}
				else if (e.PropertyName == StringTable.ejy(2004209037))
				{
					this.page.eventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(new ConfigurationChangedEventArgs("GeneralSection.TextRenderingMode"));
				}
				else if (e.PropertyName == StringTable.ejy(2004208820))
				{
					this.page.eventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(new ConfigurationChangedEventArgs("Language"));
				}
			}
		}
	}
}
