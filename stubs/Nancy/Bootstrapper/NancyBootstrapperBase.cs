// A working replacement for Nancy's bootstrappers: they name the modules, build one per request and
// hand out the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Nancy.ViewEngines;

namespace Nancy.Bootstrapper
{
    public interface INancyBootstrapper
    {
        void Initialise();

        INancyEngine GetEngine();
    }

    public abstract class NancyBootstrapperBase : INancyBootstrapper
    {
        private IPipelines pipelines;

        public void Initialise()
        {
            pipelines = new Pipelines();
            ApplicationStartup(pipelines);
        }

        public INancyEngine GetEngine()
        {
            return new NancyEngine(this, pipelines, new DefaultViewFactory(GetViewEngines(), RootPath));
        }

        protected virtual void ApplicationStartup(IPipelines pipelines)
        {
        }

        /// <summary>
        /// The folder the views are looked for under (in "Views/&lt;module&gt;", "Views" and itself).
        /// </summary>
        protected virtual string RootPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// Every view engine with a parameterless constructor in the loaded assemblies.
        /// </summary>
        protected virtual IEnumerable<IViewEngine> GetViewEngines()
        {
            return GetLoadedTypes(typeof(IViewEngine)).Where(t => t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (IViewEngine)Activator.CreateInstance(t)).ToList();
        }

        protected internal abstract IEnumerable<Type> GetModuleTypes();

        protected internal abstract NancyModule GetModule(Type moduleType, NancyContext context);

        protected static IEnumerable<Type> GetLoadedTypes(Type baseType)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        // Types that can't load here (WPF ones under Mono) are passed over.
                        return ex.Types.Where(t => t != null).ToArray();
                    }
                })
                .Where(t => !t.IsAbstract && baseType.IsAssignableFrom(t));
        }
    }
}

namespace Nancy
{
    using Nancy.Bootstrapper;

    /// <summary>
    /// Takes every module in the loaded assemblies that has a parameterless constructor.
    /// </summary>
    public class DefaultNancyBootstrapper : NancyBootstrapperBase
    {
        protected internal override IEnumerable<Type> GetModuleTypes()
        {
            return GetLoadedTypes(typeof(NancyModule)).Where(t => t.GetConstructor(Type.EmptyTypes) != null);
        }

        protected internal override NancyModule GetModule(Type moduleType, NancyContext context)
        {
            return (NancyModule)Activator.CreateInstance(moduleType);
        }
    }
}
