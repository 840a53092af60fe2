/*
 * View model for the options used to create a library database: the target file, a mount point,
 * one of three storage modes, a naming pattern and an optional source collection file. The setters
 * raise PropertyChanged and update each other. Setting FileName resets the overwrite confirmation
 * and, unless the user typed a mount point, recomputes it. Changing WorkMode clears or recomputes
 * the mount point and refreshes the two "enabled" flags. Picking a collection file through the
 * browse command fills FileName if it is empty and enables or disables storage modes by the file's
 * extension. Derived classes hook in through the virtual members and the OnCollectionChanged and
 * OnConnectionSettingChanged callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using Fb2Library.Commands;
using Fb2Library.Data;
using Fb2Library.Dialogs;
using Fb2Library.Services;
using Path = System.IO.Path;

namespace Fb2Library.ViewModels
{
	[Obfuscation( Exclude = false, Feature = "-rename", ApplyToMembers = false )]
	public class CreateDbOptions : INotifyPropertyChanged, ICreateDbOptions
	{
		/// <summary>
		/// Keys 0 to 2 are the WorkMode values; EnableStorageMode and DisableStorageMode toggle
		/// IsEnabled on these shared entries, which WorkModes exposes.
		/// </summary>
		readonly Dictionary<int, BookStorageMode> modes = new Dictionary<int, BookStorageMode>() {
			{ 0, new BookStorageMode() {  Title = "Database" } },
			{ 1, new BookStorageMode() { Title = "Filesystem" } },
			{ 2, new BookStorageMode() { Title = "Index only" } },
		};

		#region Fields

		string fileName;
		string mountPoint;
		/// <summary>
		/// True once MountPoint was assigned through its setter; while it is true, FileName changes
		/// no longer overwrite the mount point.
		/// </summary>
		bool isMountPointSet;
		int workMode;
		string namingPattern;
		string databaseId;
		bool isOptionsExpanded;
		BookCollection collection;
		bool isOverwriteConfirmed;
		string collectionFile;
		ConnectionSettings connectionSettings;
		protected ICommand selectCollectionCommand;
		#endregion

		/// <summary>
		/// Defaults to mode 1, where the mount point is enabled, but mountPoint stays null until a
		/// FileName is set.
		/// </summary>
		public CreateDbOptions()
		{
			namingPattern = @"*AA*\*NL*[ *NF*][ *NM*][ *NN*]\[*NL* - ]*BN*[ (*SN* - *SI*)][.*ID*]{ }{T}";
			workMode = 1;
			collection = BookCollection.LocalCollection;
			isMountPointSet = false;
			selectCollectionCommand = new BrowseForCollectionCommand( this );
		}

		#region ICreateDbOptions Members

		public virtual ICommand SelectFileCommand
		{
			// The base class offers no command; derived classes override this.
			get { return null; }
		}

		/// <summary>
		/// Builds the directory plus the file name without its extension, e.g. "C:\lib\books.fbl"
		/// gives "C:\lib\books". A bare "books.fbl" falls back to the user's documents folder plus
		/// "Fb2Library\books". Null or empty input gives an empty string.
		/// </summary>
		protected static string GetMountPointFromFilename( string fileName )
		{
			if(!string.IsNullOrEmpty( fileName ))
			{
				string path = Path.GetDirectoryName( fileName );
				if(string.IsNullOrEmpty( path ))
				{
					path = Environment.GetFolderPath( Environment.SpecialFolder.Personal );
					path = Path.Combine( path, "Fb2Library" );
				}
				return Path.Combine( path, Path.GetFileNameWithoutExtension( fileName ) );
			}
			return string.Empty;
		}

		public virtual IEnumerable WorkModes
		{
			// Yields the key/mode pairs in key order, so index 0 to 2 in a list matches WorkMode.
			get { return modes.AsEnumerable().OrderBy( x => x.Key ); }
		}

		protected virtual Dictionary<int, BookStorageMode> Modes
		{
			get { return modes; }
		}


		[Obfuscation( Exclude = false, Feature = "-rename" )]
		public virtual object Catalog
		{
			// A WPF binding treats DependencyProperty.UnsetValue as "no value"; derived classes
			// override this to supply a real catalog.
			get { return DependencyProperty.UnsetValue; }
		}

		[Obfuscation( Exclude = false, Feature = "-rename" )]
		public string FileName
		{
			get { return fileName; }
			set
			{
				if(fileName != value)
				{
					fileName = value;
					if(!IsMountPointSet && IsMountPointEnabled)
					{
						// Writes the field, not the property, so isMountPointSet stays false and
						// later file names keep driving the mount point.
						mountPoint = GetMountPointFromFilename( fileName );
						OnPropertyChanged( "MountPoint" );
					}
					// A new target file invalidates any earlier confirmation to overwrite an
					// existing one.
					IsOverwriteConfirmed = false;
					OnPropertyChanged( "FileName" );
				}
			}
		}

		[Obfuscation( Exclude = false, Feature = "-rename" )]
		public string MountPoint
		{
			get { return mountPoint; }
			set
			{
				if(mountPoint != value)
				{
					mountPoint = value;
					// Marks the mount point as user-chosen, even if the value is empty; only a
					// WorkMode change that disables the mount point clears this flag.
					isMountPointSet = true;
					OnPropertyChanged( "MountPoint" );
				}
			}
		}

		[Obfuscation( Exclude = false, Feature = "-rename" )]
		public virtual bool IsMountPointEnabled
		{
			get
			{
				// Mode 1 always allows a mount point. Mode 2 allows one only when the collection
				// is the very CreateFromFileCollection instance, compared by reference. Mode 0 and
				// any other value do not.
				switch(workMode)
				{
					case 1:
						return true;
					case 2:
						if(ReferenceEquals( collection, BookCollection.CreateFromFileCollection ))
							return true;
						return false;
					default:
						return false;
				}
			}
		}

		protected bool IsMountPointSet
		{
			get { return isMountPointSet; }
		}

		[Obfuscation( Exclude = false, Feature = "-rename" )]
		public string NamingPattern
		{
			get { return namingPattern; }
			set
			{
				if(namingPattern != value)
				{
					namingPattern = value;
					OnPropertyChanged( "NamingPattern" );
				}
			}
		}

		[Obfuscation( Exclude = false, Feature = "-rename" )]
		public bool IsNamingPatternEnabled
		{
			get
			{
				// Only modes 0 and 1 use the naming pattern; mode 2 and others do not.
				switch(workMode)
				{
					case 0:
					case 1:
						return true;
					default:
						return false;
				}
			}
		}

		[Obfuscation( Exclude = false, Feature = "-rename" )]
		public int WorkMode
		{
			get { return workMode; }
			set
			{
				if (workMode != value)
				{
					workMode = value;
					// The mount point is fixed up before WorkMode is raised, so listeners reacting
					// to WorkMode already see the matching MountPoint.
					if (!IsMountPointEnabled)
					{
						mountPoint = string.Empty;
						isMountPointSet = false;
						OnPropertyChanged( "MountPoint" );
					}
					else if (!isMountPointSet)
					{
						mountPoint = GetMountPointFromFilename( fileName );
						OnPropertyChanged( "MountPoint" );
					}
					OnPropertyChanged( "WorkMode" );
					OnPropertyChanged( "IsMountPointEnabled" );
					OnPropertyChanged( "IsNamingPatternEnabled" );
				}
			}
		}

		[Obfuscation( Exclude = false, Feature = "-rename" )]
		public BookCollection Collection
		{
			get { return collection; }
			set
			{
				// Compared by reference, so assigning an equal but distinct instance still counts
				// as a change.
				if(!ReferenceEquals( collection, value ))
				{
					collection = value;
					OnCollectionChanged();
					OnPropertyChanged( "Collection" );
				}
			}
		}

		protected virtual void OnCollectionChanged()
		{
		}

		public string DatabaseId
		{
			get { return databaseId; }
			set
			{
				if(databaseId != value)
				{
					databaseId = value;
					OnPropertyChanged( "DatabaseId" );
				}
			}
		}

		[Obfuscation( Exclude = false, Feature = "-rename" )]
		public bool IsOptionsExpanded
		{
			get { return isOptionsExpanded; }
			set
			{
				if(isOptionsExpanded != value)
				{
					isOptionsExpanded = value;
					OnPropertyChanged( "IsOptionsExpanded" );
				}
			}
		}

		public bool IsOverwriteConfirmed
		{
			get { return isOverwriteConfirmed; }
			set
			{
				if(isOverwriteConfirmed != value)
				{
					isOverwriteConfirmed = value;
					OnPropertyChanged( "IsOverwriteConfirmed" );
				}
			}
		}

		public ConnectionSettings ConnectionSettings
		{
			get { return connectionSettings; }
			set
			{
				if(!ReferenceEquals( connectionSettings, value ))
				{
					connectionSettings = value;
					OnConnectionSettingChanged();
					OnPropertyChanged( "ConnectionSettings" );
				}
			}
		}

		protected virtual void OnConnectionSettingChanged()
		{
			// Copying the database into FileName goes through its setter, so the mount point and
			// overwrite flag follow; a null setting leaves FileName unchanged.
			if(connectionSettings != null)
				FileName = connectionSettings.Database;
		}

		#region SelectFile wrapper class

		public ICommand SelectCollectionCommand
		{
			get { return selectCollectionCommand; }
		}

		public string CollectionFile
		{
			get { return collectionFile; }
			set
			{
				if(collectionFile != value)
				{
					collectionFile = value;
					OnPropertyChanged( "CollectionFile" );
					OnCollectionFileChanged();
				}
			}
		}

		protected void DisableStorageMode( int mode )
		{
			BookStorageMode v;
			if(Modes.TryGetValue( mode, out v ))
				v.IsEnabled = false;
		}

		protected void EnableStorageMode( int mode )
		{
			BookStorageMode v;
			if (Modes.TryGetValue( mode, out v ))
				v.IsEnabled = true;
		}

		/// <summary>
		/// Example: with FileName empty, choosing "D:\books\lib.inpx" sets FileName to "lib.fbl",
		/// moves WorkMode from 0 or 1 to 2, and disables modes 0 and 1. An extension not listed
		/// leaves the modes as they are; clearing the file re-enables modes 0 and 1.
		/// </summary>
		void OnCollectionFileChanged()
		{
			if(!string.IsNullOrEmpty( collectionFile ))
			{
				if(string.IsNullOrEmpty( FileName ))
				{
					FileName = Path.ChangeExtension( Path.GetFileName( collectionFile ), ".fbl" );
				}
				// Lower-casing makes ".INPX" and ".inpx" match the same case.
				switch((Path.GetExtension( collectionFile ) ?? "").ToLowerInvariant())
				{
					case ".xml":
						EnableStorageMode( 0 );
						EnableStorageMode( 1 );
						break;

					case ".db":
					case ".inpx":
					case ".hlc2":
						// The mode is moved to 2 before modes 0 and 1 are disabled, so the
						// selection never rests on a disabled mode.
						if (WorkMode < 2)
							WorkMode = 2;
						DisableStorageMode( 0 );
						DisableStorageMode( 1 );
						break;

				}
			}
			else
			{
				EnableStorageMode( 0 );
				EnableStorageMode( 1 );
			}
		}


		private sealed class BrowseForCollectionCommand : CommandBase
		{
			readonly CreateDbOptions model;
			public BrowseForCollectionCommand( CreateDbOptions model )
			{
				this.model = model;
			}

			/// <summary>
			/// Shows an open-file dialog owned by the main window; CollectionFile changes only when
			/// the user confirms an existing file.
			/// </summary>
			public override void Execute( object parameter )
			{
				var dlg = new VistaOpenFileDialog();
				dlg.Title = "Open file...";
				dlg.Filter = "All Files (*.*)|*.*";
				dlg.CheckPathExists = true;
				dlg.CheckFileExists = true;

				if(dlg.ShowDialog( Application.Current.MainWindow ) == true)
				{
					model.CollectionFile = dlg.FileName;
				}
			}

			public override bool CanExecute( object parameter )
			{
				return true;
			}
		}
		#endregion
		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged( string propertyName )
		{
			// Copying the delegate to a local means an unsubscribe between the null check and the
			// call cannot cause a null invocation.
			var handler = PropertyChanged;
			if(handler != null)
				handler( this, new PropertyChangedEventArgs( propertyName ) );
		}

		#endregion
	}
}
