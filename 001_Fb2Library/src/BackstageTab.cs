using System;
using Fb2Library;
using Fb2Library.Commands;

/// <summary>
/// A backstage tab of the main window whose content is a view model MEF supplies lazily, so it is
/// only created when the tab content is first requested.
/// </summary>
internal abstract class BackstageTab<TContent> : LibraryCommand, IBackstageTab {
	private readonly Lazy<TContent> content;

	protected BackstageTab(string name, Lazy<TContent> content)
		: base(name, typeof(Fb2Library.MainWindow)) {
		this.content = content;
	}

	#region IBackstageTab Members
	public object Content {
		get { return this.content.Value; }
	}
	#endregion
}
