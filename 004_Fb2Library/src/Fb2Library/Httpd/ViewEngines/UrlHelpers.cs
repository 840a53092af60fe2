/*
 * Helper given to Razor views that holds the view engine and the current render context, and
 * resolves content paths through that context.
 */
using Nancy.ViewEngines;

namespace Fb2Library.Httpd.ViewEngines
{
    public class UrlHelpers<TModel>
    {
        public UrlHelpers(RazorViewEngine razorViewEngine, IRenderContext renderContext)
        {
            this.RazorViewEngine = razorViewEngine;
            this.RenderContext = renderContext;
        }

        public RazorViewEngine RazorViewEngine { get; set; }

        public IRenderContext RenderContext { get; set; }

        public string Content(string path)
        {
            // Delegates to RenderContext, so it must be set to a non-null value before Content is
            // called.
            return this.RenderContext.ParsePath(path);
        }
    }
}
