/*
 * Registers the site root, which sends clients from / to the OPDS catalog at /opds.
 */
namespace Fb2Library.Httpd.Modules
{
	using Fb2Library.Services;
	using Nancy;

	[ExportNancyModule(typeof(MainModule))]
	public class MainModule : NancyModule
    {
        public MainModule() : base()
        {
			// redirect to the "OPDS catalog"
			Get["/"] = x => Response.AsRedirect("/opds");
        }
    }
}
