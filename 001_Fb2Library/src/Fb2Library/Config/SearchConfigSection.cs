/*
 * Configuration section named Search holding a single integer setting, the maximum number of
 * search results, which is 1000 when the attribute is absent.
 */
using System.Configuration;

namespace Fb2Library.Config
{
    public sealed class SearchConfigSection : ConfigurationSection
    {
        public const string SectionName = "Search";

        private static readonly ConfigurationProperty maxSearchResults;
        private static readonly ConfigurationPropertyCollection properties;

        /// <summary>
        /// Builds the one shared descriptor and property collection once for all instances; the
        /// default of 1000 here matches the attribute on MaxSearchResults.
        /// </summary>
        static SearchConfigSection()
        {
            maxSearchResults = new ConfigurationProperty(nameof(MaxSearchResults), typeof(int), 1000);

            var properties = new ConfigurationPropertyCollection();
            properties.Add(maxSearchResults);

            SearchConfigSection.properties = properties;
        }

        protected override ConfigurationPropertyCollection Properties => properties;

        [ConfigurationProperty(nameof(MaxSearchResults), DefaultValue = 1000)]
        public int MaxSearchResults
        {
            get { return (int)this[maxSearchResults]; }
            set { this[maxSearchResults] = value; }
        }
    }
}
