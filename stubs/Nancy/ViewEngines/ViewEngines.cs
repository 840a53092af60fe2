// A working replacement for Nancy's view engine contracts and view lookup: View[name, model] finds
// "name.<extension>" for one of the engines and lets that engine render it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Nancy.ViewEngines
{
    public interface IViewEngine
    {
        IEnumerable<string> Extensions { get; }

        Response RenderView(ViewLocationResult viewLocationResult, dynamic model, IRenderContext renderContext);
    }

    public interface IRenderContext
    {
        NancyContext Context { get; }

        string ParsePath(string input);
    }

    public class ViewLocationResult
    {
        public ViewLocationResult(string location, string name, string extension, Func<TextReader> contents)
        {
            this.Location = location;
            this.Name = name;
            this.Extension = extension;
            this.Contents = contents;
        }

        public string Location { get; private set; }

        public string Name { get; private set; }

        public string Extension { get; private set; }

        public Func<TextReader> Contents { get; private set; }
    }

    internal interface IViewFactory
    {
        Response RenderView(string viewName, object model, NancyModule module);
    }

    internal class DefaultViewFactory : IViewFactory
    {
        private readonly IList<IViewEngine> engines;
        private readonly string rootPath;

        public DefaultViewFactory(IEnumerable<IViewEngine> engines, string rootPath)
        {
            this.engines = engines.ToList();
            this.rootPath = rootPath;
        }

        /// <summary>
        /// Looks in "Views/&lt;module name without 'Module'&gt;", then "Views", then the root folder.
        /// </summary>
        public Response RenderView(string viewName, object model, NancyModule module)
        {
            string moduleName = module.GetType().Name;
            if (moduleName.EndsWith("Module", StringComparison.Ordinal))
            {
                moduleName = moduleName.Substring(0, moduleName.Length - "Module".Length);
            }
            foreach (string folder in new[] { Path.Combine(rootPath, "Views", moduleName), Path.Combine(rootPath, "Views"), rootPath })
            {
                foreach (IViewEngine engine in engines)
                {
                    foreach (string extension in engine.Extensions)
                    {
                        string location = Path.Combine(folder, viewName + "." + extension);
                        if (File.Exists(location))
                        {
                            return engine.RenderView(new ViewLocationResult(location, viewName, extension, () => new StreamReader(location)), model, new RenderContext(module.Context));
                        }
                    }
                }
            }
            // Nancy reports a missing view with its ViewNotFoundException, but this stub throws
            // InvalidOperationException instead.
            throw new InvalidOperationException("View '" + viewName + "' was not found under " + rootPath);
        }
    }

    internal class RenderContext : IRenderContext
    {
        public RenderContext(NancyContext context)
        {
            this.Context = context;
        }

        public NancyContext Context { get; private set; }

        /// <summary>
        /// "~/x" is "/x": the application is served from the root.
        /// </summary>
        public string ParsePath(string input)
        {
            return input.StartsWith("~/", StringComparison.Ordinal) ? input.Substring(1) : input;
        }
    }
}
