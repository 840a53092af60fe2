/*
 * Starts the WPF application: Main allows only one running instance, shows a splash screen and
 * runs App. OnStartup parses the command line, sets up data-access tracing and builds a MEF
 * container from five assembly catalogs. Composing the App object into that container fills its
 * imported services and its main window, then the module manager runs and the general
 * configuration section fills two application resources. If composition succeeds, the splash
 * closes and the main window opens with the parsed arguments; if it fails, the app shuts down. The
 * same container backs the IServiceLocator members and ComposePart, and OnExit disposes it.
 */
namespace Fb2Library
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition.Hosting;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    using BLToolkit.Common;
    using BLToolkit.Data;
    using BLToolkit.Reflection;

    using EQATEC.Analytics.Monitor;

    using Fb2Library.Config;
    using Fb2Library.Dialogs;
    using Fb2Library.Entities;
    using Fb2Library.Modularity;
    using Fb2Library.Services;

    using OleClipboard = System.Windows.Clipboard;
    using Fb2Library.Properties;
    using ProductUpdater.CommandLine;
    using System.ComponentModel.Composition;

    public sealed partial class App : IServiceLocator
    {
        /// <summary>
        /// Pack URI for the root of the application package, exposed through BaseUri for building
        /// resource URIs.
        /// </summary>
        private static readonly Uri baseUri = new Uri("pack://application:,,,/");

        /// <summary>
        /// Created in BuildExtensibilityAndStart and null before then, so ComposePart, Container
        /// and the service-locator members depend on startup having reached that point.
        /// </summary>
        private System.ComponentModel.Composition.Hosting.CompositionContainer container;
        private IServiceLocator serviceLocator;
        private SplashScreen splashScreen;
        private IAnalyticsMonitor analyticsMonitor;
        private ILocalizationManager localizationManager;
        private IConfigManager configManager;

        /// <summary>
        /// Import-only setters: MEF fills these when BuildExtensibilityAndStart composes this
        /// object, and only the fields hold the values.
        /// </summary>
        [Import(typeof(IAnalyticsMonitor))]
        public IAnalyticsMonitor AnalyticsMonitor
        {
            set { this.analyticsMonitor = value; }
        }
        /// <remarks>
        /// Used to import localization resources.
        /// </remarks>
        [Import(typeof(ILocalizationManager))]
        public ILocalizationManager LocalizationManager
        {
            set { this.localizationManager = value; }
        }
        [Import(typeof(IConfigManager))]
        public IConfigManager ConfigManager
        {
            set { this.configManager = value; }
        }
        /// <summary>
        /// Hides Application.MainWindow with a typed version; the import by the "MainWindow"
        /// contract stores the window in the base property, and the getter casts it back.
        /// </summary>
        [Import("MainWindow", typeof(Window))]
        public new MainWindow MainWindow
        {
            get { return (MainWindow)base.MainWindow; }
            set { base.MainWindow = value; }
        }
        /// <summary>
        /// Exports the container itself, so composed parts can import it.
        /// </summary>
        [Export(typeof(CompositionContainer))]
        public CompositionContainer Container
        {
            get { return this.container; }
        }
        public static Uri BaseUri
        {
            get { return baseUri; }
        }
        /// <summary>
        /// Private import setter that copies the composed instance into the static MimeDatabase, so
        /// code without a container reference can reach it once composition has run.
        /// </summary>
        [Import(typeof(IMimeDatabase))]
        private IMimeDatabase MimeDatabaseImport
        {
            set { MimeDatabase = value; }
        }
        public static IMimeDatabase MimeDatabase { get; private set; }

        public App(SplashScreen splashScreen)
        {
            this.splashScreen = splashScreen;
        }

        /// <summary>
        /// Composes an object that was created outside the container, filling its imports. It reads
        /// the container from Application.Current, so it needs the running App to have finished
        /// BuildExtensibilityAndStart; otherwise currentContainer is null.
        /// </summary>
        public static void ComposePart(object part)
        {
            if (part == null)
            {
                throw new ArgumentNullException("part");
            }

            var batch = new CompositionBatch();
            batch.AddPart(part);
            CompositionContainer currentContainer = ((App)Application.Current).container;
            currentContainer.Compose(batch);
        }

        #region IServiceLocator Members

        /// <summary>
        /// Each locator and provider member forwards to the ExportServiceLocator built over the
        /// container, so none of them works before startup composition.
        /// </summary>
        object IServiceLocator.GetInstance(Type serviceType)
        {
            return this.serviceLocator.GetInstance(serviceType);
        }

        object IServiceLocator.GetInstance(Type serviceType, string key)
        {
            return this.serviceLocator.GetInstance(serviceType, key);
        }

        IEnumerable<object> IServiceLocator.GetAllInstances(Type serviceType)
        {
            return this.serviceLocator.GetAllInstances(serviceType);
        }

        TService IServiceLocator.GetInstance<TService>()
        {
            return this.serviceLocator.GetInstance<TService>();
        }

        TService IServiceLocator.GetInstance<TService>(string key)
        {
            return this.serviceLocator.GetInstance<TService>(key);
        }

        IEnumerable<TService> IServiceLocator.GetAllInstances<TService>()
        {
            return this.serviceLocator.GetAllInstances<TService>();
        }

        #endregion

        #region IServiceProvider Members

        object IServiceProvider.GetService(Type serviceType)
        {
            return ((IServiceProvider)this.serviceLocator).GetService(serviceType);
        }

        #endregion

        /// <summary>
        /// Raises the System.Windows.Application.Startup event.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // FirstInstance is set to true after parsing because Main only reaches startup when
            // the single-instance check succeeded.
            Fb2LibraryArgs args = new Fb2LibraryArgs();
            CommandLineParser.ParseArguments(e.Args, args);
            args.FirstInstance = true;

            if (args.Trace)
            {
                // With the trace argument, BLToolkit data access logs at Info level through
                // Global.LogDataAccess.
                DbManager.TraceSwitch = new TraceSwitch(
                    "dbToolsSwitch",
                    "Helps to trace DataAccess functionality",
                    "Info");
                DbManager.WriteTraceLine = Global.LogDataAccess;
            }

            Configuration.NullableValues.String = null;

            // Builds BLToolkit type accessors for the entity types now, at startup, instead of on
            // first data access.
            ForceTypeAccessorsInitialization();

            // Composition and module start-up must finish before the window is shown, because
            // MainWindow itself is an import filled during that step.
            if (this.BuildExtensibilityAndStart())
            {
                try
                {
                    this.splashScreen.Close(TimeSpan.FromSeconds(0.3));
                }
                catch (Win32Exception)
                {
                    // If closing the splash raises a Win32Exception, the close is tried once more
                    // with the same fade time.
                    this.splashScreen.Close(TimeSpan.FromSeconds(0.3));
                }

                this.MainWindow.Show();

                // The window must be shown before it handles the arguments.
                this.MainWindow.ProcessCommandLineArgs(args);
            }
            else
            {
                // Reached after a CompositionException, when BuildExtensibilityAndStart has
                // already called Shutdown(1).
                this.Shutdown();
            }
        }

        private static void ForceTypeAccessorsInitialization()
        {
            TypeAccessor.GetAccessor(typeof(Author));
            TypeAccessor.GetAccessor(typeof(AuthorSynonym));
            TypeAccessor.GetAccessor(typeof(BookAuthor));
            TypeAccessor.GetAccessor(typeof(BookInfo));
            TypeAccessor.GetAccessor(typeof(History));
            TypeAccessor.GetAccessor(typeof(ToRead));
            TypeAccessor.GetAccessor(typeof(Grade));
            TypeAccessor.GetAccessor(typeof(GenreGroup));
            TypeAccessor.GetAccessor(typeof(GenreInfo));
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            // Both fields can still be null if startup failed before composition, hence the
            // checks.
            if (this.container != null)
            {
                this.container.Dispose();
            }
            if (this.analyticsMonitor != null)
            {
                this.analyticsMonitor.Stop();
            }
        }

        /// <summary>
        /// Returns false only for a CompositionException; any other exception passes out to
        /// OnStartup.
        /// </summary>
        private bool BuildExtensibilityAndStart()
        {
            var catalog = new AggregateCatalog();
            // The catalogs cover the assembly defining PageMetadataAttribute, this assembly, and
            // the DatabaseTools, Credits and Httpd module assemblies.
            catalog.Catalogs.Add(new AssemblyCatalog(typeof(PageMetadataAttribute).Assembly));
            catalog.Catalogs.Add(new AssemblyCatalog(Assembly.GetExecutingAssembly()));
            catalog.Catalogs.Add(new AssemblyCatalog(typeof(DatabaseTools.DatabaseToolsModule).Assembly));
            catalog.Catalogs.Add(new AssemblyCatalog(typeof(Credits.CreditsModule).Assembly));
            catalog.Catalogs.Add(new AssemblyCatalog(typeof(Httpd.HttpdModule).Assembly));

            this.container = new CompositionContainer(catalog);
            this.serviceLocator = new ExportServiceLocator(container);

            var moduleCatalog = new ModuleCatalog();

            try
            {
                // Removes the default key gestures of the BrowseBack command, so those keys no
                // longer trigger back navigation.
                NavigationCommands.BrowseBack.InputGestures.Clear();
                var batch = new CompositionBatch();
                // Composing this object fills its imports; configManager is used a few lines
                // below, so this must come first.
                batch.AddPart(this);
                this.container.Compose(batch);
                // The module catalog, a logger that discards messages and the aggregate catalog
                // are added as exported values before IModuleManager is resolved.
                AttributedModelServices.ComposeExportedValue<IModuleCatalog>(this.container, moduleCatalog);
                AttributedModelServices.ComposeExportedValue<ILoggerFacade>(this.container, new NullLogger());
                AttributedModelServices.ComposeExportedValue(this.container, catalog);

                IModuleManager moduleManager = this.container.GetExportedValue<IModuleManager>();

                moduleManager.Run();
                // Reads the "GeneralSection" configuration and copies its text formatting and
                // rendering modes into application resources.
                var generalConfigSection = this.configManager.GetConfigSection<GeneralConfigSection>("GeneralSection");
                this.Resources["TextFormattingMode"] = generalConfigSection.TextFormattingMode;
                this.Resources["TextRenderingMode"] = generalConfigSection.TextRenderingMode;
            }
            catch (CompositionException compositionException)
            {
                // The full exception text is shown, and the app shuts down with exit code 1.
                MessageBox.Show(compositionException.ToString());
                this.Shutdown(1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reports the exception to analytics when available, then asks the user whether to
        /// continue or quit.
        /// </summary>
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (this.analyticsMonitor != null)
            {
                this.analyticsMonitor.TrackException(e.Exception);
            }

            ErrorBox box = new ErrorBox
                               {
                                   Title = Strings.App_UnhandledExceptionDialogHeader,
                                   Header = Strings.App_UnhandledExceptionDialogContent,
                                   Content = e.Exception.Message
                               };

            // The dialog is owned by the main window only while that window is visible.
            if (this.MainWindow != null && this.MainWindow.IsVisible)
            {
                box.Owner = this.MainWindow;
            }

            box.ExpansionContent = e.Exception.ToString();
            box.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Ok, Strings.App_UnhandledExceptionDialogContinueButton, null));
            box.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel, Strings.App_UnhandledExceptionDialogQuitButton, null));

            box.Show();

            TaskDialogResult result = box.Result;
            // Only the Ok (continue) button marks the exception handled; Cancel or any other
            // result shuts the application down.
            if (result.StandardButton == TaskDialogButtons.Ok)
            {
                e.Handled = true;
                return;
            }

            Shutdown();
        }

        /// <summary>
        /// Looks up two public static members on System.Windows.Clipboard by reflection and runs
        /// them only if both exist.
        /// </summary>
        static void FixClipboard()
        {
            Type clipboardType = typeof(OleClipboard);
            MethodInfo setFolderMethodInfo = clipboardType
                .GetMethod("CBFORMAT_EXTENDED", BindingFlags.Static | BindingFlags.Public, null, new[] { typeof(string) }, null);
            MethodInfo registerMethodInfo = clipboardType
                .GetMethod("RegisterFormat", BindingFlags.Static | BindingFlags.Public, null, new[] { typeof(string) }, null);

            if ((setFolderMethodInfo != null) && (registerMethodInfo != null))
            {
                try
                {
                    string localAppDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                    string partialTrust = Path.Combine(localAppDataFolder, "CustomClipboard");
                    // The folder lies under local application data, in a CustomClipboard subfolder
                    // named after the .NET platform string with its quote characters removed.
                    string clipboardDirectoryName = Path.Combine(partialTrust, VistaTools.GetDotNetPlatform().Replace("\"", string.Empty) + @"\");
                    Directory.CreateDirectory(clipboardDirectoryName);

                    // Any failure while creating the folder or invoking the methods is ignored, so
                    // startup continues.
                    setFolderMethodInfo.Invoke(null, new object[] { clipboardDirectoryName });
                    registerMethodInfo.Invoke(null, new object[] { GridViewControl.FullValueControlFormat });
                }
                catch (System.Exception)
                {
                    // in case an exception occurred, just ignore it
                }
            }
        }

        /// <summary>
        /// WPF needs a single-threaded apartment thread for its UI and clipboard.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            FixClipboard();

            // A second instance returns here without showing a splash screen or creating an App.
            if (SingleInstance.InitializeAsFirstInstance())
            {
                var splashScreen = new SplashScreen("Fb2Library;v0.8.0;component/Images/splash3.png");

                // false means the splash does not close by itself; OnStartup closes it after
                // composition.
                splashScreen.Show(false);

                StartProgram(splashScreen);
            }
        }

        /// <summary>
        /// Stops the JIT from inlining this method into Main, so the App construction and run are
        /// compiled only when this method is first called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void StartProgram(SplashScreen splashScreen)
        {
            try
            {
                var app = new App(splashScreen);

                app.InitializeComponent();

                app.Run();
            }
            finally
            {
                // Runs even when the application throws, so the single-instance state is always
                // released.
                SingleInstance.Cleanup();
            }
        }

        /// <summary>
        /// ILoggerFacade that ignores every message; it is added to the container as the logger.
        /// </summary>
        private sealed class NullLogger : ILoggerFacade
        {
            public void Log(string message, Category category, Priority priority)
            {
            }
        }
    }
}
