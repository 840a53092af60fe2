/*
 * Starts the library application as a single instance behind a splash screen, builds a MEF
 * container from the application's and its modules' assemblies, and then shows the imported main
 * window. Main runs the pre-startup steps, and OnStartup parses the command line, prepares
 * BLToolkit and calls LoadModules. LoadModules creates the container and service locator,
 * satisfies this object's imports, registers shared values and runs the module manager.
 * ComposePart, the IServiceLocator and IServiceProvider members and the static MimeDatabase read
 * fields that only LoadModules or that composition fills, so they work only after it. OnExit
 * disposes the container and stops analytics.
 */
namespace Fb2Library
{
    using EQATEC.Analytics.Monitor;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.ComponentModel.Composition.Primitives;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using BLToolkit.Data;
    using Fb2Library.Credits;
    using Fb2Library.DatabaseTools;
    using Fb2Library.Dialogs;
    using Fb2Library.EventBroker;
    using Fb2Library.Events;
    using Fb2Library.Httpd;
    using Fb2Library.Modularity;
    using Fb2Library.Services;
    using Fb2Library.SqlServer;
    using Fb2Library.Config;
    using BLToolkit.Common;
    using Fb2Library.Entities;
	using BLToolkit.Reflection;
	using Fb2Library.Properties;
    using ProductUpdater.CommandLine;

    public sealed partial class App : Application, IServiceLocator, IServiceProvider
    {
        #region Fields

        /// <summary>
        /// Root pack URI of the application's resources, set once in the static constructor.
        /// </summary>
        private static readonly Uri baseUri;
        /// <summary>
        /// Static so that MimeDatabase can be read without an App instance; it stays null until the
        /// container composes this object and sets it through MimeDatabaseImport.
        /// </summary>
        private static IMimeDatabase mimeDatabase;

        private readonly SplashScreen splashScreen;
        private CompositionContainer compositionContainer;
        private IAnalyticsMonitor analyticsMonitor;
        private ILocalizationManager localizationManager;
        private IConfigManager configManager;
        /// <summary>
        /// Null until LoadModules runs; every IServiceLocator and IServiceProvider member forwards
        /// to it, so calling one earlier throws NullReferenceException.
        /// </summary>
        private IServiceLocator serviceLocator;

        #endregion

        #region Public Constructor

        static App()
        {
            baseUri = new Uri("pack://application:,,,/");
        }

        /// <summary>
        /// Main shows the splash screen before the application exists, and OnStartup closes it once
        /// the modules have loaded.
        /// </summary>
        public App(SplashScreen splashScreen)
        {
            this.splashScreen = splashScreen;            
        }

        #endregion

        #region Properties

        /// <summary>
        /// Satisfied by the export with contract name "MainWindow"; the getter casts the
        /// Application's window, so it throws InvalidCastException if a window of another type was
        /// assigned there.
        /// </summary>
        [Import("MainWindow", typeof(Window))]
        public new MainWindow MainWindow
        {
            get { return (MainWindow)base.MainWindow; }
            set { base.MainWindow = value; }
        }

        [Import(typeof(IAnalyticsMonitor))]
        public IAnalyticsMonitor AnalyticsMonitor
        {
            set { analyticsMonitor = value; }
        }

        [Import(typeof(ILocalizationManager))]
        public ILocalizationManager LocalizationManager
        {
            set { localizationManager = value; }
        }

        [Import(typeof(IConfigManager))]
        public IConfigManager ConfigManager
        {
            set { configManager = value; }
        }
       
        /// <summary>
        /// Exports the container itself, which BookListControl gets through the service locator; it
        /// is null before LoadModules creates it.
        /// </summary>
        [Export(typeof(CompositionContainer))]
        public CompositionContainer Container
        {
            get { return compositionContainer; }
        }        

        public static Uri BaseUri { get { return baseUri; } }

        /// <summary>
        /// Private import whose only job is to write the static field, so one value is shared by
        /// every reader of App.MimeDatabase.
        /// </summary>
        [Import(typeof(IMimeDatabase))]
        private IMimeDatabase MimeDatabaseImport
        {
            set { mimeDatabase = value; }
        }

        public static IMimeDatabase MimeDatabase
        {
            get { return mimeDatabase; }
            private set { mimeDatabase = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds an object built outside the container as a part and satisfies its imports. It reads
        /// the container from Application.Current, so Current must be this App and LoadModules must
        /// have run; otherwise the cast or the Compose call throws.
        /// </summary>
        public static void ComposePart(object part)
        {
            if (part == null)
            {
                throw new ArgumentNullException("part");
            }

            CompositionBatch batch = new CompositionBatch();
            AttributedModelServices.AddPart(batch, part);
			CompositionContainer container = ((App)Application.Current).compositionContainer;
			container.Compose(batch);
        }
        #endregion

        #region IServiceProvider Members        

        /// <summary>
        /// Each locator member passes straight through to the ExportServiceLocator made in
        /// LoadModules.
        /// </summary>
        object IServiceLocator.GetInstance(Type serviceType)
        {
            return serviceLocator.GetInstance(serviceType);
        }


        object IServiceLocator.GetInstance(Type serviceType, string key)
        {
            return serviceLocator.GetInstance(serviceType, key);
        }

        IEnumerable<object> IServiceLocator.GetAllInstances(Type serviceType)
        {
            return serviceLocator.GetAllInstances(serviceType);
        }


        TService IServiceLocator.GetInstance<TService>()
        {
            return serviceLocator.GetInstance<TService>();
        }

        TService IServiceLocator.GetInstance<TService>(string key)
        {
            return serviceLocator.GetInstance<TService>(key);
        }

        IEnumerable<TService> IServiceLocator.GetAllInstances<TService>()
        {
            return serviceLocator.GetAllInstances<TService>();
        }

        /// <summary>
        /// The locator is cast to IServiceProvider here, so the object LoadModules stores must
        /// implement that interface as well.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            return ((IServiceProvider)serviceLocator).GetService(serviceType);
        }

        #endregion

        #region Event Handlers

        protected override void OnStartup(StartupEventArgs e)
        {            
            base.OnStartup(e);

            // Arguments are parsed into a fresh object and published through the static
            // Fb2LibraryArgs.Args before any part is composed. FirstInstance is set to true
            // because Main only reaches this point when SingleInstance reports the first instance.
            var args = new Fb2LibraryArgs();
            CommandLineParser.ParseArguments(e.Args, args);
			args.FirstInstance = true;
			Fb2LibraryArgs.Args = args;

            // With the trace flag set, BLToolkit's DbManager writes each trace line as "category:
            // message" to the Trace listeners.
            if ( args.Trace == true )
            {
                DbManager.TraceSwitch = new TraceSwitch("ConsoleDisplay", "BLToolkit tracing enabled", "0");
                DbManager.WriteTraceLine = (msg, category) => Trace.WriteLine(string.Format("{0}: {1}", category, msg));
            }

			// Sets null as the value BLToolkit uses for a null string.
			Configuration.NullableValues.String = null;

        // Runs before LoadModules, so the accessor requests for the entity types happen before any
        // module code runs.
        Compose();

        // On failure LoadModules has already shown the error and requested exit code 1.
        if (LoadModules())
        {
            try
            {
                // If closing the splash screen raises Win32Exception, the close is tried once
                // more; a second failure is not caught and leaves OnStartup.
                splashScreen.Close(TimeSpan.FromSeconds(0.3));
            }
            catch (Win32Exception)
            {
                splashScreen.Close(TimeSpan.FromSeconds(0.3));
            }

            // The window is shown before ApplicationReadyEvent is published, so handlers of that
            // event find it visible.
            MainWindow.Show();

            // The window processes the arguments (Fb2LibraryArgs.Args) once, on this event; the
            // updates manager starts its schedule on it too.
            compositionContainer.GetExportedValue<IEventAggregator>().GetEvent<ApplicationReadyEvent>().Publish(EventArgs.Empty);
        }
        else
        {
            Shutdown();
        }
		}

	    /// <summary>
	    /// Asks BLToolkit's TypeAccessor for the accessor of each of the nine entity types and
	    /// discards the results; only the calls matter.
	    /// </summary>
	    private static void Compose()
	    {
		    TypeAccessor.GetAccessor(typeof (Entities.Author));
		    TypeAccessor.GetAccessor(typeof (Entities.AuthorSynonym));
		    TypeAccessor.GetAccessor(typeof (Entities.BookAuthor));
		    TypeAccessor.GetAccessor(typeof (Entities.BookInfo));
		    TypeAccessor.GetAccessor(typeof (Entities.History));
		    TypeAccessor.GetAccessor(typeof (Entities.ToRead));
		    TypeAccessor.GetAccessor(typeof (Entities.Grade));
		    TypeAccessor.GetAccessor(typeof (Entities.GenreGroup));
		    TypeAccessor.GetAccessor(typeof (Entities.GenreInfo));
	    }

		/// <summary>
		/// The null checks cover the cases where LoadModules never created the container or the
		/// analytics import was not satisfied.
		/// </summary>
		protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
                        
            if (compositionContainer != null)
            {
                compositionContainer.Dispose();
            }

            if (analyticsMonitor != null)
            {
                analyticsMonitor.Stop();
            }
        }

		#endregion

		#region Private Methods


		/// <summary>
		/// Builds the composition container and runs the modules; on a CompositionException it
		/// shows the full exception text in a message box and returns false.
		/// </summary>
		private bool LoadModules()
        {
            // The catalog covers six assemblies: the one defining PageMetadataAttribute, this
            // executable and the four module assemblies; parts in any other assembly are not
            // found.
            var catalog = new AggregateCatalog();
            catalog.Catalogs.Add(new AssemblyCatalog(typeof(PageMetadataAttribute).Assembly));
            catalog.Catalogs.Add(new AssemblyCatalog(Assembly.GetExecutingAssembly()));
            catalog.Catalogs.Add(new AssemblyCatalog(typeof(DatabaseToolsModule).Assembly));
            catalog.Catalogs.Add(new AssemblyCatalog(typeof(CreditsModule).Assembly));
            catalog.Catalogs.Add(new AssemblyCatalog(typeof(HttpdModule).Assembly));
            catalog.Catalogs.Add(new AssemblyCatalog(typeof(SqlServerModule).Assembly));

            compositionContainer = new CompositionContainer(catalog);
            serviceLocator = new ExportServiceLocator(compositionContainer);

            var catalogBuilder = new ModuleCatalog();

            try
            {
                // Removes the default key gestures of the built-in Back navigation command for the
                // whole application.
                NavigationCommands.BrowseBack.InputGestures.Clear();

                // acquire MEF imports
                CompositionBatch batch = new CompositionBatch();
                AttributedModelServices.AddPart(batch, this);

				// Composing this object fills MainWindow, the analytics monitor, localization
				// manager, config manager and MIME database before the module catalog, logger,
				// catalog and locator are added as exported values; configManager is read further
				// down, so this step must come first.
				compositionContainer.Compose(batch);

                compositionContainer.ComposeExportedValue<IModuleCatalog>(catalogBuilder);
                compositionContainer.ComposeExportedValue<ILoggerFacade>(new NullLoggerFacade());
                compositionContainer.ComposeExportedValue<AggregateCatalog>(catalog);
                compositionContainer.ComposeExportedValue<IServiceLocator>(serviceLocator);
                
                // The module manager is taken from the container after the values above are
                // registered, and Run then starts the modules.
                var mm = compositionContainer.GetExportedValue<IModuleManager>();
                mm.Run();

                // The text formatting and rendering modes from the general configuration section
                // go into application resources, where XAML can find them under these keys.
                var generalConfig = configManager.GetConfigSection<GeneralConfigSection>(GeneralConfigSection.SectionName);
                Resources["TextFormattingMode"] = generalConfig.TextFormattingMode;
                Resources["TextRenderingMode"]= generalConfig.TextRenderingMode;
            }
            catch (CompositionException ce)
            {
                MessageBox.Show(ce.ToString());
                // Shutdown(1) sets the process exit code to 1.
                this.Shutdown(1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Records the exception with analytics when a monitor was imported, then asks the user.
        /// Continue marks the exception handled so the dispatcher keeps running; any other answer
        /// shuts the application down.
        /// </summary>
        private void UnhandledExceptionHandler(object sender, DispatcherUnhandledExceptionEventArgs args)
        {
			if (analyticsMonitor != null)
				analyticsMonitor.TrackException( args.Exception );

			var dlg = new ErrorBox
				{
					Title = Strings.App_UnhandledExceptionDialogHeader,
					Header = Strings.App_UnhandledExceptionDialogContent,
					Content = args.Exception.Message};

			// The dialog gets the main window as owner only when that window exists and is
			// visible, since an exception can occur before it is shown.
			if (this.MainWindow != null)
			    if (this.MainWindow.IsVisible)
				    dlg.Owner = this.MainWindow;
			
			dlg.ExpansionContent = args.Exception.ToString();
            dlg.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Continue, Strings.App_UnhandledExceptionDialogContinueButton));            
            dlg.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Quit, Strings.App_UnhandledExceptionDialogQuitButton));
			dlg.Show();
			var res = dlg.Result;
			if (res.StandardButton == TaskDialogButtons.Continue)
			{
			    args.Handled = true;
			    return;
			}
		    Shutdown();
		}

        /// <summary>
        /// Looks up a type by name through reflection and calls two of its public static methods
        /// that take one string. It returns quietly when the type or either method is missing, and
        /// any exception thrown while creating the directory or invoking them is swallowed.
        /// </summary>
        private static void ConfigureApplicationDirectories()
        {
            Type pathHelperType = Type.GetType("Squirrel.Shell,System.Windows.Forms");
            if (pathHelperType == null)
            {
                return;
            }

            MethodInfo initializePathHelperMethod = pathHelperType.GetMethod("SetHelpExecutable", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string) }, null);
            MethodInfo exitMethod = pathHelperType.GetMethod("Exit", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string) }, null);
            if (initializePathHelperMethod != null && exitMethod != null)
            {
                try
                {
                    string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    // The path lies under the local application data folder;
                    // Directory.CreateDirectory creates it along with any missing parent folders.
                    string exeLocation = Path.Combine(localAppData, "Fb2Library");
                    string helperLocation = Path.Combine(exeLocation, "Squirrel.exe");
                    
                    Directory.CreateDirectory(helperLocation);

                    initializePathHelperMethod.Invoke(null, new object[] { helperLocation });
                    exitMethod.Invoke(null, new object[] { String.Empty });
                }
                catch (Exception)
                {
                }
            }
            
        }

        /// <summary>
        /// The finally block runs SingleInstance.Cleanup whether the application ends normally or
        /// with an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Run(SplashScreen splashScreen)
        {
            App app = null;
            try
            {
                app = new App(splashScreen);
                app.InitializeComponent();
                app.Run();
            }
            finally
            {
                SingleInstance.Cleanup();
            }
        }

        /// <summary>
        /// WPF needs its UI thread in a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // MainWindow.Authenticate runs the log-in dialog inline on the dispatcher's scheduler, which needs
            // every dispatcher operation to share one synchronization context; set before any dispatcher reads it.
            BaseCompatibilityPreferences.ReuseDispatcherSynchronizationContextInstance = true;

            // Runs before the single-instance check, so every launch performs it, including
            // launches that stop right after.
            ConfigureApplicationDirectories();

            // Later launches return here; only the first instance shows the splash and runs the
            // application.
            if ( SingleInstance.InitializeAsFirstInstance() )
            {
                var splashScreen = new SplashScreen(@"MainResources/Images/FB2LibraryLogo.png");
                // Show(false) keeps the splash open until OnStartup closes it explicitly.
                splashScreen.Show(false);

                Run(splashScreen);
            }
        }

	    /// <summary>
	    /// Registered as ILoggerFacade in LoadModules; it discards every message.
	    /// </summary>
	    private sealed class NullLoggerFacade : ILoggerFacade
        {
            public void Log(string message, Category category, Priority priority)
            {
            }
        }
        #endregion        
    }
}
