/*
 * Options page for the web server, exported for composition, where the user edits the HTTP module
 * and catalog settings and controls the server. The constructor collects selectable listen
 * addresses from the machine's network interfaces. Once imports are set, OnImportsSatisfied loads
 * the config section, fills in a default public address, and builds the wrappers and server view
 * model that the page binds to. AcceptChanges commits both wrappers.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using Fb2Library.Config;
using Fb2Library.Httpd.Config;

namespace Fb2Library.Httpd.Options
{
	[OptionPageMetadata(@"/Options/WebServerOptionsPage.xaml", "Web Server", OptionsGroup = typeof(NetworkOptionsGroup), Position = 1)]
	[Export(typeof(System.Windows.Controls.Page))]
	public partial class WebServerOptionsPage : IOptionsPage, IPartImportsSatisfiedNotification
	{
		private IConfigManager configManager;
		private IHttpdModule serverModule;
		/// <summary>
		/// Listen choices are the Any and Loopback entries plus each non-loopback IPv4 unicast
		/// address found. publicInterfaces holds only the interface addresses, keyed by address
		/// with its text as the label.
		/// </summary>
		private readonly IDictionary<IPAddress, string> addresses;
		private readonly IDictionary<IPAddress, string> publicInterfaces;

		public WebServerOptionsPage()
		{
			addresses = new Dictionary<IPAddress, string>();
			addresses.Add(IPAddress.Any, "Any");
			addresses.Add(IPAddress.Loopback, "Local");

			publicInterfaces = new Dictionary<IPAddress, string>();
			var interfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
			foreach (System.Net.NetworkInformation.NetworkInterface @interface in interfaces)
			{
				System.Net.NetworkInformation.IPInterfaceProperties p = @interface.GetIPProperties();
				foreach (System.Net.NetworkInformation.UnicastIPAddressInformation unicastAddress in p.UnicastAddresses)
				{
					IPAddress address = unicastAddress.Address;
					// Only IPv4 addresses that are not loopback are kept, so IPv6 and 127.x
					// addresses appear in neither dictionary.
					if(address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && !IPAddress.IsLoopback(address))
					{
						addresses.Add(address, address.ToString());
						publicInterfaces.Add(address, address.ToString());
					}
				}
			}

			InitializeComponent();
		}

		public static readonly System.Windows.DependencyProperty HttpdModuleConfigProperty =
			System.Windows.DependencyProperty.Register("HttpdModuleConfig",
			                                           typeof (ConfigSectionWrapper),
			                                           typeof (WebServerOptionsPage),
			                                           new System.Windows.UIPropertyMetadata(default(ConfigSectionWrapper)));

		public static readonly System.Windows.DependencyProperty OPDSCatalogConfigProperty =
			System.Windows.DependencyProperty.Register("OPDSCatalogConfig",
													   typeof (ConfigSectionWrapper),
													   typeof (WebServerOptionsPage),
													   new System.Windows.UIPropertyMetadata(default(ConfigSectionWrapper)));

		public static readonly System.Windows.DependencyProperty HttpModuleViewModelProperty =
			System.Windows.DependencyProperty.Register("HttpModuleViewModel",
			                                           typeof (HttpModuleViewModel),
			                                           typeof (WebServerOptionsPage),
			                                           new System.Windows.UIPropertyMetadata(default(HttpModuleViewModel)));

		/// <summary>
		/// Set by composition before OnImportsSatisfied runs, and that method reads both injected
		/// values.
		/// </summary>
		[Import]
		protected IConfigManager ConfigManager
		{
			set { configManager = value; }
		}

		[Import]
		protected IHttpdModule ServerModule
		{
			set { serverModule = value; }
		}

		public ConfigSectionWrapper HttpdModuleConfig
		{
			get { return (ConfigSectionWrapper) GetValue(HttpdModuleConfigProperty); }
			set { SetValue(HttpdModuleConfigProperty, value); }
		}

		public ConfigSectionWrapper OPDSCatalogConfig
		{
			get { return (ConfigSectionWrapper)GetValue(OPDSCatalogConfigProperty); }
			set { SetValue(OPDSCatalogConfigProperty, value); }
		}

		public HttpModuleViewModel HttpModuleViewModel
		{
			get { return (HttpModuleViewModel) GetValue(HttpModuleViewModelProperty); }
			set { SetValue(HttpModuleViewModelProperty, value); }
		}

		public System.Collections.IEnumerable Addresses
		{
			get 
			{
				var x = this.addresses.AsEnumerable()
						.OrderBy(a => a.Key, new IPAddressComparer());
				return x;

			}
		}

		public System.Collections.IEnumerable PublicInterfaces
		{
			get 
			{
				var c = new IPAddressComparer();
				var x = this.publicInterfaces.AsEnumerable()
						.OrderBy(a => a.Key, c);
				return x;
			}
		}

		public void OnImportsSatisfied()
		{
			var section = configManager.GetConfigSection<HttpdModuleConfigSection>("HttpdModule");
			// A missing or None public address is replaced by the first public interface in
			// dictionary order. If there are no public interfaces, DefaultIfEmpty supplies a
			// placeholder pair, so the address becomes IPAddress.None.
			if(section.PublicAddress == null || section.PublicAddress == IPAddress.None)
			{
				section.PublicAddress = publicInterfaces.DefaultIfEmpty(new KeyValuePair<IPAddress, string>(IPAddress.None, string.Empty)).First().Key;
			}

			this.HttpdModuleConfig = new ConfigSectionWrapper(section);
			this.OPDSCatalogConfig = new ConfigSectionWrapper(section.Catalog);

			// Created after the config wrappers; it subscribes to the server module's state event.
			this.HttpModuleViewModel = new HttpModuleViewModel(serverModule);
		}

		public void AcceptChanges()
		{
			// Commits the HTTP module section and its catalog subsection together.
			foreach (ConfigSectionWrapper section in new[] { HttpdModuleConfig, OPDSCatalogConfig })
			{
				section.AcceptChanges();
			}
		}

		public void RejectChanges()
		{
		}


		/// <summary>
		/// Orders addresses by their bytes, from the most significant byte to the least.
		/// </summary>
		private class IPAddressComparer : IComparer<IPAddress>
		{
			#region IComparer<IPAddress> Members

			public int Compare(IPAddress x, IPAddress y)
			{
				byte[] xbytes = x.GetAddressBytes();
				byte[] ybytes = y.GetAddressBytes();
				
				return xbytes.Zip(ybytes, (a, b) => a.CompareTo(b)).FirstOrDefault(c => c != 0);
			}

			#endregion
		}
	}
}
