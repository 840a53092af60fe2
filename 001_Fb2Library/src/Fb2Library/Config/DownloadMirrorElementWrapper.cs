/*
 * Wraps one download mirror configuration element for editing. Url and IsEnabled are read and
 * written through the base wrapper, and a ProxySettingsWrapper it owns handles the proxy settings.
 * A ProxyMode change on the proxy is raised again as this wrapper's own ProxyMode change.
 * AcceptChanges and RejectChanges run the base call first and then pass on to the proxy, and
 * CreateSnapshot goes through the copy constructor.
 */
using System.ComponentModel;

namespace Fb2Library.Config {
	public class DownloadMirrorElementWrapper: ConfigSectionWrapper {
		private readonly MirrorConfigElement m_settings;
		private readonly ProxySettingsWrapper m_proxy;

		/// <summary>
		/// Index lives only in this wrapper, not in the config element. Accept and reject leave it
		/// as it is, and a snapshot starts with Index null because the copy constructor does not
		/// copy it.
		/// </summary>
		private int? m_index;

		public DownloadMirrorElementWrapper(MirrorConfigElement configElement)
			: base(configElement) {
			m_settings = configElement;
			m_proxy = new ProxySettingsWrapper(configElement.Proxy);
			m_proxy.PropertyChanged += m_proxy_PropertyChanged;
		}

		/// <summary>
		/// The snapshot shares the original's config element but gets its own proxy snapshot, with
		/// its own change handler attached.
		/// </summary>
		public DownloadMirrorElementWrapper(DownloadMirrorElementWrapper sectionWrapper)
			: base(sectionWrapper) {
			m_settings = (MirrorConfigElement) sectionWrapper.ConfigSection;
			m_proxy = (ProxySettingsWrapper) sectionWrapper.m_proxy.CreateSnapshot();
			m_proxy.PropertyChanged += m_proxy_PropertyChanged;
		}

		void m_proxy_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			string propName = e.PropertyName;
			switch (propName) {
				case "ProxyMode":
					base.NotifyPropertyChanged("ProxyMode");
					break;
			}
		}

		public int? Index {
			get { return m_index; }
			set {
				if (m_index != value) {
					m_index = value;
					base.NotifyPropertyChanged("Index");
				}
			}
		}

		public string Url {
			get { return (string) base.GetValue("Url"); }
			set { base.SetValue("Url", value); }
		}

		public bool IsEnabled {
			get { return (bool) base.GetValue("IsEnabled"); }
			set { base.SetValue("IsEnabled", value); }
		}

		public ProxySettingsWrapper Proxy {
			get { return m_proxy; }
		}

		public string ProxyMode {
			get { return m_proxy.ProxyMode; }
		}

		public override void AcceptChanges() {
			base.AcceptChanges();
			m_proxy.AcceptChanges();
		}

		public override void RejectChanges() {
			base.RejectChanges();
			m_proxy.RejectChanges();
		}

		public override ConfigSectionWrapper CreateSnapshot() {
			return new DownloadMirrorElementWrapper(this);
		}
	}
}
