/*
 * Loads a WPF resource dictionary from its XAML and publishes five of its DataTemplates as MEF
 * exports, each under a string contract name. Components importing one of those contracts receive
 * the template that the matching getter looks up by key. The getters read the dictionary on every
 * access rather than caching.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Markup;

namespace Fb2Library.SqlServer.ConnectionProvider
{
    public partial class ProviderResources : ResourceDictionary
    {
        public ProviderResources()
        {
            // This must run before any getter is used, because it fills the dictionary from the
            // XAML that the keys below refer to.
            this.InitializeComponent();
        }

        [Export("ConnectToServerTabControl.DataTemplates")]
        public DataTemplate ConnectToSqlServerTemplate
        {
            // The cast throws if the entry under this key is not a DataTemplate; the other getters
            // work the same way.
            get { return (DataTemplate) this["ConnectToSqlServerTemplate"]; }
        }

        [Export("RecentItemsTabControl.DataTemplates")]
        public DataTemplate RecentItemContentTemplate
        {
            get { return (DataTemplate)this["RecentItemContentTemplate"]; }
        }

        [Export("DatabaseInfoView.DataTemplates")]
        public DataTemplate DatabaseInfoTemplate
        {
            get { return (DataTemplate) this["DatabaseInfoTemplate"]; }
        }

        [Export("DatabaseInfoView.Commands.DataTemplates")]
        public DataTemplate DatabaseInfoCommandsTemplate
        {
            get { return (DataTemplate)this["DatabaseInfoCommandsTemplate"]; }
        }

        [Export("CreateDbDialog.DataTemplates")]
        public DataTemplate CreateDbDialogTemplate
        {
            get { return (DataTemplate) this["CreateDbDialogTemplate"]; }
        }
    }
}
