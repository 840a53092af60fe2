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

        /// <summary>
        /// Types of Nancy and of the loaded assemblies that reference it; a type that can't load
        /// here (a WPF one under Mono) is passed over.
        /// </summary>
        protected static IEnumerable<Type> GetLoadedTypes(Type baseType)
        {
            string nancy = typeof(NancyModule).Assembly.GetName().Name;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && (a == typeof(NancyModule).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == nancy)))
                .SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        return ex.Types.Where(t => t != null).ToArray();
                    }
                })
                .Where(t =>
                {
                    try
                    {
                        return !t.IsAbstract && baseType.IsAssignableFrom(t);
                    }
                    catch (TypeLoadException)
                    {
                        return false;
                    }
                });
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
