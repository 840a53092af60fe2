/*
 * Contract for objects that produce their own HTML text through ToHtmlString.
 */
using System.Web.Razor;

namespace Fb2Library.Httpd.ViewEngines
{
    public interface IHtmlString
    {
        string ToHtmlString();
    }
}
