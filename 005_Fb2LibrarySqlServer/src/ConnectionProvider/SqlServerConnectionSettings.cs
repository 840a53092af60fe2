/*
 * Holds SQL Server connection settings serialized to XML, with integrated security on by default.
 */
using System;
using Fb2Library.Data;
using Fb2Library.Entities;
using System.Xml.Serialization;

namespace Fb2Library.SqlServer.ConnectionProvider
{
    [XmlRoot("SqlServerConnectionSettings")]
    [Serializable()]
    public class SqlServerConnectionSettings : ConnectionSettings
    {
		private bool integratedSecurity;

		public SqlServerConnectionSettings()
		{
			integratedSecurity = true;
		}

		[XmlElement]
		public bool IntegratedSecurity
		{
			get
			{
				return integratedSecurity;
			}
			set
			{
				integratedSecurity = value;
			}
		}

		[XmlIgnore]
		public override bool HasCredentials
		{
			get
			{
				// With integrated security no user name or password is needed, so the base
				// credential check applies only when it is off.
				if (integratedSecurity)
				{
					return true;
				}
				return base.HasCredentials;
			}
		}
    }
}
