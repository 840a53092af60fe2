using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Fb2Library.Data
{
	/// <summary>
	/// Where a library on a database server is and who logs in, as the connection files keep it.
	/// The password is kept protected for the current Windows user and is written to the file
	/// only when RememberPassword is set.
	/// </summary>
	[XmlRoot("ConnectionSettings")]
	[Serializable]
	public class ConnectionSettings
	{
		private string serverName;
		private string database;
		private string username;
		private string plainTextPassword;
		private bool rememberPassword;

		[XmlElement]
		public string ServerName
		{
			get { return serverName; }
			set { serverName = value; }
		}

		[XmlElement]
		public string Database
		{
			get { return database; }
			set { database = value; }
		}

		[XmlElement]
		public string Username
		{
			get { return username; }
			set { username = value; }
		}

		[XmlElement]
		public bool RememberPassword
		{
			get { return rememberPassword; }
			set { rememberPassword = value; }
		}

		/// <summary>
		/// The protected form, base64; null when there is no password. One that can't be
		/// unprotected (another user's file) reads as no password.
		/// </summary>
		[XmlElement]
		public string Password
		{
			get
			{
				if (plainTextPassword == null)
					return null;
				return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(plainTextPassword), null, DataProtectionScope.CurrentUser));
			}
			set
			{
				plainTextPassword = null;
				if (value == null)
					return;
				try
				{
					plainTextPassword = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser));
				}
				catch (CryptographicException)
				{
				}
				catch (FormatException)
				{
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializePassword()
		{
			return rememberPassword;
		}

		[XmlIgnore]
		public string PlainTextPassword
		{
			get { return plainTextPassword; }
			set { plainTextPassword = value; }
		}

		[XmlIgnore]
		public virtual bool HasCredentials
		{
			get { return !string.IsNullOrEmpty(username) && plainTextPassword != null; }
		}
	}
}
