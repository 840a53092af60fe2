using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Fb2Library.Data
{
	/// <summary>
	/// Where a library on a database server is and who connects to it; kept in a .settings file
	/// through XmlSerializer. Password holds the Base64 of DPAPI-protected UTF-8 bytes, never the
	/// plain text.
	/// </summary>
	[XmlRoot("ConnectionSettings")]
	[Serializable()]
	public class ConnectionSettings
	{
		private static readonly byte[] entropy = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

		[XmlElement]
		public string ServerName { get; set; }

		[XmlElement]
		public string Database { get; set; }

		[XmlElement]
		public string Username { get; set; }

		/// <summary>
		/// Null when no password was stored; the caller then asks the user for one.
		/// </summary>
		[XmlElement]
		public string Password { get; set; }

		/// <summary>
		/// The user's choice to keep the password, as the connection dialogs show it.
		/// </summary>
		[XmlElement]
		public bool RememberPassword { get; set; }

		[XmlIgnore]
		public string PlainTextPassword
		{
			get
			{
				if (this.Password == null)
				{
					return null;
				}

				try
				{
					return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(this.Password), entropy, DataProtectionScope.CurrentUser));
				}
				catch (CryptographicException)
				{
					return null;
				}
			}
			set
			{
				byte[] utf8Password = string.IsNullOrEmpty(value) ? new byte[0] : Encoding.UTF8.GetBytes(value);
				this.Password = Convert.ToBase64String(ProtectedData.Protect(utf8Password, entropy, DataProtectionScope.CurrentUser));
			}
		}

		[XmlIgnore]
		public virtual bool HasCredentials
		{
			get { return !string.IsNullOrEmpty(this.Username) && this.Password != null; }
		}
	}
}
