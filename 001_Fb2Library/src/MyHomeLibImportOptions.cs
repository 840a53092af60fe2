/*
 * Holds the MyHomeLib import setting that picks the download host, plus the fixed list of choices
 * shown for it, and raises change notification when that choice changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fb2Library.Import;
using Fb2Library.Import.MyHomeLib;
using Fb2Library.Properties;

/// <summary>
/// Содержит настройки для импорта из MyHomeLib.
/// </summary>
internal sealed class MyHomeLibImportOptions : ImportOptions
{
	#region Members

	/// <summary>
	/// Maps each host choice to its display text: the local entry uses a localized string, the
	/// others are fixed site addresses.
	/// </summary>
	private static readonly Dictionary<MyHomeLibDownloadHost, String> MapForHosts = new Dictionary<MyHomeLibDownloadHost, String>
	                                                                                {
	                                                                                	{ MyHomeLibDownloadHost.Local, Strings.MyHomeLibImportOptions_LocalHost },
	                                                                                	{ MyHomeLibDownloadHost.Flibusta, "http://flibusta.is/" },
	                                                                                	{ MyHomeLibDownloadHost.LibRusEc, "http://lib.rus.ec/" },
	                                                                                };

	private MyHomeLibDownloadHost _myHomeLibDownloadHost;

	#endregion

	#region Properties

	/// <summary>
	/// Коллекция карт "произвольный заголовок/хост".
	/// </summary>
	public IEnumerable Hosts
	{
		get
		{
			// Pairs are sorted by the hosts' underlying enum values, not by their display text.
			return MapForHosts.AsEnumerable().OrderBy(x => x.Key);
		}
	}

	/// <summary>
	/// Альтернативный сервер для скачивания книг.
	/// </summary>
	public MyHomeLibDownloadHost DownloadHost
	{
		get { return _myHomeLibDownloadHost; }
		set
		{
			// Setting the same host again raises no notification.
			if (_myHomeLibDownloadHost == value) return;
			_myHomeLibDownloadHost = value;
			NotifyPropertyChanged("DownloadHost");
		}
	}

	#endregion
}
