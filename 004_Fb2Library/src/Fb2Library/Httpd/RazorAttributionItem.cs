/*
 * Lists the ASP.NET Razor view engine among attributions, with its licence text kept as a gzip
 * embedded resource.
 */
namespace Fb2Library.Httpd
{
    [Attribution("ASP.NET Razor View Engine", Homepage = "https://aspnetwebstack.codeplex.com/")]
    class RazorAttributionItem : AttributionItem
    {
        protected override string ResourceName { get { return "Fb2Library.Httpd.Resources.Razor.License.gz"; } }
    }
}
