using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Xml;
using Fb2Library.Config;
using Fb2Library.Dialogs;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Import;

namespace Fb2Library
{
	/// <summary>
	/// Starting an import from the file system: the folder to import is chosen, and the import
	/// runner for it opens in the import view (which looks for the folder's books), as a reopened
	/// import log does.
	/// </summary>
	public partial class MainWindow
	{
		/// <summary>
		/// The saved import log starts with the root element of the file system import.
		/// </summary>
		private static bool ReadHeader(XmlReader reader)
		{
			return reader.MoveToContent() == XmlNodeType.Element && reader.Name == XmlConstants.ElementImportSourceCollection;
		}

		private void StartImport(IImportStrategy strategy, FileSystemImportSource importSource)
		{
			var dialog = new VistaFolderBrowserDialog();
			if (dialog.ShowDialog(this) != true)
			{
				return;
			}
			importSource.FileObject = manager.ResolveFile(dialog.SelectedPath);
			var section = configManager.GetConfigSection<ImportsConfigSection>(ConfigFile.ImportsSectionName);
			importSource.DontCheckForDuplicate = section.DontCheckForDuplicate;
			importSource.Filter = section.Filter;
			ShowImportView(new ImportRunner(strategy, importSource));
		}

		/// <summary>
		/// Composes the runner into the container, so its imports are satisfied, and navigates to the
		/// import view, which is handed the runner once it is shown (other pages shown meanwhile leave
		/// the handler subscribed).
		/// </summary>
		private void ShowImportView(ImportRunner context)
		{
			var batch = new CompositionBatch();
			AttributedModelServices.AddPart(batch, context);
			container.Compose(batch);
			var navigationService = viewFrame.NavigationService;
			if (navigationService != null)
			{
				var viewSourceUri = new Uri(String.Format("/FB2Library;component/Views/ImportViewDispatcher.xaml"), UriKind.Relative);
				var navigationEvent = eventAggregator.GetEvent<NavigatedEvent>();
				SubscriptionToken[] subscriptionToken = new SubscriptionToken[1];
				subscriptionToken[0] = navigationEvent.Subscribe(ThreadOption.UIThread, true,
				                                                 e =>
				                                                 	{
				                                                 		var view = e.Page as ImportView;
				                                                 		if (view != null)
				                                                 		{
				                                                 			navigationEvent.Unsubscribe(subscriptionToken[0]);
				                                                 			view.ViewModel = context;
				                                                 		}
				                                                 	});
				navigationService.Navigate(new ImportViewNavigationTarget(viewSourceUri));
			}
		}
	}
}
