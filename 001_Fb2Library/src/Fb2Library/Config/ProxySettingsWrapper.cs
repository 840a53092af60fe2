/*
 * Wraps a ProxySettingsElement for editing and keeps the password in memory only as bytes
 * protected for the current Windows user, without the element's entropy. OnPropertyChanged turns
 * edits of Mode, ProxyServer or Port into notifications for the derived IsEditEnabled and
 * ProxyMode. A snapshot shares the element but holds its own password copy; accepting it hands the
 * password back to the wrapper it came from, while a wrapper with no SectionWrapper writes it into
 * the element.
 */
using System.Security.Cryptography;
using System.Text;

namespace Fb2Library.Config
{
	public partial class ProxySettingsWrapper : ConfigSectionWrapper
	{
		private readonly ProxySettingsElement configSection;
		private byte[] passwordBytes;

		public ProxySettingsWrapper(ProxySettingsElement configSection)
			: base(configSection)
		{
			this.configSection = configSection;
			// A stored password that cannot be decrypted reads as null, so the wrapper then starts
			// with no password.
			if (configSection.PlainTextPassword != null)
				passwordBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(configSection.PlainTextPassword), null, DataProtectionScope.CurrentUser);
		}

		/// <summary>
		/// A copy over the same element; the snapshot sets its password itself.
		/// </summary>
		protected ProxySettingsWrapper(ConfigSectionWrapper sectionWrapper)
			: base(sectionWrapper)
		{
			this.configSection = (ProxySettingsElement)sectionWrapper.ConfigSection;
		}

		public string PlainTextPassword
		{
			get
			{
				if (passwordBytes == null)
					return null;
				try
				{
					var unprotectedBytes = ProtectedData.Unprotect(passwordBytes, null, DataProtectionScope.CurrentUser);
					return Encoding.UTF8.GetString(unprotectedBytes);
				}
				catch (CryptographicException)
				{
					return null;
				}
			}
			set
			{
				// Null and empty both become an empty string on the next read.
				var bytes = new byte[0];
				if (!string.IsNullOrEmpty(value))
					bytes = Encoding.UTF8.GetBytes(value);
				passwordBytes = ProtectedData.Protect(bytes, null, DataProtectionScope.CurrentUser);
			}
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			switch (propertyName)
			{
				case "Mode":
					NotifyPropertyChanged("IsEditEnabled");
					NotifyPropertyChanged("ProxyMode");
					break;
				case "ProxyServer":
				case "Port":
					NotifyPropertyChanged("ProxyMode");
					break;
			}
		}

		public bool IsEditEnabled
		{
			get
			{
				// Only ConnectThrough returns true; every other mode, including unknown values,
				// returns false.
				var mode = (ProxyServerSettings) GetValue("Mode");
				switch (mode)
				{
					case ProxyServerSettings.UseDefaultSettings:
					case ProxyServerSettings.DoNotUse:
						return false;
					case ProxyServerSettings.ConnectThrough:
						return true;
				}
				return false;
			}
		}

		public string ProxyMode
		{
			get
			{
				var mode = (ProxyServerSettings)GetValue("Mode");
				switch (mode)
				{
					case ProxyServerSettings.DoNotUse:
						return "Не использовать прокси-сервер";
					case ProxyServerSettings.UseDefaultSettings:
						return "Использовать настройки браузера";
					case ProxyServerSettings.ConnectThrough:
						// Example: server "proxy.local" and port 3128 give the text with both
						// values; a null port drops the port part.
						var port = GetValue("Port");
						if (port != null)
							return string.Format("Соединяться через {0} с портом {1}", GetValue("ProxyServer"), port);
						return string.Format("Соединяться через {0}", GetValue("ProxyServer"));
				}
				return string.Empty;
			}
		}

		public override void AcceptChanges()
		{
			base.AcceptChanges();
			// Goes through the element's PlainTextPassword, which re-encrypts with the entropy
			// used for the stored Base64 form.
			if (SectionWrapper == null)
				configSection.PlainTextPassword = PlainTextPassword;
		}

		public override ConfigSectionWrapper CreateSnapshot()
		{
			return new ProxySettingsSnapshot(this);
		}

		private sealed class ProxySettingsSnapshot : ProxySettingsWrapper
		{
			private readonly ProxySettingsWrapper proxySettings;

			public ProxySettingsSnapshot(ProxySettingsWrapper wrapper)
				: base((ConfigSectionWrapper)wrapper)
			{
				this.proxySettings = wrapper;
				// Re-encrypts into a new array, so password edits in the snapshot leave the
				// original wrapper untouched until AcceptChanges.
				PlainTextPassword = wrapper.PlainTextPassword;
			}

			public override void AcceptChanges()
			{
				base.AcceptChanges();
				proxySettings.PlainTextPassword = PlainTextPassword;
			}
		}
	}
}
