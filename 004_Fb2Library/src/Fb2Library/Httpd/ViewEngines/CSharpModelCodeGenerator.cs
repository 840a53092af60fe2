/*
 * Code generator that makes the generated view class derive from the host's default base class,
 * closed over the given type name. With a default base class "ViewBase" and type "Book", the base
 * becomes "ViewBase<Book>".
 */
using System.CodeDom.Compiler;
using System.Globalization;
using System.Web.Razor;
using System.Web.Razor.Generator;
using System.Web.Razor.Parser;
using System.Web.Razor.Parser.SyntaxTree;
using System.Web.Razor.Text;

namespace Fb2Library.Httpd.ViewEngines
{
    internal class CSharpModelCodeGenerator : SetBaseTypeCodeGenerator
    {
        public CSharpModelCodeGenerator(string baseType)
            : base(baseType)
        {
        }

        protected override string ResolveType(CodeGeneratorContext context, string baseType)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}<{1}>", context.Host.DefaultBaseClass, baseType);
        }
    }
}
