/*
 * Internal contract bundling Razor view settings: a list of assembly names, a model code generator
 * type, a file extension, a RazorEngineHost and a CodeDomProvider.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;

using System.Web.Razor;

namespace Fb2Library.Httpd.ViewEngines
{
    internal interface IRazorViewRenderer
    {
        IEnumerable<string> Assemblies { get; }

        Type ModelCodeGenerator { get; }

        string Extension { get; }

        RazorEngineHost Host { get; }

        CodeDomProvider Provider { get; }
    }
}
