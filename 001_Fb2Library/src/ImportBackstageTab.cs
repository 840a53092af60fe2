using System;
using System.ComponentModel.Composition;
using Fb2Library;
using Fb2Library.ViewModels;

/// <summary>
/// The backstage tab of the imports (after the recent libraries); its content is the import tab
/// view model, which lists the commands exported as "ApplicationMenu.ImportCommand".
/// </summary>
[ExportCommand("Fb2Library.ApplicationMenu", LabelTitle = "Import", AfterCommand = "RecentItemCommand")]
internal sealed class ImportBackstageTab : BackstageTab<ImportTabViewModel> {
	[ImportingConstructor]
	public ImportBackstageTab(Lazy<ImportTabViewModel> importViewModel)
		: base("ImportBackstageTab", importViewModel) {
	}
}
