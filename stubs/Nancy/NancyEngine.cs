// A working replacement for Nancy's engine: a request goes through the application hooks, the first
// module route that matches it and that module's hooks, and comes back as a context with the response.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Nancy.Bootstrapper;
using Nancy.ViewEngines;

namespace Nancy
{
    public interface INancyEngine
    {
        NancyContext HandleRequest(Request request);
    }

    internal class NancyEngine : INancyEngine
    {
        private readonly NancyBootstrapperBase bootstrapper;
        private readonly IPipelines pipelines;
        private readonly IViewFactory viewFactory;
        private readonly object routesLock = new object();
        private List<Tuple<Type, int, Route>> routes;

        public NancyEngine(NancyBootstrapperBase bootstrapper, IPipelines pipelines, IViewFactory viewFactory)
        {
            this.bootstrapper = bootstrapper;
            this.pipelines = pipelines;
            this.viewFactory = viewFactory;
        }

        public NancyContext HandleRequest(Request request)
        {
            var context = new NancyContext { Request = request };
            try
            {
                context.Response = pipelines.BeforeRequest.Invoke(context) ?? Dispatch(context);
                pipelines.AfterRequest.Invoke(context);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                context.Response = HttpStatusCode.InternalServerError;
            }
            return context;
        }

        private Response Dispatch(NancyContext context)
        {
            foreach (Tuple<Type, int, Route> entry in GetRoutes())
            {
                DynamicDictionary parameters = entry.Item3.Match(context.Request.Method, context.Request.Path);
                if (parameters == null)
                {
                    continue;
                }
                NancyModule module = bootstrapper.GetModule(entry.Item1, context);
                module.Context = context;
                module.ViewFactory = viewFactory;
                context.Response = module.Before.Invoke(context) ?? (Response)module.Routes[entry.Item2].Action(parameters);
                module.After.Invoke(context);
                return context.Response;
            }
            return HttpStatusCode.NotFound;
        }

        /// <summary>
        /// The route table, read off one instance of each module; each request then gets a module
        /// of its own. It is kept once every module could be built; till then (a part a module
        /// takes is not there yet, e.g. no library is open) it is read again on the next request
        /// and the modules that can't be built serve nothing.
        /// </summary>
        private List<Tuple<Type, int, Route>> GetRoutes()
        {
            lock (routesLock)
            {
                if (routes != null)
                {
                    return routes;
                }
                var table = new List<Tuple<Type, int, Route>>();
                bool complete = true;
                foreach (Type moduleType in bootstrapper.GetModuleTypes())
                {
                    NancyModule module;
                    try
                    {
                        module = bootstrapper.GetModule(moduleType, null);
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError(moduleType + ": " + ex);
                        complete = false;
                        continue;
                    }
                    for (int i = 0; i < module.Routes.Count; i++)
                    {
                        table.Add(Tuple.Create(moduleType, i, module.Routes[i]));
                    }
                }
                if (complete)
                {
                    routes = table;
                }
                return table;
            }
        }
    }
}
