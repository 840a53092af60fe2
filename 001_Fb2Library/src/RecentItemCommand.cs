using System;
using System.ComponentModel.Composition;
using Fb2Library;
using Fb2Library.ViewModels;

/// <summary>
/// The backstage tab of the recently opened libraries (the New tab is placed before it); its
/// content is the recent items view model, which registers the pin, unpin and remove handlers.
/// </summary>
[ExportCommand("Fb2Library.ApplicationMenu", ResourceType = typeof(Fb2Library.Properties.MainWindow), Name = "RecentItemCommand", LabelTitle = "Recent", KeyTipKey = "R")]
internal sealed class RecentItemCommand : BackstageTab<RecentItemsViewModel> {
	[ImportingConstructor]
	public RecentItemCommand(Lazy<RecentItemsViewModel> recentItemsViewModel)
		: base("RecentItemCommand", recentItemsViewModel) {
	}
}
