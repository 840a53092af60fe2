/*
 * Contract exposing a single System.Type through its ModuleType property.
 */
using Nancy;

namespace Fb2Library.Httpd
{
    public interface INancyModuleExport
    {
        System.Type ModuleType { get; }
    }
}
