/*
 * Starts the library's module system the way the application does, but without its WPF front end.
 * The first test builds a MEF container from type and assembly catalogs and adds ready-made
 * instances for the configuration, localization, logger and module catalog, plus the container and
 * catalog themselves. It checks that every import of every catalog part meets exactly one export
 * unless the import takes many. It then runs the module manager and reads the states left in the
 * module catalog. The second test feeds a dependency resolver module names and edges, and checks
 * the load order it returns and the errors for a cycle and for an unknown module.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Fb2Library.Config;
using Fb2Library.Credits;
using Fb2Library.DatabaseTools;
using Fb2Library.EventBroker;
using Fb2Library.Httpd;
using Fb2Library.Modularity;
using Fb2Library.Services;
using Fb2Library.SqlServer;
using Xunit;

namespace Fb2Library.Tests
{
    public class StartTests
    {
        // Stands for ConfigManager, which counts the processor cores through WMI (not implemented
        // in Mono): sections of one config file, kept and saved the way ConfigManager keeps them.
        private sealed class FileConfigManager : IConfigManager
        {
            /// <summary>
            /// The configuration opened over one file. A section added by GetConfigSection stays in
            /// it, and SaveChanges writes it out.
            /// </summary>
            private readonly System.Configuration.Configuration config;

            public FileConfigManager(string path)
            {
                // Mapping ExeConfigFilename opens the given file instead of the test host's own
                // config. With ConfigurationUserLevel.None no per-user file is merged in.
                var map = new ExeConfigurationFileMap { ExeConfigFilename = path };
                config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            }

            /// <summary>
            /// When the file holds a section of type T under the name, that section is returned.
            /// When it holds none, a default T is added under the name, so a later call returns the
            /// same instance and SaveChanges persists it.
            /// </summary>
            public T GetConfigSection<T>(string sectionName) where T : ConfigurationSection, new()
            {
                var result = config.Sections[sectionName] as T;
                if (result == null)
                {
                    result = new T();
                    config.Sections.Add(sectionName, result);
                }
                return result;
            }

            /// <summary>
            /// Answers true only when a section of type T sits under the name. Unlike
            /// GetConfigSection, it never adds one.
            /// </summary>
            public bool IsSectionExists<T>(string sectionName) where T : ConfigurationSection
            {
                return config.Sections[sectionName] is T;
            }

            public void SaveChanges()
            {
                // Modified mode writes only what changed since the file was opened, such as
                // sections added by GetConfigSection.
                config.Save(ConfigurationSaveMode.Modified);
            }

            /// <summary>
            /// These three members throw NotSupportedException whenever they are called.
            /// </summary>
            public ParallelOptions CreateTaskParallelOptions(int minThreadCount) { throw new NotSupportedException(); }
            public IDatabaseConfigSection GetDatabaseConfigSection() { throw new NotSupportedException(); }
            public IGeneralConfigSection GetGeneralConfigSection() { throw new NotSupportedException(); }
        }

        // Stands for LocalizationManager, whose general settings section needs WPF to load.
        private sealed class FixedLocalizationManager : ILocalizationManager
        {
            /// <summary>
            /// A fixed culture. The last assertion of the composition test reads its name back from
            /// the DatabaseTools strings.
            /// </summary>
            public CultureInfo Culture { get { return CultureInfo.GetCultureInfo("pl-PL"); } }
        }

        private sealed class NullLoggerFacade : ILoggerFacade
        {
            /// <summary>
            /// Every message is dropped.
            /// </summary>
            public void Log(string message, Category category, Priority priority) { }
        }

        /// <summary>
        /// The Guid in "N" form makes a fresh file name for each call, so two containers never
        /// share a config file. The empty configuration root gives OpenMappedExeConfiguration a
        /// valid document to load.
        /// </summary>
        private static string NewConfigPath()
        {
            string path = Path.Combine(Path.GetTempPath(), "fb2start-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration></configuration>");
            return path;
        }

        [Fact]
        public void StartCompositionHasOneExportPerImportAndRunsTheModules()
        {
            // As App.LoadModules: catalogs over the core, the program, DatabaseTools, Credits, Httpd and
            // SqlServer; the assemblies built with WPF can't be reflected here, so their exported start
            // types are named instead.
            var catalog = new AggregateCatalog();
            catalog.Catalogs.Add(new TypeCatalog(typeof(EventAggregator), typeof(ModuleTypeLoader)));
            catalog.Catalogs.Add(new TypeCatalog(typeof(ModuleManager), typeof(RecentListProvider), typeof(MimeDatabase)));
            catalog.Catalogs.Add(new TypeCatalog(typeof(DatabaseToolsModule)));
            catalog.Catalogs.Add(new AssemblyCatalog(typeof(CreditsModule).Assembly));
            catalog.Catalogs.Add(new TypeCatalog(typeof(HttpdModule)));
            catalog.Catalogs.Add(new TypeCatalog(typeof(SqlServerModule)));
            // The container resolves imports from the catalog parts. The ComposeExportedValue
            // calls below add finished instances for contracts that no catalog part exports.
            var container = new CompositionContainer(catalog);
            container.ComposeExportedValue<IConfigManager>(new FileConfigManager(NewConfigPath()));
            container.ComposeExportedValue<ILocalizationManager>(new FixedLocalizationManager());
            // The container and, further down, the aggregate catalog are exported as values, so
            // parts importing either one get these same instances.
            container.ComposeExportedValue(container);
            var moduleCatalog = new ModuleCatalog();
            // The module catalog is kept in a local so the assertions after Run can read the
            // states the module manager wrote into it.
            container.ComposeExportedValue<IModuleCatalog>(moduleCatalog);
            container.ComposeExportedValue<ILoggerFacade>(new NullLoggerFacade());
            container.ComposeExportedValue(catalog);

            // Walks every import of every part. ExactlyOne and ZeroOrOne imports must both find
            // exactly one export, so a ZeroOrOne import with no export also fails here, and so
            // does any import with two exports. The message names the part and the contract.
            foreach (ComposablePartDefinition part in catalog.Parts)
            {
                foreach (ImportDefinition import in part.ImportDefinitions)
                {
                    int count = container.GetExports(import).Count();
                    Assert.True(import.Cardinality == ImportCardinality.ZeroOrMore || count == 1,
                        part + " imports " + import.ContractName + ": " + count + " exports");
                }
            }

            // What App imports besides its window (the analytics adapter, left out here, writes an
            // installation id into the machine's isolated storage).
            Assert.NotNull(container.GetExportedValue<IMimeDatabase>());

            // Run drives the modules listed in the module catalog. The assertions below check the
            // state each module is left in.
            container.GetExportedValue<IModuleManager>().Run();

            // Single throws when a module name is listed twice or not at all, so each of these
            // lines also checks the module was registered exactly once.
            Assert.Equal(ModuleState.Initialized, moduleCatalog.Modules.Single(m => m.ModuleName == "DatabaseToolsModule").State);
            Assert.Equal(ModuleState.Initialized, moduleCatalog.Modules.Single(m => m.ModuleName == "CreditsModule").State);
            Assert.Equal(ModuleState.Initialized, moduleCatalog.Modules.Single(m => m.ModuleName == "HttpdModule").State);
            // The SQL Server module is listed and waits to be asked for (OnDemand); its exports serve
            // through the same container.
            ModuleInfo sqlServer = moduleCatalog.Modules.Single(m => m.ModuleName == "SqlServerModule");
            Assert.Equal(InitializationMode.OnDemand, sqlServer.InitializationMode);
            Assert.Equal(ModuleState.NotLoaded, sqlServer.State);
            // Initialize built the server host from the module's section; it starts only when the
            // section says RunAtStartup.
            Assert.False(container.GetExportedValue<IHttpdModule>().IsStarted);
            // DatabaseToolsModule.Initialize takes its strings' culture from the localization manager.
            Assert.Equal("pl-PL", Fb2Library.DatabaseTools.Properties.Strings.Culture.Name);
        }

        [Fact]
        public void ModulesLoadAfterTheirDependenciesAndACycleOrAMissingModuleFails()
        {
            // global:: picks the resolver type declared in the global namespace.
            var resolver = new global::ModuleDependencyResolver();
            resolver.AddModule("HttpdModule");
            resolver.AddModule("DatabaseToolsModule");
            resolver.AddModule("CreditsModule");
            // AddDependency(a, b) makes a wait for b. The chain HttpdModule → DatabaseToolsModule
            // → CreditsModule yields CreditsModule, DatabaseToolsModule, HttpdModule, with each
            // dependency before its dependent.
            resolver.AddDependency("HttpdModule", "DatabaseToolsModule");
            resolver.AddDependency("DatabaseToolsModule", "CreditsModule");
            Assert.Equal(new[] { "CreditsModule", "DatabaseToolsModule", "HttpdModule" }, resolver.GetLoadOrder());

            // This edge closes the chain into a three-module loop, so no order exists and
            // GetLoadOrder throws.
            resolver.AddDependency("CreditsModule", "HttpdModule");
            Assert.Throws<CyclicDependencyFoundException>(() => resolver.GetLoadOrder());

            var missing = new global::ModuleDependencyResolver();
            missing.AddModule("HttpdModule");
            // SqlServerModule was never added. The exception's ModuleName names that absent
            // module, not the one that asked for it.
            missing.AddDependency("HttpdModule", "SqlServerModule");
            Assert.Equal("SqlServerModule", Assert.Throws<ModularityException>(() => missing.GetLoadOrder()).ModuleName);
        }
    }
}
