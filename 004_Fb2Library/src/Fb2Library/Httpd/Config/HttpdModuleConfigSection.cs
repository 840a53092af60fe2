/*
 * Defines a configuration section with a listen address, a public address, a port, a start-up flag
 * and a nested catalog element. A static constructor builds one ConfigurationProperty per setting
 * and collects them for the overridden Properties collection. Each typed property reads and writes
 * through the base indexer, keyed by its ConfigurationProperty. The two address settings are
 * written as text and turned into IPAddress values by the IPAddressConverter declared at the end.
 */
using System;
using System.Configuration;
using System.ComponentModel;
using System.Globalization;
using System.Net;

namespace Fb2Library.Httpd.Config
{
    /// <summary>
    /// Represents configuration of HttpServerModule
    /// </summary>
    public class HttpdModuleConfigSection : ConfigurationSection
    {
        /// <summary>
        /// Shared by every instance; the static constructor assigns them once, and the typed
        /// properties below use them as indexer keys.
        /// </summary>
        private static readonly ConfigurationProperty listenOn;
        private static readonly ConfigurationProperty publicAddress;
        private static readonly ConfigurationProperty serverPort;
        private static readonly ConfigurationProperty runAtStartup;
        private static readonly ConfigurationProperty catalog;

        private static readonly ConfigurationPropertyCollection properties;

        static HttpdModuleConfigSection()
        {
            listenOn = new ConfigurationProperty("ListenOn", typeof(IPAddress), IPAddress.Any, new IPAddressConverter(), null, ConfigurationPropertyOptions.None);
            publicAddress = new ConfigurationProperty("PublicAddress", typeof(IPAddress), IPAddress.None, new IPAddressConverter(), null, ConfigurationPropertyOptions.None);
            // Without a ServerPort attribute the port is 8080, and RunAtStartup is false, so the
            // server stays stopped until started by hand.
            serverPort = new ConfigurationProperty("ServerPort", typeof(Int32), 8080, ConfigurationPropertyOptions.None);
            runAtStartup = new ConfigurationProperty("RunAtStartup", typeof(Boolean), false, ConfigurationPropertyOptions.None);
            // A nested element rather than an attribute; its own settings and defaults come from
            // OPDSCatalogConfigElement.
            catalog = new ConfigurationProperty("Catalog", typeof(OPDSCatalogConfigElement), null, ConfigurationPropertyOptions.None);
            properties = new ConfigurationPropertyCollection()
            {
                listenOn,
                publicAddress,
                serverPort,
                runAtStartup,
                catalog
            };
        }

        /// <summary>
        /// Returning the prebuilt static collection makes the indexer look properties up in these
        /// five entries.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// The getter casts whatever the converter produced, so a bad address fails while the
        /// section is read, not here.
        /// </summary>
        [ConfigurationProperty("ListenOn", DefaultValue = "0.0.0.0")]
        public IPAddress ListenOn
        {
            get { return (IPAddress)this[listenOn]; }
            set { this[listenOn] = value; }
        }

        [ConfigurationProperty("PublicAddress", DefaultValue = "255.255.255.255")]
        public IPAddress PublicAddress
        {
            get { return (IPAddress)this[publicAddress]; }
            set { this[publicAddress] = value; }
        }

        [ConfigurationProperty("ServerPort", DefaultValue = 8080)]
        public int ServerPort
        {
            get { return (int)this[serverPort]; }
            set { this[serverPort] = value; }
        }

        [ConfigurationProperty("RunAtStartup", DefaultValue = false)]
        public bool RunAtStartup
        {
            get { return (bool)this[runAtStartup]; }
            set { this[runAtStartup] = value; }
        }

        [ConfigurationProperty("Catalog", DefaultValue = null)]
        public OPDSCatalogConfigElement Catalog
        {
            get { return (OPDSCatalogConfigElement)this[catalog]; }
            set { this[catalog] = value; }
        }
    }

    /// <summary>
    /// Converts string attribute values to IPAddress for the two address properties; other source
    /// types go to the base TypeConverter.
    /// </summary>
    internal class IPAddressConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                return IPAddress.Parse((string)value);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
