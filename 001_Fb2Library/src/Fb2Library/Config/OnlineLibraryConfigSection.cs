/*
 * Describes a configuration section with a user name, a password and a collection of download
 * mirrors, each backed by a static ConfigurationProperty that the Properties override exposes. The
 * password is kept in configuration only in protected form: PlainTextPassword encrypts it with
 * Windows data protection for the current user plus a fixed entropy array and stores the result as
 * Base64 in Password, and reading reverses those steps.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace Fb2Library.Config
{
	public sealed class OnlineLibraryConfigSection : ConfigurationSection
	{
		private static readonly ConfigurationProperty propName;
		private static readonly ConfigurationProperty propPassword;
		private static readonly ConfigurationProperty propMirrors;
		private static readonly ConfigurationPropertyCollection properties;
		// ReSharper disable InconsistentNaming
		private static readonly byte[] entropy = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
		// ReSharper restore InconsistentNaming

		static OnlineLibraryConfigSection()
		{
			propName = new ConfigurationProperty("UserName", typeof(string), null, ConfigurationPropertyOptions.None);
			propPassword = new ConfigurationProperty("Password", typeof(string), null, ConfigurationPropertyOptions.None);
			propMirrors = new ConfigurationProperty("Mirrors", typeof(DownloadMirrorElementCollection), null, ConfigurationPropertyOptions.None);
			// Built last because it holds the three property objects created above.
			properties = new ConfigurationPropertyCollection { propName, propPassword, propMirrors };
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get { return properties; }
		}

		[ConfigurationProperty("UserName", DefaultValue = null)]
		public string UserName
		{
			get { return (string)base[propName]; }
			set { base[propName] = value; }
		}

		[ConfigurationProperty("Password", DefaultValue = null)]
		public string Password
		{
			get { return (string)base[propPassword]; }
			set { base[propPassword] = value; }
		}

		[ConfigurationProperty("Mirrors", DefaultValue = null)]
		public DownloadMirrorElementCollection Mirrors
		{
			get { return (DownloadMirrorElementCollection)base[propMirrors]; }
			set { base[propMirrors] = value; }
		}

		public string PlainTextPassword
		{
			get
			{
				// No stored password reads as null, and so does a value whose decryption raises
				// CryptographicException, for example one protected under another Windows user.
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
				// Null and empty both encrypt an empty array, so afterwards the getter returns an
				// empty string, not null.
				var passwordBytes = new byte[0];
				if (!string.IsNullOrEmpty(value))
					passwordBytes = Encoding.UTF8.GetBytes(value);
				Password = Convert.ToBase64String(ProtectedData.Protect(passwordBytes, entropy, DataProtectionScope.CurrentUser));
			}
		}
	}
}
