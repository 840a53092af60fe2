/*
 * Lets Nancy find and build its request modules from a MEF container without MEF constructing the
 * modules itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;

using Nancy;
using Nancy.Bootstrapper;

namespace Fb2Library.Httpd
{
    /// <summary>
    /// Takes the Nancy modules the container exports (as types, in their metadata) and builds one
    /// per request, each constructor argument taken from the container.
    /// </summary>
    internal class MefBootstrapper : NancyBootstrapperBase
    {
        private readonly CompositionContainer container;

        public MefBootstrapper(CompositionContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            this.container = container;
        }

        protected override IEnumerable<Type> GetModuleTypes()
        {
            // Only each export's metadata is read, never its Value, so listing the modules creates
            // none of them.
            return container.GetExports<NancyModule, INancyModuleExport>().Select(x => x.Metadata.ModuleType).ToList();
        }

        protected override NancyModule GetModule(Type moduleType, NancyContext context)
        {
            // The public constructor with the most parameters is used; First throws when the type
            // has none.
            ConstructorInfo constructor = moduleType.GetConstructors().OrderByDescending(x => x.GetParameters().Length).First();
            // Each parameter is filled by its type with the first export the container has for it;
            // when there is none, First throws.
            object[] arguments = constructor.GetParameters()
                .Select(x => container.GetExports(x.ParameterType, null, null).First().Value)
                .ToArray();
            return (NancyModule)constructor.Invoke(arguments);
        }
    }
}
