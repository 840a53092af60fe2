// A working replacement for Nancy's NancyModule: routes registered as Get[path] = handler, views, hooks.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Nancy.ViewEngines;

namespace Nancy
{
    public interface INancyModule
    {
        BeforePipeline Before { get; set; }

        AfterPipeline After { get; set; }
    }

    public abstract class NancyModule : INancyModule
    {
        private readonly List<Route> routes = new List<Route>();

        protected NancyModule()
            : this(string.Empty)
        {
        }

        protected NancyModule(string modulePath)
        {
            this.ModulePath = modulePath;
            this.Before = new BeforePipeline();
            this.After = new AfterPipeline();
            this.Get = new RouteBuilder(this);
            this.View = new ViewRenderer(this);
            this.Response = new ResponseFormatter(this);
        }

        public string ModulePath { get; private set; }

        public BeforePipeline Before { get; set; }

        public AfterPipeline After { get; set; }

        public NancyContext Context { get; set; }

        public Request Request
        {
            get { return this.Context.Request; }
        }

        /// <summary>
        /// Only GET routes can be registered; Nancy also has Post, Put, Delete, Patch, Options and
        /// Head builders.
        /// </summary>
        public RouteBuilder Get { get; private set; }

        public ViewRenderer View { get; private set; }

        public IResponseFormatter Response { get; private set; }

        internal IList<Route> Routes
        {
            get { return routes; }
        }

        internal IViewFactory ViewFactory { get; set; }

        public class RouteBuilder
        {
            private readonly NancyModule module;

            public RouteBuilder(NancyModule module)
            {
                this.module = module;
            }

            /// <summary>
            /// Only the path indexer exists; Nancy's builder also takes a route name, a condition
            /// or an async handler.
            /// </summary>
            public Func<dynamic, dynamic> this[string path]
            {
                set { module.routes.Add(new Route("GET", module.ModulePath + "/" + path, value)); }
            }
        }

        public class ViewRenderer
        {
            private readonly NancyModule module;

            public ViewRenderer(NancyModule module)
            {
                this.module = module;
            }

            public Response this[string viewName]
            {
                get { return this[viewName, null]; }
            }

            public Response this[string viewName, dynamic model]
            {
                get { return module.ViewFactory.RenderView(viewName, model, module); }
            }
        }

        private class ResponseFormatter : IResponseFormatter
        {
            private readonly NancyModule module;

            public ResponseFormatter(NancyModule module)
            {
                this.module = module;
            }

            public NancyContext Context
            {
                get { return module.Context; }
            }
        }
    }

    /// <summary>
    /// One route: the method, the path as a regular expression and the handler. A path segment is
    /// taken as it stands when it holds a regex group "(?&lt;name&gt;...)", "{name}" matches one
    /// segment, anything else matches literally (case ignored).
    /// </summary>
    internal class Route
    {
        /// <summary>
        /// Only a plain {name} segment becomes a capture; Nancy's optional {name?}, constrained
        /// {id:int} and greedy {name*} forms match here as literal text.
        /// </summary>
        private static readonly Regex ParameterSegment = new Regex(@"\\\{(\w+)}");

        public Route(string method, string path, Func<dynamic, dynamic> action)
        {
            this.Method = method;
            this.Action = action;
            var pattern = new List<string>();
            foreach (string segment in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                pattern.Add(segment.Contains("(?<") ? segment : ParameterSegment.Replace(Regex.Escape(segment), "(?<$1>[^/]+)"));
            }
            this.Pattern = new Regex("^/" + string.Join("/", pattern) + "$", RegexOptions.IgnoreCase);
        }

        public string Method { get; private set; }

        public Regex Pattern { get; private set; }

        public Func<dynamic, dynamic> Action { get; private set; }

        /// <summary>
        /// The captured groups by name, or null when the path doesn't match.
        /// </summary>
        public DynamicDictionary Match(string method, string path)
        {
            if (string.Compare(method, this.Method, StringComparison.OrdinalIgnoreCase) != 0 && !(this.Method == "GET" && string.Compare(method, "HEAD", StringComparison.OrdinalIgnoreCase) == 0))
            {
                return null;
            }
            path = path.Length > 1 ? path.TrimEnd('/') : path;
            Match match = this.Pattern.Match(path);
            if (!match.Success)
            {
                return null;
            }
            var parameters = new DynamicDictionary();
            foreach (string name in this.Pattern.GetGroupNames())
            {
                if (!char.IsDigit(name[0]) && match.Groups[name].Success)
                {
                    parameters[name] = match.Groups[name].Value;
                }
            }
            return parameters;
        }
    }
}
