using System;
using System.ComponentModel.Composition;
using BLToolkit.EditableObjects;
using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.Resources;
using Fb2Library.ViewModels;

/// <summary>
/// Command class to add a new library to the list of libraries.
/// </summary>
[ExportCommand("Fb2Library.ApplicationMenu", ResourceType = typeof(Fb2Library.Properties.MainWindow), LargeImageSource = "/Images/Ribbon/new.png", KeyTipKey = "N", BeforeCommand = "RecentItemCommand", LabelTitle = "New", AfterCommand = "ConnectToServerCommand")]
internal sealed class NewItemBackstageTab : LibraryCommand, IBackstageTab {
	private readonly Lazy<NewItemTabViewModel> newLibrariesTab;

	/// <summary>
	/// MEF supplies the view model lazily, so it is only created when the tab content is first
	/// requested.
	/// </summary>
	[ImportingConstructor]
	public NewItemBackstageTab(Lazy<NewItemTabViewModel> newItemViewModel)
		: base(AnalyticsAction.ResetProcess, typeof(Fb2Library.MainWindow)) {
		newLibrariesTab = newItemViewModel;
	}

	#region IBackstageTab Members
	/// <summary>
	/// <see cref="Page"/> instance that can be used as consider the content of the functional area of the backstage tab.
	/// </summary>
	/// <returns>The page that will be displayed in the tab content area if this command was assigned to a tab.</returns>
	public object Content {
		// Reading Value creates the view model on first access; later reads return the same
		// instance.
		get { return this.newLibrariesTab.Value; }
	}
	#endregion
}
