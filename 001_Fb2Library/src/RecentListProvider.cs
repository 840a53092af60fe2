/*
 * Holds the application's recent files list, filled from the MRU configuration section, and
 * mirrors files added later into the Windows 7 jump list. On Windows 7, when the shell's recent
 * list for the application is empty, the configured files are first written to the jump list. Both
 * bounded lists hold at most MaxRecentCount entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Shell;
using Fb2Library;
using Fb2Library.Config;
using Fb2Library.Utils;


[Export]
sealed class RecentListProvider {
	// Each list holds at most this many entries; a new one pushes out the oldest unpinned entry.
	private const int MaxRecentCount = 10;
	private readonly String _aplExePath;
	private readonly BoundedRecentList <RecentItem> _recentitems;
	private readonly BoundedRecentList <RecentItem> _recentplaces;

	[ImportingConstructor]
	public RecentListProvider(IConfigManager configManager) {
		_aplExePath = Assembly.GetEntryAssembly().Location;
		var mruItems = configManager.GetConfigSection <MruListConfigSection>(StringTable.GetString(2004125296));

		_recentitems = new BoundedRecentList <RecentItem>(MaxRecentCount);
		_recentplaces = new BoundedRecentList <RecentItem>(MaxRecentCount);

		if(WindowsVersion.RunningOnWin7) {
			IApplicationDocumentLists aplDocLists = (IApplicationDocumentLists)new CApplicationDocumentLists();
			try {
				object listObject;
				Guid iidIObjectArray = typeof(IObjectArray).GUID;
				// Asks the shell for up to 100 recent entries, only to test whether there are any.
				aplDocLists.GetList(DocumentListOption.Recent, 100, ref iidIObjectArray, out listObject);
				try {
					IObjectArray objectArray = (IObjectArray)listObject;
					uint itemsCount;
					objectArray.GetCount(out itemsCount);

					if(itemsCount == 0) {
						//virgin win7 Shell  doesn't have recentItems - add them manualy from our list
						try {
							// Configured files are replayed last to first, so the configuration's
							// first entry is added last. A ConfigurationException stops this
							// seeding but not the construction.
							foreach(FileConfigElement item in mruItems.Items.OfType <FileConfigElement>().Reverse()) {
									AddFileIntoWin7JumpList(item.Filename);
							}
						} catch(ConfigurationException) {	
						}
					}
				} finally {
					// Released in finally so the COM objects are freed even if the cast or
					// GetCount throws.
					Marshal.ReleaseComObject(listObject);
				}
			} finally {
				Marshal.ReleaseComObject(aplDocLists);
			}
		}

		// The same reversed order is used here, and each item's pinned state is carried over from
		// configuration.
		foreach(FileConfigElement item in mruItems.Items.OfType<FileConfigElement>().Reverse()) {
			_recentitems.Add(new RecentItem(item.Filename) {
				Pinned = item.Pinned
			});
		}
	}


	public BoundedRecentList <RecentItem> RecentItems {
		get {
			return _recentitems;
		}
	}


	public BoundedRecentList <RecentItem> RecentPlaces {
		get {
			return _recentplaces;
		}
	}

	private void AddFileIntoWin7JumpList(string filePath) {
		if(WindowsVersion.RunningOnWin7) {
			 // The task relaunches this executable with the path in quotes, so a path with spaces
			 // stays one argument.
			 var task = new JumpTask {
				Title = Path.GetFileNameWithoutExtension(filePath),
				Description = string.Format("{0}, {1}", Path.GetFileNameWithoutExtension(filePath), Path.GetDirectoryName(filePath)),
				ApplicationPath = _aplExePath,
				Arguments = "\"" + filePath + "\""
			};

			NativeMethods.SHFILEINFO rec = default(NativeMethods.SHFILEINFO);
			// The shell is asked about the extension alone; on a zero result the task keeps its
			// default icon.
			if(NativeMethods.SHGetFileInfo(Path.GetExtension(filePath), 0x80, ref rec, Marshal.SizeOf(rec), 0x1000 | 0x10) !=  IntPtr.Zero) {
				task.IconResourcePath = rec.szIconLocation;
				task.IconResourceIndex = rec.index;
			}
			JumpList.AddToRecentCategory(task);
		}
	}

	public void AddRecentFile(string fileName) {
		if(fileName == null) {
			throw new ArgumentNullException("fileName");
		}
		// Adds to the in-memory list first, then to the jump list when running on Windows 7.
		_recentitems.Add(new RecentItem(fileName));
		this.AddFileIntoWin7JumpList(fileName);
	}
}
