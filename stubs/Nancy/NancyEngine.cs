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
        private List<KeyValuePair<Type, int>> routeIndex;
        private List<Route> routes;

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
            EnsureRoutes();
            for (int i = 0; i < routes.Count; i++)
            {
                DynamicDictionary parameters = routes[i].Match(context.Request.Method, context.Request.Path);
                if (parameters == null)
                {
                    continue;
                }
                NancyModule module = bootstrapper.GetModule(routeIndex[i].Key, context);
                module.Context = context;
                module.ViewFactory = viewFactory;
                context.Response = module.Before.Invoke(context) ?? (Response)module.Routes[routeIndex[i].Value].Action(parameters);
                module.After.Invoke(context);
                return context.Response;
            }
            return HttpStatusCode.NotFound;
        }

        /// <summary>
        /// The route table is read once, off one instance of each module; each request then gets a
        /// module of its own.
        /// </summary>
        private void EnsureRoutes()
        {
            lock (routesLock)
            {
                if (routes != null)
                {
                    return;
                }
                var index = new List<KeyValuePair<Type, int>>();
                var list = new List<Route>();
                foreach (Type moduleType in bootstrapper.GetModuleTypes())
                {
                    NancyModule module;
                    try
                    {
                        module = bootstrapper.GetModule(moduleType, null);
                    }
                    catch (Exception ex)
                    {
                        // A module that can't be built (a part it takes is missing) serves nothing.
                        Trace.TraceError(moduleType + ": " + ex);
                        continue;
                    }
                    for (int i = 0; i < module.Routes.Count; i++)
                    {
                        index.Add(new KeyValuePair<Type, int>(moduleType, i));
                        list.Add(module.Routes[i]);
                    }
                }
                routeIndex = index;
                routes = list;
            }
        }
    }
}
