/*
 * Supplies the C# settings for Razor views: the "cshtml" extension, the assemblies to reference,
 * the model code generator type, a C# code provider and a Nancy Razor host using the C# language.
 * Dispose releases only the code provider.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Web.Razor;
using System.Web.Razor.Generator;
using System.Web.Razor.Parser;
using Microsoft.CSharp;
using Nancy.Extensions;

namespace Fb2Library.Httpd.ViewEngines
{
    using Binder = Microsoft.CSharp.RuntimeBinder.Binder;

    internal class CSharpRazorViewRenderer : IRazorViewRenderer
    {
        public IEnumerable<string> Assemblies { get; private set; }

        public string Extension
        {
            get { return "cshtml"; }
        }
        public Type ModelCodeGenerator { get; private set; }

        public RazorEngineHost Host { get; private set; }

        public CodeDomProvider Provider { get; private set; }

        public CSharpRazorViewRenderer()
        {
            // The assembly holding the runtime binder is referenced so compiled views can use
            // dynamic, and the namespace import below brings in the same binder.
            Assemblies = new List<string>() {
                typeof(Binder).GetAssemblyPath()
            };

            ModelCodeGenerator = typeof(CSharpModelCodeGenerator);

            Provider = new CSharpCodeProvider();
            Host = new NancyRazorEngineHost(new CSharpRazorCodeLanguage());
            Host.NamespaceImports.Add("Microsoft.CSharp.RuntimeBinder");
        }

        public void Dispose()
        {
            if (Provider != null)
                Provider.Dispose();
        }
    }
}
