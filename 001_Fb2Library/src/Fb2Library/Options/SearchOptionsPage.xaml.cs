/*
 * Supplies the search settings page of the options dialog, with MEF creating a new instance for
 * each import. Once the config manager is injected, OnImportsSatisfied wraps the
 * SearchConfigSection in a ConfigSectionWrapper and exposes it as the SearchConfig dependency
 * property for the page's bindings. When the dialog accepts, AcceptChanges commits that wrapper.
 */
namespace Fb2Library.Options
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;

    using Fb2Library.Config;
    using Fb2Library.Events;
    using Fb2Library.Properties;

    /// <summary>
    /// Interaction logic for Search Options Page
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportOptionPage("/Options/SearchOptionsPage.xaml", "SearchOptionsPage_CategoryName", ResourceType = typeof(Strings), Position = 1)]
    public partial class SearchOptionsPage : Page, IOptionsPage, IPartImportsSatisfiedNotification
    {
        #region Import/Export properties
        /// <summary>
        /// Set by MEF before OnImportsSatisfied, which reads the search section from it.
        /// </summary>
        [Import(typeof(IConfigManager))]
        protected IConfigManager Manager { get; set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the SearchOptionsPage class
        /// </summary>
        public SearchOptionsPage()
        {
            this.InitializeComponent();
        }

        #region SearchConfig Dependency Property
        /// <summary>
        /// Null until OnImportsSatisfied assigns the wrapper.
        /// </summary>
        public static readonly DependencyProperty SearchConfigProperty = DependencyProperty.Register(
            "SearchConfig", typeof(ConfigSectionWrapper), typeof(SearchOptionsPage), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets Search options section
        /// </summary>
        public ConfigSectionWrapper SearchConfig
        {
            get
            {
                return (ConfigSectionWrapper)this.GetValue(SearchConfigProperty);
            }

            set
            {
                this.SetValue(SearchConfigProperty, value);
            }
        }
        #endregion
        
        /// <summary>
        /// Invoked when the all imports are satisfied.
        /// </summary>
        public void OnImportsSatisfied()
        {
            var search = this.Manager.GetConfigSection<SearchConfigSection>(SearchConfigSection.SectionName);

            this.SearchConfig = new ConfigSectionWrapper(search);
            this.SearchConfig.ConfigurationChanged += HandleSearchConfigChanged;
        }
        #region IOptionsPage Members
        /// <summary>
        /// Saves any changes happened
        /// </summary>
        public void AcceptChanges()
        {
            // Lists every wrapper this page edits; a section added to the page needs its wrapper
            // added here so OK commits it.
            var configs = new[] {
                this.SearchConfig
            };

            foreach (var config in configs)
            {
                // A null entry, such as SearchConfig before imports are satisfied, is skipped.
                if (config != null)
                    config.AcceptChanges();
            }
        }

        /// <summary>
        /// Discards any changes made
        /// </summary>
        public void RejectChanges()
        {
        }
        #endregion
        
        private static void HandleSearchConfigChanged(object sender, ConfigurationChangedEventArgs e)
        {
        }
    }
}
