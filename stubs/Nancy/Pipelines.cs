// A working replacement for Nancy's request pipelines: hooks run before and after a route.
using System;
using System.Collections.Generic;

namespace Nancy
{
    /// <summary>
    /// Hooks run in order before the route; the first that gives a response answers the request.
    /// </summary>
    public class BeforePipeline
    {
        private readonly List<Func<NancyContext, Response>> items = new List<Func<NancyContext, Response>>();

        public static BeforePipeline operator +(BeforePipeline pipeline, Func<NancyContext, Response> item)
        {
            pipeline.items.Add(item);
            return pipeline;
        }

        public Response Invoke(NancyContext context)
        {
            foreach (Func<NancyContext, Response> item in items)
            {
                Response response = item(context);
                if (response != null)
                {
                    return response;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Hooks run in order once context.Response is set.
    /// </summary>
    public class AfterPipeline
    {
        private readonly List<Action<NancyContext>> items = new List<Action<NancyContext>>();

        public static AfterPipeline operator +(AfterPipeline pipeline, Action<NancyContext> item)
        {
            pipeline.items.Add(item);
            return pipeline;
        }

        public void Invoke(NancyContext context)
        {
            foreach (Action<NancyContext> item in items)
            {
                item(context);
            }
        }
    }
}

namespace Nancy.Bootstrapper
{
    /// <summary>
    /// The application's hooks, run around every module's own.
    /// </summary>
    public interface IPipelines
    {
        BeforePipeline BeforeRequest { get; set; }

        AfterPipeline AfterRequest { get; set; }
    }

    internal class Pipelines : IPipelines
    {
        public Pipelines()
        {
            this.BeforeRequest = new BeforePipeline();
            this.AfterRequest = new AfterPipeline();
        }

        public BeforePipeline BeforeRequest { get; set; }

        public AfterPipeline AfterRequest { get; set; }
    }
}
