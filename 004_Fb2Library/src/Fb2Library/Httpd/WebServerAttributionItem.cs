/*
 * Lists the C# WebServer library among attributions, with its licence text kept as a gzip embedded
 * resource.
 */
namespace Fb2Library.Httpd
{
    [Attribution("C# WebServer", Homepage = "https://webserver.codeplex.com/")]
    class WebServerAttributionItem : AttributionItem
    {
        protected override string ResourceName { get { return "Fb2Library.Httpd.Resources.WebServer.License.gz"; } }
    }
}
