/*
 * Stores proxy settings as a configuration element: a mode, a server host, an optional port
 * defaulting to 3128, a user name and a protected password. The password uses the same scheme as
 * the online library section, current-user Windows data protection plus a fixed entropy array,
 * Base64 encoded. CreateWebProxy turns the stored mode into an IWebProxy for outgoing requests, or
 * null when no proxy should be used.
 */
using System;
using System.Configuration;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Fb2Library.Config
{
	public class ProxySettingsElement : ConfigurationElement
	{
		private static readonly ConfigurationPropertyCollection properties;
		private static readonly ConfigurationProperty propMode;
		private static readonly ConfigurationProperty propProxyServer;
		private static readonly ConfigurationProperty propPort;
		private static readonly ConfigurationProperty propUserName;
		private static readonly ConfigurationProperty propPassword;
		// ReSharper disable InconsistentNaming
		private static readonly byte[] entropy = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
		// ReSharper restore InconsistentNaming

		static ProxySettingsElement()
		{
			propMode = new ConfigurationProperty("Mode", typeof(ProxyServerSettings), ProxyServerSettings.UseDefaultSettings, ConfigurationPropertyOptions.None);
			propProxyServer = new ConfigurationProperty("ProxyServer", typeof(string), null, ConfigurationPropertyOptions.None);
			// Port is nullable so a setting without a port can be stored; CreateWebProxy then
			// passes the server string alone.
			propPort = new ConfigurationProperty("Port", typeof(int?), 3128, ConfigurationPropertyOptions.None);
			propUserName = new ConfigurationProperty("UserName", typeof(string), null, ConfigurationPropertyOptions.None);
			propPassword = new ConfigurationProperty("Password", typeof(string), null, ConfigurationPropertyOptions.None);
			properties = new ConfigurationPropertyCollection { propMode, propProxyServer, propPort, propUserName, propPassword };
		}

		[ConfigurationProperty("Mode", DefaultValue = ProxyServerSettings.UseDefaultSettings)]
		public ProxyServerSettings Mode
		{
			get { return (ProxyServerSettings)base[propMode]; }
			set { base[propMode] = value; }
		}

		[ConfigurationProperty("ProxyServer", DefaultValue = null)]
		public string ProxyServer
		{
			get { return (string)base[propProxyServer]; }
			set { base[propProxyServer] = value; }
		}

		[ConfigurationProperty("Port", DefaultValue = 3128)]
		public int? Port
		{
			get { return (int?)base[propPort]; }
			set { base[propPort] = value; }
		}

		[ConfigurationProperty("UserName", DefaultValue = null)]
		public string UserName
		{
			get { return (string)base[propUserName]; }
			set { base[propUserName] = value; }
		}

		[ConfigurationProperty("Password", DefaultValue = null)]
		public string Password
		{
			get { return (string)base[propPassword]; }
			set { base[propPassword] = value; }
		}

		public string PlainTextPassword
		{
			get
			{
				// Returns null when no password is stored or when decryption raises
				// CryptographicException.
				if (Password == null)
					return null;
				try
				{
					var passwordBytes = ProtectedData.Unprotect(Convert.FromBase64String(Password), entropy, DataProtectionScope.CurrentUser);
					return Encoding.UTF8.GetString(passwordBytes);
				}
				catch (CryptographicException)
				{
					return null;
				}
			}
			set
			{
				// A null or empty value is stored as an encrypted empty array, which later reads
				// back as an empty string.
				var passwordBytes = new byte[0];
				if (!string.IsNullOrEmpty(value))
					passwordBytes = Encoding.UTF8.GetBytes(value);
				Password = Convert.ToBase64String(ProtectedData.Protect(passwordBytes, entropy, DataProtectionScope.CurrentUser));
			}
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get { return properties; }
		}

		public IWebProxy CreateWebProxy()
		{
			switch (Mode)
			{
				case ProxyServerSettings.DoNotUse:
					return null;
				case ProxyServerSettings.UseDefaultSettings:
					// Uses the system proxy together with the process's default credentials.
					var proxy = WebRequest.GetSystemWebProxy();
					proxy.Credentials = CredentialCache.DefaultCredentials;
					return proxy;
				case ProxyServerSettings.ConnectThrough:
					// Example: ProxyServer "proxy.local" with Port 8080 gives new
					// WebProxy("proxy.local", 8080); with Port null only the host string is
					// passed.
					var webProxy = Port.HasValue ? new WebProxy(ProxyServer, Port.Value) : new WebProxy(ProxyServer);
					// A non-empty user name sends that name with the decrypted password, which is
					// null if decryption failed; otherwise default credentials are used.
					if (!string.IsNullOrEmpty(UserName))
						webProxy.Credentials = new NetworkCredential(UserName, PlainTextPassword);
					else
						webProxy.UseDefaultCredentials = true;
					return webProxy;
			}
			// Any mode value outside the three handled cases also yields null.
			return null;
		}
	}
}
