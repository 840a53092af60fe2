/*
 * Sets up Razor to compile each view template into a class the Nancy view engine can run, and adds
 * the model keyword to the C# parser.
 */
using System;
using System.Web.Razor;
using System.Web.Razor.Generator;
using System.Web.Razor.Parser;

namespace Fb2Library.Httpd.ViewEngines
{
    /// <summary>
    /// Generates each view as RazorOutput.RazorView over NancyRazorViewBase; "@model T" makes the base
    /// NancyRazorViewBase&lt;T&gt; through the renderer's model code generator.
    /// </summary>
    public class NancyRazorEngineHost : RazorEngineHost
    {
        public NancyRazorEngineHost(RazorCodeLanguage language)
            : base(language)
        {
            DefaultNamespace = "RazorOutput";
            DefaultClassName = "RazorView";
            DefaultBaseClass = typeof(NancyRazorViewBase).FullName;
            // These names must match the members of NancyRazorViewBase: the generated Execute body
            // calls Write for expressions, WriteLiteral for markup, and the To forms where a
            // writer is passed in.
            GeneratedClassContext = new GeneratedClassContext("Execute", "Write", "WriteLiteral", "WriteTo", "WriteLiteralTo", typeof(HelperResult).FullName);
            // Every generated view imports these namespaces, so templates can use LINQ and the
            // view models without qualifying them.
            NamespaceImports.Add("System");
            NamespaceImports.Add("System.Linq");
            NamespaceImports.Add("Fb2Library.Httpd.ViewModels");
        }

        /// <summary>
        /// Made with the string type name the directive names.
        /// </summary>
        public Type ModelCodeGenerator { get; set; }

        public override ParserBase DecorateCodeParser(ParserBase incomingCodeParser)
        {
            if (incomingCodeParser is CSharpCodeParser)
            {
                // With no generator type set, the model directive falls back to
                // CSharpModelCodeGenerator. Parsers for other languages go to the base unchanged.
                return new NancyCSharpRazorCodeParser(ModelCodeGenerator ?? typeof(CSharpModelCodeGenerator));
            }
            return base.DecorateCodeParser(incomingCodeParser);
        }

        private class NancyCSharpRazorCodeParser : CSharpCodeParser
        {
            private readonly Type modelCodeGenerator;

            public NancyCSharpRazorCodeParser(Type modelCodeGenerator)
            {
                this.modelCodeGenerator = modelCodeGenerator;
                MapDirectives(ModelDirective, "model");
            }

            private void ModelDirective()
            {
                AssertDirective("model");
                AcceptAndMoveNext();
                // BaseTypeDirective reads the rest of the line as the type name and hands it to
                // this factory, which calls the generator's constructor by reflection. That type
                // therefore needs a public constructor taking one string.
                BaseTypeDirective("The 'model' keyword must be followed by a type name on the same line.", baseType => (SpanCodeGenerator)Activator.CreateInstance(modelCodeGenerator, baseType));
            }
        }
    }
}
