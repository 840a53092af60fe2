/*
 * Holds the options-page settings for one content type. These are its name, joined extensions,
 * shell type description, small icon and the chosen open action with its verb or user command id.
 * Callers register menu entries first. Commands later turns those entries into WPF menu items,
 * each backed by an OpenActionCommand that writes its action, verb and command id back to this
 * model when executed. Setting Action, Verb or CommandId raises PropertyChanged and marks the
 * model changed until AcceptChanges. Each OpenActionCommand listens to that event to refresh its
 * checked state. Adding or removing entries drops the cached menu and announces a new Commands
 * value.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Fb2Library.Commands;
using Fb2Library.Config;
using Fb2Library.Services;

using Fb2Library.Properties;

#endregion

namespace Fb2Library.Options
{
	#region ContentTypeViewModel

	internal sealed partial class ContentTypeViewModel : DispatcherObject, IChangeTracking, INotifyPropertyChanged
	{
		#region Constants

		/// <summary>
		/// Flags for SHGetFileInfo. USEFILEATTRIBUTES lets the shell answer from the extension
		/// alone, so no file has to exist.
		/// </summary>
		private const uint SHGFI_SMALLICON = 0x1;
		private const uint SHGFI_USEFILEATTRIBUTES = 0x10;
		private const uint SHGFI_ICON = 0x100;
		private const uint SHGFI_TYPENAME = 0x400;
		/// <summary>
		/// Size of the region cut from the shell icon handle when it is turned into a BitmapSource.
		/// </summary>
		private const int SmallIconWidth = 16;
		private const int SmallIconHeight = 16;

		#endregion

		#region ActionEntry type

		/// <summary>
		/// One registered menu entry. Verb is only compared for ShellExecute entries and CommandId
		/// only for user command entries.
		/// </summary>
		private sealed class ActionEntry
		{
			private string mHeader;
			private bool mBeginGroup;
			private MimeTypeOpenAction mOpenAction;
			private string mVerb;
			private string mCommandId;

			public string Header { get { return mHeader; } set { mHeader = value; } }
			public bool BeginGroup { get { return mBeginGroup; } set { mBeginGroup = value; } }
			public MimeTypeOpenAction OpenAction { get { return mOpenAction; } set { mOpenAction = value; } }
			public string Verb { get { return mVerb; } set { mVerb = value; } }
			public string CommandId { get { return mCommandId; } set { mCommandId = value; } }
		}

		#endregion

		#region OpenActionCommand

		private sealed partial class OpenActionCommand : ICheckable, ICommand
		{
			private readonly ContentTypeViewModel mParent;
			private readonly MimeTypeOpenAction mOpenAction;
			private string mVerb;
			private string mCommandId;
			private EventHandler mCanExecuteChanged;
			private EventHandler mIsCheckedChanged;

			/// <summary>
			/// Subscribing to the parent lets IsChecked notifications follow every change of the
			/// parent's action, verb or command id.
			/// </summary>
			public OpenActionCommand(ContentTypeViewModel parent, MimeTypeOpenAction openAction)
			{
				mParent = parent;
				mOpenAction = openAction;

				mParent.PropertyChanged += Parent_PropertyChanged;
			}

			public event EventHandler CanExecuteChanged
			{
				add { mCanExecuteChanged += value; }
				remove { mCanExecuteChanged -= value; }
			}

			public event EventHandler IsCheckedChanged
			{
				add { mIsCheckedChanged += value; }
				remove { mIsCheckedChanged -= value; }
			}

			public string Verb
			{
				get { return mVerb; }
				set
				{
					if (mVerb != value)
					{
						mVerb = value;
						OnIsCheckedChanged();
					}
				}
			}

			public string CommandId
			{
				get { return mCommandId; }
				set
				{
					if (mCommandId != value)
					{
						mCommandId = value;
						OnIsCheckedChanged();
					}
				}
			}

			/// <summary>
			/// None and the internal viewer match on action alone. ShellExecute also needs the same
			/// verb, and a user command the same command id. Both are compared ordinally, so "Open"
			/// and "open" do not match here.
			/// </summary>
			public bool? IsChecked
			{
				get
				{
					switch (mOpenAction)
					{
					default:
						return false;
					case MimeTypeOpenAction.None:
					case MimeTypeOpenAction.OpenInInternalViewer:
						return (mParent.Action == mOpenAction);
					case MimeTypeOpenAction.OpenUsingShellExecute:
						return ((mParent.Action == mOpenAction) && (String.Compare(mParent.Verb, mVerb, StringComparison.Ordinal) == 0));
					case MimeTypeOpenAction.OpenUsingUserCommand:
						return ((mParent.Action == mOpenAction) && (String.Compare(mParent.CommandId, mCommandId, StringComparison.Ordinal) == 0));
					}
				}
			}

			/// <summary>
			/// Each parent setter raises events only when its value really differs. Action is
			/// assigned last, after the verb and command id it depends on are already in place.
			/// </summary>
			public void Execute(object parameter)
			{
				mParent.Verb = mVerb;
				mParent.CommandId = mCommandId;
				mParent.Action = mOpenAction;
			}

			public bool CanExecute(object parameter)
			{
				return true;
			}

			/// <summary>
			/// These three names are exactly the parent values that IsChecked reads.
			/// </summary>
			private void Parent_PropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				switch (e.PropertyName)
				{
				case "Action":
				case "Verb":
				case "CommandId":
					OnIsCheckedChanged();
					break;
				}
			}

			private void OnIsCheckedChanged()
			{
				EventHandler handler = mIsCheckedChanged;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			}
		}

		#endregion

		#region Properties

		private readonly string mName;
		private readonly bool mImportant;
		private readonly BitmapSource mIcon;
		private readonly string mExtension;
		private readonly string mDescription;
		private MimeTypeOpenAction mOpenAction;
		private string mVerb;
		private string mCommandId;
		private string mActionText;
		private bool mIsChanged;
		private List<UIElement> mCommands;
		private readonly List<ActionEntry> mMenuItems;

		#endregion

		#region Constructors

		/// <summary>
		/// Extensions are joined with a slash, e.g. {"fb2", "zip"} gives "fb2/zip". The shell
		/// lookup uses only the default extension.
		/// </summary>
		public ContentTypeViewModel(IMimeType mimeType)
		{
			mName = mimeType.Name;
			mExtension = String.Join(@"/", mimeType.Extensions);
			mImportant = MimeUtils.KnownBookTypes.Contains(mimeType.Name);

			NativeMethods.SHFILEINFO shellFileInfo;
			shellFileInfo = new NativeMethods.SHFILEINFO();
			NativeMethods.SHGetFileInfo(mimeType.DefaultExtension, 0, ref shellFileInfo, Marshal.SizeOf(shellFileInfo), SHGFI_USEFILEATTRIBUTES | SHGFI_TYPENAME | SHGFI_ICON | SHGFI_SMALLICON);
			mDescription = shellFileInfo.szTypeName;

			// With SHGFI_ICON the caller owns the returned handle. It is destroyed in finally even
			// if the conversion throws; a zero handle leaves Icon null.
			if (shellFileInfo.hIcon != IntPtr.Zero)
			{
				try
				{
					mIcon = Imaging.CreateBitmapSourceFromHIcon(shellFileInfo.hIcon, new Int32Rect(0, 0, SmallIconWidth, SmallIconHeight), BitmapSizeOptions.FromEmptyOptions());
				}
				finally
				{
					NativeMethods.DestroyIcon(shellFileInfo.hIcon);
				}
			}

			mMenuItems = new List<ActionEntry>();
			// Fallback text that ActionText returns until some entry matches the current action.
			mActionText = Strings.ContentTypeOptionPage_DoNothing;
		}

		#endregion

		#region Event handling

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Menu item management

		public void AddOpenAction(string header, MimeTypeOpenAction action)
		{
			AddGroupedOpenAction(header, false, action);
		}

		public void AddGroupedOpenAction(string header, bool beginGroup, MimeTypeOpenAction action)
		{
			AddEntry(header, beginGroup, action, null, null);
		}

		public void AddEntry(string header, bool beginGroup, MimeTypeOpenAction action, string verb, string commandId)
		{
			mMenuItems.Add(new ActionEntry { Header = header, BeginGroup = beginGroup, OpenAction = action, Verb = verb, CommandId = commandId, });
		}

		/// <summary>
		/// Inserts the user command just before the first None entry. A None entry must already
		/// exist, or the index is -1 and List.Insert throws. The new entry begins a group only when
		/// the entry before it is not a user command. For example, with [Viewer, Shell "open",
		/// None], the first user command lands at 2 with a separator and the second at 3 without
		/// one.
		/// </summary>
		public void AddUserCommand(string header, string commandId)
		{
			var found = false;

			var index = GetMenuItemIndex(MimeTypeOpenAction.None, null, null);
			if (index > 0)
			{
				var menuItem = mMenuItems[index - 1];
				if (menuItem.OpenAction != MimeTypeOpenAction.OpenUsingUserCommand)
				{
					found = true;
				}
			}

			mMenuItems.Insert(index, new ActionEntry { Header = header, BeginGroup = found, OpenAction = MimeTypeOpenAction.OpenUsingUserCommand, CommandId = commandId });

			// The menu is rebuilt only if it was already built; the notification makes bound menus
			// fetch it again.
			if (mCommands != null)
			{
				mCommands = null;
				OnPropertyChanged("Commands");
			}
		}

		/// <summary>
		/// Returns the first matching index, or -1. Verb and command id are compared ignoring case
		/// here, unlike in IsChecked.
		/// </summary>
		private int GetMenuItemIndex(MimeTypeOpenAction action, string verb, string commandId)
		{
			for (var index = 0; index < mMenuItems.Count; index++)
			{
				var menuItem = mMenuItems[index];

				switch (action)
				{
				case MimeTypeOpenAction.None:
				case MimeTypeOpenAction.OpenInInternalViewer:
					if (menuItem.OpenAction == action)
					{
						return index;
					}
					break;
				case MimeTypeOpenAction.OpenUsingShellExecute:
					if ((menuItem.OpenAction == action) && String.Compare(menuItem.Verb, verb, StringComparison.OrdinalIgnoreCase) == 0)
					{
						return index;
					}
					break;
				case MimeTypeOpenAction.OpenUsingUserCommand:
					if ((menuItem.OpenAction == action) && String.Compare(menuItem.CommandId, commandId, StringComparison.OrdinalIgnoreCase) == 0)
					{
						return index;
					}
					break;
				}
			}

			return -1;
		}

		/// <summary>
		/// If the removed entry began a group, the flag moves to the entry after it, so that group
		/// keeps its separator. Returns false when nothing matched.
		/// </summary>
		public bool RemoveEntry(MimeTypeOpenAction action, string verb, string commandId)
		{
			var index = GetMenuItemIndex(action, verb, commandId);
			if (index >= 0)
			{
				var menuItem = mMenuItems[index];

				if (menuItem.BeginGroup)
				{
					if (index < mMenuItems.Count - 1)
					{
						mMenuItems[index + 1].BeginGroup = true;
					}
				}

				mMenuItems.RemoveAt(index);

				if (mCommands != null)
				{
					mCommands = null;
					OnPropertyChanged("Commands");
				}
			}
			// True only when an entry was removed.
			return index >= 0;
		}

		#endregion

		#region IChangeTracking implementation

		/// <summary>
		/// Clears the flag; any later real change to Action, Verb or CommandId sets it again.
		/// </summary>
		public void AcceptChanges()
		{
			mIsChanged = false;
		}

		#endregion

		#region CommandMenuItems

		/// <summary>
		/// A separator is added only when a group begins after at least one item and the list does
		/// not already end in a separator. This avoids leading or doubled separators. Each
		/// MenuItem's IsChecked is bound one way to its command. WPF follows the command's
		/// IsCheckedChanged event to refresh the check mark.
		/// </summary>
		private List<UIElement> CreateCommands()
		{
			var commands = new List<UIElement>();

			foreach (var menuItem in mMenuItems)
			{
				var menuItemCommand = new OpenActionCommand(this, menuItem.OpenAction);
				menuItemCommand.Verb = menuItem.Verb;
				menuItemCommand.CommandId = menuItem.CommandId;

				if (menuItem.BeginGroup)
				{
					var endItem = commands.LastOrDefault();
					if (endItem != null && !(endItem is Separator))
					{
						commands.Add(new Separator());
					}
				}

				var element = new MenuItem
					{
						Header = menuItem.Header,
						Command = menuItemCommand,
						IsCheckable = true,
					};

				var binding = new Binding(@"IsChecked");
				binding.Source = menuItemCommand;
				binding.Mode = BindingMode.OneWay;
				element.SetBinding(MenuItem.IsCheckedProperty, binding);

				commands.Add(element);
			}

			return commands;
		}

		#endregion

		#region Event wrapper methods

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		#region IChangeTracking Properties

		public bool IsChanged
		{
			get { return mIsChanged; }
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Like Verb and CommandId, the setter also announces ActionText, because the displayed
		/// header depends on all three values.
		/// </summary>
		public MimeTypeOpenAction Action
		{
			get { return mOpenAction; }
			set
			{
				if (mOpenAction != value)
				{
					mOpenAction = value;
					OnPropertyChanged("Action");
					OnPropertyChanged("ActionText");
					mIsChanged = true;
				}
			}
		}

		public string Verb
		{
			get { return mVerb; }
			set
			{
				if (mVerb != value)
				{
					mVerb = value;
					OnPropertyChanged("Verb");
					OnPropertyChanged("ActionText");
					mIsChanged = true;
				}
			}
		}

		public string CommandId
		{
			get { return mCommandId; }
			set
			{
				if (mCommandId != value)
				{
					mCommandId = value;
					OnPropertyChanged("CommandId");
					OnPropertyChanged("ActionText");
					mIsChanged = true;
				}
			}
		}

		public string Name { get { return mName; } }

		public bool Important { get { return mImportant; } }

		public BitmapSource Icon { get { return mIcon; } }

		public string Extension { get { return mExtension; } }

		public string Description { get { return mDescription; } }

		/// <summary>
		/// Scans every entry and keeps the header of the last one that matches the current action.
		/// Verb and command id are compared ignoring case. If nothing matches, or the action is not
		/// one of the four handled values, the last stored text is returned, starting with the
		/// constructor's fallback.
		/// </summary>
		public string ActionText
		{
			get
			{
				foreach (var menuItem in mMenuItems)
				{
					switch (mOpenAction)
					{
					default:
						continue;
					case MimeTypeOpenAction.None:
					case MimeTypeOpenAction.OpenInInternalViewer:
						if (mOpenAction != menuItem.OpenAction)
						{
							continue;
						}
							mActionText = menuItem.Header;
						continue;
					case MimeTypeOpenAction.OpenUsingShellExecute:
						if ((mOpenAction != menuItem.OpenAction) || (String.Compare(mVerb, menuItem.Verb, StringComparison.OrdinalIgnoreCase) != 0))
						{
							continue;
						}
							mActionText = menuItem.Header;
						continue;
					case MimeTypeOpenAction.OpenUsingUserCommand:
						if ((mOpenAction == menuItem.OpenAction) && (String.Compare(mCommandId, menuItem.CommandId, StringComparison.OrdinalIgnoreCase) == 0))
						{
							mActionText = menuItem.Header;
						}
						continue;
					}
				}
				return mActionText;
			}
		}

		/// <summary>
		/// VerifyAccess throws when called off the dispatcher thread that created this model. The
		/// list is built once and reused until an entry is added or removed.
		/// </summary>
		public IEnumerable<UIElement> Commands
		{
			get
			{
				VerifyAccess();

				if (mCommands == null)
				{
					mCommands = CreateCommands();
				}

				return mCommands;
			}
		}

		#endregion
	}

	#endregion
}
