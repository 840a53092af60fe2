/*
 * Defines the nested catalog configuration element with two integer limits, MaxUngroupedSize and
 * MaxItemsPerQuery. As in the section class, a static constructor builds the ConfigurationProperty
 * objects, Properties returns them, and the typed properties read and write through the indexer.
 */
using System;
using System.ComponentModel;
using System.Configuration;

namespace Fb2Library.Httpd.Config
{
    public class OPDSCatalogConfigElement : ConfigurationElement
    {
        private static readonly ConfigurationProperty maxUngroupedSize;
        private static readonly ConfigurationProperty maxItemsPerQuery;

        private static readonly ConfigurationPropertyCollection properties;

        static OPDSCatalogConfigElement()
        {
            // Defaults are 50 for MaxUngroupedSize and 20 for MaxItemsPerQuery; no range is
            // checked, so zero or negative values pass through.
            maxUngroupedSize = new ConfigurationProperty("MaxUngroupedSize", typeof(Int32), 50, ConfigurationPropertyOptions.None);
            maxItemsPerQuery = new ConfigurationProperty("MaxItemsPerQuery", typeof(Int32), 20, ConfigurationPropertyOptions.None);
            properties = new ConfigurationPropertyCollection()
            {
                maxUngroupedSize,
                maxItemsPerQuery
            };
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// The attribute repeats the name and default of the static maxUngroupedSize property,
        /// which the getter actually reads.
        /// </summary>
        [ConfigurationProperty("MaxUngroupedSize", DefaultValue = 50)]
        public int MaxUngroupedSize
        {
            get { return (int)this[maxUngroupedSize]; }
            set { this[maxUngroupedSize] = value; }
        }

        [ConfigurationProperty("MaxItemsPerQuery", DefaultValue = 20)]
        public int MaxItemsPerQuery
        {
            get { return (int)this[maxItemsPerQuery]; }
            set { this[maxItemsPerQuery] = value; }
        }
    }
}
