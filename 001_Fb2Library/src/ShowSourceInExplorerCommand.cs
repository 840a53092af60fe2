/*
 * Context-menu command in the import process log that opens the selected entry's source file in
 * Explorer. It is enabled only when exactly one entry is selected and a source path is known. An
 * ImportTask supplies its NameURI, and any other entry falls back to the view's SourceBookInfo
 * file name. On execution the path is resolved through the injected file system manager, the use
 * is reported to analytics, and the local path is handed to OpenInExplorer.
 */
using System;
using System.ComponentModel.Composition;
using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.Extensibility;
using Fb2Library.Import;
using VirtualFileSystem;

[ExportCommand("ProcessLog.ContextMenu", BeginGroup = true, BeforeCommand = "MoveSourceBookCommand", AfterCommand = "CreateBookMetadataCommand", LabelTitle = "ImportView_ShowSourceInExplorerCommand", ResourceType = typeof(Fb2Library.Properties.Strings))]
internal sealed class ShowSourceInExplorerCommand : BookFileCommandBase
{
	[Import(typeof(VirtualFileSystem.IFileSystemManager))]
	protected VirtualFileSystem.IFileSystemManager Manager { private get; set; }

	protected override bool OnCanExecute(object parameter)
	{
		IImportView view = parameter as IImportView;
		if (view == null) return false;

		Fb2DocumentEntry child = view.SelectedDocumentEntry;
		// OnExecute relies on this check to reject a selection of more than one entry, since it
		// reads only SelectedDocumentEntry.
		if (child == null || view.SelectedItems.Count > 1) return false;

		ImportTask bem = child as ImportTask;
		if (bem == null)
		{
			BriefBookInfo bbi = view.SourceBookInfo;
			if (bbi != null && !String.IsNullOrEmpty(bbi.FileName)) return true;
		}
		else
		{
			if (!String.IsNullOrEmpty(bem.NameURI)) return true;
		}
		return false;
	}

	protected override void OnExecute(object parameter)
	{
		IImportView view = parameter as IImportView;
		if (view == null) return;

		IFileName file = null;
		ImportTask bem = view.SelectedDocumentEntry as ImportTask;
		if (bem != null) file = Manager.ResolveURI(bem.NameURI);
		else
		{
			BriefBookInfo bbi = view.SourceBookInfo;
			if (bbi != null) file = Manager.ResolveURI(bbi.FileName);
		}
		
		if (file != null)
		{
			AnalyticsMonitor.TrackFeature("ImportView.ShowSourceInExplorer");
			
			// The resolved URI is turned into a local file path. Nothing is opened when that path
			// is null or empty.
			String cmdLine = ResolveLocalFilePath(Manager, String.Empty, file.URI);
			if (!String.IsNullOrEmpty(cmdLine))
			{
				OpenInExplorer(cmdLine);
			}
		}
	}

	/// <summary>
	/// Injected by composition like Manager; OnExecute records the feature use before opening the
	/// file.
	/// </summary>
	[Import(typeof(EQATEC.Analytics.Monitor.IAnalyticsMonitor))]
	protected EQATEC.Analytics.Monitor.IAnalyticsMonitor AnalyticsMonitor { set; private get; }
}
