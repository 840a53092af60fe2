using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using Fluent;

namespace Fb2Library
{
    /// <summary>
    /// Exports a ribbon contextual tab group that MainWindow shows while the view with the given
    /// URI is active.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExportContextualTabSetAttribute : ExportAttribute, IContextualTabSetMetadata
    {
        private readonly string viewUri;

        public ExportContextualTabSetAttribute([Localizable(false)] string viewUri)
            : base(typeof(RibbonContextualTabGroup))
        {
            this.viewUri = viewUri;
        }

        public string ViewUri
        {
            get { return viewUri; }
        }
    }
}
