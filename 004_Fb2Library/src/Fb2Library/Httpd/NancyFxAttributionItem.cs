/*
 * Lists the Nancy web framework among attributions, with its licence text kept as a gzip embedded
 * resource.
 */
namespace Fb2Library.Httpd
{
    [Attribution("Nancy Web Framework", Homepage = "https://github.com/NancyFx/Nancy")]
    class NancyFxAttributionItem : AttributionItem
    {
        protected override string ResourceName { get { return "Fb2Library.Httpd.Resources.Nancyfx.License.gz"; } }
    }
}
