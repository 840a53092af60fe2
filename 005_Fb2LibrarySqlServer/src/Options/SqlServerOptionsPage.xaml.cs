/*
 * An options page for the SQL Server settings, found through MEF as a Page export. Once MEF has
 * set ConfigManager, OnImportsSatisfied loads the "SqlServerModule" config section and wraps it in
 * a ConfigSectionWrapper. The wrapper is exposed as a dependency property for XAML binding, and
 * AcceptChanges calls AcceptChanges on it.
 */
using System.Windows.Controls;
using Fb2Library.Config;
using System.ComponentModel.Composition;
using System.Windows;
using Fb2Library.SqlServer.Config;

namespace Fb2Library.SqlServer.Options
{
	/// <summary>
	/// Interaction logic for SqlServerOptionsPage.xaml
	/// </summary>
	[Export(typeof(Page))]
	[OptionPageMetadata("/Options/SqlServerOptionsPage.xaml", "MSSQL Server", OptionsGroup = typeof(DatabaseOptionsGroup), Position = 0)]
	public partial class SqlServerOptionsPage : Page, IOptionsPage, IPartImportsSatisfiedNotification
	{
		private IConfigManager configManager;

		public SqlServerOptionsPage()
		{
			InitializeComponent();
		}

		[Import]
		protected IConfigManager ConfigManager
		{
			set { configManager = value; }
		}

		/// <summary>
		/// The registered name matches the SqlServerModuleConfig CLR property that wraps it.
		/// </summary>
		public static readonly DependencyProperty SqlServerConfigProperty = DependencyProperty.Register("SqlServerModuleConfig", typeof(ConfigSectionWrapper), typeof(SqlServerOptionsPage), new PropertyMetadata(null));
		public ConfigSectionWrapper SqlServerModuleConfig
		{
			get { return (ConfigSectionWrapper)GetValue(SqlServerConfigProperty); }
			set { SetValue(SqlServerConfigProperty, value); }
		}

		#region IPartImportsSatisfiedNotification members
		/// <summary>
		/// MEF calls this after imports are set, which is why configManager can be used here.
		/// </summary>
		public void OnImportsSatisfied()
		{
			SqlServerModuleConfigSection sqlServerModuleConfig = configManager.GetConfigSection<SqlServerModuleConfigSection>("SqlServerModule");
			SqlServerModuleConfig = new ConfigSectionWrapper(sqlServerModuleConfig);
		}
		#endregion

		#region IOptionsPage members

		public void AcceptChanges()
		{
			// The loop runs over an array that currently holds only the one wrapper.
			ConfigSectionWrapper[] configSections = { SqlServerModuleConfig };
			foreach (var configSection in configSections)
			{
				configSection.AcceptChanges();
			}
		}

		public void RejectChanges()
		{

		}

		#endregion
	}
}
