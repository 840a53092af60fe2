/*
 * These tests check that a module manager built through MEF initializes exported modules in
 * dependency order and leaves on-demand modules unloaded. They also check that a catalog entry
 * whose module is not yet imported is loaded from the assembly its Ref names, and that an export
 * written in XAML reaches imports of its contract. Each module appends its type name to one shared
 * static list when initialized. ComposeModuleManager clears that list before building the
 * container, so every assertion about order sees only what its own Run produced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Fb2Library.Modularity;
using Xunit;

namespace Fb2Library.Tests
{
    public class ModularityTests
    {
        /// <summary>
        /// Static because the container, not the test, creates the module instances. List order is
        /// initialization order.
        /// </summary>
        private static readonly List<string> initialized = new List<string>();

        /// <summary>
        /// Records GetType().Name, so each entry is the concrete module's name, never
        /// RecordingModule.
        /// </summary>
        public abstract class RecordingModule : IModule
        {
            public void Initialize()
            {
                initialized.Add(GetType().Name);
            }
        }

        [ModuleExport(typeof(ToolsModule), DependsOnModuleNames = new[] { "ViewsModule" })]
        public class ToolsModule : RecordingModule { }

        [ModuleExport(typeof(ViewsModule), DependsOnModuleNames = new[] { "CoreModule" })]
        public class ViewsModule : RecordingModule { }

        /// <summary>
        /// Run does not initialize on-demand modules, and ReportsModule below waits because it
        /// depends on this one.
        /// </summary>
        [ModuleExport(typeof(OnDemandModule), InitializationMode = InitializationMode.OnDemand)]
        public class OnDemandModule : RecordingModule { }

        [ModuleExport(typeof(ReportsModule), DependsOnModuleNames = new[] { "OnDemandModule" })]
        public class ReportsModule : RecordingModule { }

        [ModuleExport(typeof(CoreModule), FriendlyName = "Core")]
        public class CoreModule : RecordingModule { }

        /// <summary>
        /// Not passed to the type catalog in the second test, so the manager can only reach it by
        /// loading the assembly named in the entry's Ref.
        /// </summary>
        [ModuleExport(typeof(LateModule))]
        public class LateModule : RecordingModule { }

        // Composed as App.LoadModules does: the catalog and the aggregate catalog are exported
        // values, the manager comes from the container. The parts are given by type because the
        // program's assemblies can't be reflected without WPF.
        private static IModuleManager ComposeModuleManager(ModuleCatalog catalog, params Type[] modules)
        {
            // Runs first so a previous test's initializations never leak into this one's
            // assertions.
            initialized.Clear();
            var aggregate = new AggregateCatalog();
            // The manager and type loader are supplied as parts alongside the module types under
            // test.
            aggregate.Catalogs.Add(new TypeCatalog(new[] { typeof(ModuleManager), typeof(ModuleTypeLoader) }.Concat(modules)));
            var container = new CompositionContainer(aggregate);
            // The test's own catalog instance is exported, so the states the manager sets can be
            // read from it afterwards.
            container.ComposeExportedValue<IModuleCatalog>(catalog);
            container.ComposeExportedValue(aggregate);
            return container.GetExportedValue<IModuleManager>();
        }

        [Fact]
        public void RunInitializesTheCatalogsModulesInDependencyOrderAndSkipsOnDemandOnes()
        {
            var catalog = new ModuleCatalog();
            IModuleManager manager = ComposeModuleManager(catalog, typeof(ToolsModule), typeof(ViewsModule), typeof(OnDemandModule), typeof(ReportsModule), typeof(CoreModule));

            Assert.Empty(initialized);
            manager.Run();

            // ReportsModule waits for the on-demand module it depends on.
            Assert.Equal(new[] { "CoreModule", "ViewsModule", "ToolsModule" }, initialized);
            // Example: OnDemand stays NotLoaded, Reports stays ReadyForInitialization, while
            // Tools, whose chain is all on-load, reaches Initialized.
            Assert.Equal(ModuleState.NotLoaded, catalog.Modules.Single(m => m.ModuleName == "OnDemandModule").State);
            Assert.Equal(ModuleState.ReadyForInitialization, catalog.Modules.Single(m => m.ModuleName == "ReportsModule").State);
            Assert.Equal("Core", catalog.Modules.Single(m => m.ModuleName == "CoreModule").FriendlyName);
            Assert.Equal(ModuleState.Initialized, catalog.Modules.Single(m => m.ModuleName == "ToolsModule").State);
        }

        [Fact]
        public void ModuleNotYetImportedIsLoadedFromItsRefAndThenInitialized()
        {
            var catalog = new ModuleCatalog();
            var lateInfo = new ModuleInfo { ModuleName = "LateModule", Ref = new Uri(typeof(LateModule).Assembly.Location).AbsoluteUri };
            lateInfo.DependsOn.Add("CoreModule");
            catalog.AddModule(lateInfo);
            IModuleManager manager = ComposeModuleManager(catalog, typeof(CoreModule));

            manager.Run();

            // The loaded assembly (this one) brings its other modules along; only the order of
            // these two is fixed.
            Assert.Contains("LateModule", initialized);
            // IndexOf returns -1 for an absent name, so the Contains check above is what makes
            // this comparison meaningful.
            Assert.True(initialized.IndexOf("CoreModule") < initialized.IndexOf("LateModule"));
            ModuleInfo late = catalog.Modules.Single(m => m.ModuleName == "LateModule");
            Assert.Equal(typeof(LateModule).AssemblyQualifiedName, late.ModuleType);
            Assert.Equal(ModuleState.Initialized, late.State);
        }

        [Fact]
        public void ExportWrittenInXamlReachesTheImportOfItsContractThroughItsFactory()
        {
            // As XamlExportsCollection hands each added XamlExport to XamlProvider.
            var definition = new XamlExportDefinition("Modularity.XamlGreeting", new Dictionary<string, object>(), x => "<" + x + ">");
            // Exports are registered on XamlProvider statically, before the container that reads
            // them exists.
            XamlProvider.AddExport(new XamlExport { ExportDefinition = definition, Content = "hello" });
            // This export has no factory and a different contract, so it must not answer the
            // greeting contract.
            XamlProvider.AddExport(new XamlExport { ExportDefinition = new XamlExportDefinition("Modularity.XamlOther", new Dictionary<string, object>()), Content = "other" });
            var container = new CompositionContainer(new XamlProvider());

            // The factory wraps the content, so "hello" becomes "<hello>".
            Assert.Equal("<hello>", container.GetExportedValue<object>("Modularity.XamlGreeting"));
            // An unmatched contract yields an empty sequence from GetExports instead of the
            // exception GetExportedValue would throw.
            Assert.Empty(container.GetExports<object>("Modularity.XamlMissing"));
        }
    }
}
