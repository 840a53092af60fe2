/*
 * Lists the content types the shell has registered and lets the user pick, for each, how a file of
 * that type is opened, then writes the changed picks to the MIME types configuration section. On
 * the first Loaded event the rows are built on a background worker and, when it completes, wrapped
 * in a collection view that the grid shows and that Filter narrows. Changes to the ExternalTools
 * collection add or remove that tool's command on every row, once rows exist. AcceptChanges stores
 * only rows marked changed; RejectChanges drops the rows and rebuilds them from the saved
 * configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using Fb2Library.Config;
using Fb2Library.Properties;
using Fb2Library.Services;
using Fb2Library.Win32;
using Microsoft.Win32;
using CfgSections = Fb2Library.Config.FB2LibraryConfigSections;
using HwndSource = System.Windows.Interop.HwndSource;
using IComponentConnector = System.Windows.Markup.IComponentConnector;
using Page = System.Windows.Controls.Page;

namespace Fb2Library.Options
{
	[ExportOptionPage("/Options/ContentTypesOptionsPage.xaml", "ContentTypeOptionPage_CategoryName", ResourceType = typeof (Strings), Position = 4)]
	public partial class ContentTypesOptionsPage : Page, IOptionsPage
	{
		#region Fields

		/// <summary>
		/// The suffix test in LoadMimes passes its own case-insensitive comparison rather than
		/// using this set's comparer, so "image/PNG" is skipped just like "image/png".
		/// </summary>
		private static readonly ISet<String> ExcludedSuffices;
		/// <summary>
		/// Content type names skipped only on an exact match, ignoring case.
		/// </summary>
		private static readonly ISet<String> ExcludedExactNames;
		public static readonly DependencyProperty FilterProperty;

		/// <summary>
		/// Идентифицирует dependency property ExternalTools.
		/// </summary>
		public static readonly DependencyProperty ExternalToolsProperty;

		private static readonly Guid BHID_AssociationArray;
		private static Guid IID_IAssociationArray;
		/// <summary>
		/// Set only through the import and read by OnLoaded and AcceptChanges without a null check,
		/// so the import must be done before either runs.
		/// </summary>
		private IConfigManager m_Manager;
		/// <summary>
		/// Null until the background load completes, and again for a moment in RejectChanges; it
		/// serves as the "rows loaded" flag checked by OnLoaded and the tool-change handler.
		/// </summary>
		private ObservableCollection<ContentTypeViewModel> m_Mime;
		private ListCollectionView m_Filter;
		/// <summary>
		/// Read once so the filter's property names resolve against the row type.
		/// </summary>
		private readonly PropertyDescriptorCollection m_PropertyDescriptors;

		[DllImport("shlwapi.dll", EntryPoint = "AssocCreate")]
		private static extern int AssocCreate(Guid clsid, ref Guid riid,
			[MarshalAs(UnmanagedType.Interface)] out object associationArray);

		#endregion

		#region Ctors

		static ContentTypesOptionsPage()
		{
			ExcludedSuffices = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
			{
				"ec2", "txc", "apk", "jar", "png", "jpg", "zip"
			};
			ExcludedExactNames = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
				{
					"org.thebiblioteca.collection", "org.recluster-ru.collection"
				};

			// The default of null means no filter; the callback rebuilds the view's predicate on
			// every change of value.
			FilterProperty = DependencyProperty.Register("Filter", typeof (CriteriaOperator),
				typeof (ContentTypesOptionsPage),
				new UIPropertyMetadata(null, OnFilterChanged));

			ExternalToolsProperty = DependencyProperty.Register("ExternalTools",
				typeof (ObservableCollection<UserMenuEntryElementWrapper>),
				typeof (ContentTypesOptionsPage), new UIPropertyMetadata(null, OnExternalToolsChanged));


			BHID_AssociationArray = new Guid("BEA47CBA-CF95-4F18-9A68-29C49E27D6BE");
			IID_IAssociationArray = new Guid("DBE957D6-CC2E-4249-9351-6E5576A30C62");
		}

		public ContentTypesOptionsPage()
		{
			InitializeComponent();
			// Loading waits for Loaded because the imported manager is set only after the
			// constructor returns.
			Loaded += OnLoaded;
			m_PropertyDescriptors = TypeDescriptor.GetProperties(typeof (ContentTypeViewModel));
		}

		#endregion

		#region Properties

		[Import(typeof (IConfigManager))]
		protected IConfigManager Manager
		{
			set { m_Manager = value; }
		}

		public CriteriaOperator Filter
		{
			get { return (CriteriaOperator) GetValue(FilterProperty); }
			set { SetValue(FilterProperty, value); }
		}

		public ObservableCollection<UserMenuEntryElementWrapper> ExternalTools
		{
			get { return (ObservableCollection<UserMenuEntryElementWrapper>) GetValue(ExternalToolsProperty); }
			set { SetValue(ExternalToolsProperty, value); }
		}

		#endregion

		#region Methods

		private static void OnFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var me = d as ContentTypesOptionsPage;
			if (me != null)
			{
				me.UpdateFilter();
			}
		}

		private void UpdateFilter()
		{
			// Before the load completes there is no view; the completion handler calls this again,
			// so a filter set earlier still takes effect.
			if (m_Filter != null)
			{
				if (ReferenceEquals(Filter, null))
				{
					m_Filter.Filter = null;
				}
				else
				{
					ExpressionEvaluator evaluator = new ExpressionEvaluator(m_PropertyDescriptors, Filter, false);
					// DeferRefresh makes the view refresh once, when the block ends, instead of on
					// the assignment.
					using (m_Filter.DeferRefresh())
					{
						m_Filter.Filter = o => evaluator.Fit(o);
					}
				}
			}
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Loaded fires each time the page is shown; already loaded rows and their unsaved
			// edits are kept.
			if (m_Mime != null)
			{
				return;
			}
			// The section and the tool collection are read here on the UI thread, because the
			// dependency property cannot be read from the worker thread.
			ContentTypesOptionsPage self = this;
			var configMimeTypes = m_Manager.GetConfigSection<MimeTypesConfigSection>(CfgSections.MimeTypes);
			ObservableCollection<UserMenuEntryElementWrapper> externalTools = ExternalTools;

			BackgroundWorker worker = new BackgroundWorker();
			worker.WorkerReportsProgress = false;
			worker.WorkerSupportsCancellation = false;

			// Captured so the completion handler can rethrow a load error on this thread.
			Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

			worker.DoWork += delegate(object o, DoWorkEventArgs args_)
			{
				// Result holds the deferred sequence; the rows are created when the completion
				// handler copies it, on the UI thread that started the worker.
				var mimes = LoadMimes(configMimeTypes, externalTools);
				args_.Result = mimes;
			};

			var progress = new CompletionHandler();
			worker.RunWorkerCompleted += delegate(object o, RunWorkerCompletedEventArgs args_)
			{
				progress.Stop();

				if (args_.Error != null)
				{
					// Route the rethrown error past the dispatcher's unhandled-exception event,
					// which marks it handled so the failure does not end the application. The
					// handler handles only this error and removes itself once it has.
					DispatcherUnhandledExceptionEventHandler handler = null;
					handler = (sender1, eventArgs) =>
					{
						if (ReferenceEquals(eventArgs.Exception, args_.Error) ||
							(eventArgs.Exception != null && ReferenceEquals(eventArgs.Exception.InnerException, args_.Error)))
						{
							eventArgs.Handled = true;
							Application.Current.DispatcherUnhandledException -= handler;
						}
					};
					Application.Current.DispatcherUnhandledException += handler;
					// Send is the highest dispatcher priority, so the error is raised ahead of
					// other queued work.
					dispatcher.BeginInvoke(
						DispatcherPriority.Send, new Action<Exception>((e_) => { throw e_; }), args_.Error);
					// The rows stay null after an error, so the next Loaded event tries the load
					// again.
					return;
				}

				var mimes = (IEnumerable<ContentTypeViewModel>) args_.Result;
				// Copying into the collection enumerates the deferred query, which builds every
				// row here.
				var collection = new ObservableCollection<ContentTypeViewModel>(mimes);
				self.m_Mime = collection;
				// The view is taken before UpdateFilter so a Filter set during the load is applied
				// now.
				self.m_Filter = (ListCollectionView) CollectionViewSource.GetDefaultView(self.m_Mime);
				self.UpdateFilter();
				self.ContentGrid.DataSource = self.m_Mime;
			};

			worker.RunWorkerAsync();
		}

		/// <summary>
		/// The content types the shell knows (its MIME database), less the excluded ones, are read
		/// at once; their rows are built as the result is enumerated, so on the thread that takes
		/// them. Each row offers the internal viewer (books the library reads), the shell's open and
		/// edit verbs where an application is registered for them, doing nothing, and the user
		/// menu's tools, and starts from the stored choice or the default for its type.
		/// </summary>
		private static IEnumerable<ContentTypeViewModel> LoadMimes(MimeTypesConfigSection configMimeTypes, IEnumerable<UserMenuEntryElementWrapper> externalTools)
		{
			var mimeTypes = new List<IMimeType>();
			using (RegistryKey contentTypes = Registry.ClassesRoot.OpenSubKey(@"MIME\Database\Content Type"))
			{
				if (contentTypes != null)
				{
					foreach (string name in contentTypes.GetSubKeyNames())
					{
						// Checked before the key is opened; for example "application/x-zip" ends
						// with "zip" and is skipped.
						if (ExcludedExactNames.Contains(name) || ExcludedSuffices.Any(suffix => name.EndsWith(suffix, StringComparison.InvariantCultureIgnoreCase)))
						{
							continue;
						}
						using (RegistryKey contentType = contentTypes.OpenSubKey(name))
						{
							// Types without an Extension value are dropped, since shell
							// associations are looked up by extension.
							var extension = contentType == null ? null : contentType.GetValue("Extension") as string;
							if (!String.IsNullOrEmpty(extension))
							{
								mimeTypes.Add(new MimeType(name, null, null, extension));
							}
						}
					}
				}
			}
			// Tools without an Id are left out, as removal later matches tools by Id. ToList takes
			// a snapshot; later tool changes reach the rows through OnExternalToolsChanged.
			var tools = externalTools == null ? new List<UserMenuEntryElementWrapper>() : externalTools.Where(tool => !String.IsNullOrEmpty(tool.Id)).ToList();

			return mimeTypes.Select(mimeType =>
			{
				var mime = new ContentTypeViewModel(mimeType);
				if (MimeUtils.KnownBookTypes.Contains(mimeType.Name))
				{
					mime.AddOpenAction(Strings.ContentTypeOptionPage_OpenWithInternalViewer, MimeTypeOpenAction.OpenInInternalViewer);
				}
				var openWith = GetVerbApplication(mimeType.DefaultExtension, AssocVerb.AssocverbOpen);
				if (openWith != null)
				{
					mime.AddEntry(String.Format(Strings.ContentTypeOptionPage_OpenWith, openWith), false, MimeTypeOpenAction.OpenUsingShellExecute, AssocVerb.AssocverbOpen, null);
				}
				var editWith = GetVerbApplication(mimeType.DefaultExtension, AssocVerb.AssocverbEdit);
				if (editWith != null)
				{
					mime.AddEntry(String.Format(Strings.ContentTypeOptionPage_EditWith, editWith), false, MimeTypeOpenAction.OpenUsingShellExecute, AssocVerb.AssocverbEdit, null);
				}
				mime.AddGroupedOpenAction(Strings.ContentTypeOptionPage_DoNothing, true, MimeTypeOpenAction.None);
				foreach (var tool in tools)
				{
					mime.AddUserCommand(tool.DescriptionValue, tool.Id);
				}

				// A type with no stored element starts from its default; AcceptChanges then clears
				// the changed mark, so loading alone never causes a save.
				var element = configMimeTypes.ContentTypes[mimeType.Name] ?? MimeTypeElement.CreateFromMimeType(mimeType);
				mime.Action = element.Action;
				mime.Verb = element.Verb;
				mime.CommandId = element.CommandId;
				mime.AcceptChanges();
				return mime;
			});
		}

		/// <summary>
		/// The friendly name of the application the shell runs a verb of an extension with, or
		/// null when there is none.
		/// </summary>
		private static string GetVerbApplication(string extension, string verb)
		{
			// The first call passes no buffer and only asks for the length; it returns S_FALSE (1)
			// in that case, so anything else, or a zero length, means no application is
			// registered.
			uint length = 0;
			if (NativeMethods.AssocQueryString(NativeMethods.AssocFlags.NoTruncate, NativeMethods.AssocStringType.FriendlyAppName, extension, verb, null, ref length) != 1 || length == 0)
			{
				return null;
			}
			// The length counts the terminating null, so the buffer fits the whole name; the
			// second call returns S_OK (0) on success.
			var name = new StringBuilder((int)length);
			if (NativeMethods.AssocQueryString(NativeMethods.AssocFlags.NoTruncate, NativeMethods.AssocStringType.FriendlyAppName, extension, verb, name, ref length) != 0)
			{
				return null;
			}
			return name.ToString();
		}

		private static void OnExternalToolsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var self = d as ContentTypesOptionsPage;
			if (self != null)
			{
				INotifyCollectionChanged old;
				// Unsubscribing the replaced collection stops its later changes from editing rows.
				if ((old = e.OldValue as INotifyCollectionChanged) != null)
				{
					old.CollectionChanged -= self.OnExternalToolsChanged;
				}
				INotifyCollectionChanged @new;
				if ((@new = e.NewValue as INotifyCollectionChanged) != null)
				{
					@new.CollectionChanged += self.OnExternalToolsChanged;
				}
			}
		}

		private void OnExternalToolsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// With no rows yet there is nothing to update; rows built later take their tools from
			// the collection as it stands when the worker runs.
			if (m_Mime == null)
			{
				return;
			}
			// Only Add and Remove are handled; Replace, Move and Reset leave the rows unchanged.
			switch (e.Action)
			{
					case NotifyCollectionChangedAction.Add:
						foreach (UserMenuEntryElementWrapper entry in e.NewItems)
						{
							if (string.IsNullOrEmpty(entry.Id))
							{
								continue;
							}
							foreach (var mime in m_Mime)
							{
								mime.AddUserCommand(entry.DescriptionValue, entry.Id);
							}
						}
						break;
					case NotifyCollectionChangedAction.Remove:
						foreach (UserMenuEntryElementWrapper entry in e.OldItems)
						{
							if (string.IsNullOrEmpty(entry.Id))
							{
								continue;
							}
							var id = entry.Id;
							foreach (var mime in m_Mime)
							{
								mime.RemoveEntry(MimeTypeOpenAction.OpenUsingUserCommand, null, id);
								// A row whose chosen action was the removed tool falls back to
								// None; the Id match is ordinal, so "Tool" and "tool" differ.
								if (mime.Action == MimeTypeOpenAction.OpenUsingUserCommand && 
									string.Compare(mime.CommandId, id, StringComparison.Ordinal) == 0)
								{
									mime.Action = MimeTypeOpenAction.None;
								}
							}
						}
						break;
			}
		}

		public void AcceptChanges()
		{
			// Only rows marked changed are written, and a row with no stored element gets a new
			// one added to the section. Each written row is then marked unchanged, so a second
			// call writes nothing.
			var section = m_Manager.GetConfigSection<MimeTypesConfigSection>(CfgSections.MimeTypes);
			if (m_Mime != null)
			{
				foreach (var dirtyMime in m_Mime)
				{
					if (!dirtyMime.IsChanged)
					{
						continue;
					}
					var mime = section.ContentTypes[dirtyMime.Name];
					if (mime == null)
					{
						mime = new MimeTypeElement {MimeType = dirtyMime.Name};
						section.ContentTypes.Add(mime);
					}
					mime.Action = dirtyMime.Action;
					mime.Verb = dirtyMime.Verb;
					mime.CommandId = dirtyMime.CommandId;
					dirtyMime.AcceptChanges();
				}
			}
		}

		public void RejectChanges()
		{
			if (m_Mime != null)
			{
				foreach (var dirtyMime in m_Mime)
				{
					// Discarding calls AcceptChanges on each row. That only clears the changed
					// state; the rows are then reloaded from the saved configuration below.
					dirtyMime.AcceptChanges();
				}
				// Clearing the rows lets OnLoaded pass its guard and reload from the saved
				// configuration; if rows were never loaded, nothing happens.
				m_Mime = null;
				OnLoaded(this, null);
			}
		}

		#endregion
	}
}
