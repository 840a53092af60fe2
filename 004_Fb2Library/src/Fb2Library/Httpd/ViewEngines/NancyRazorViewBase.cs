using System;
using System.IO;
using System.Linq;
using System.Security;
using Nancy.ViewEngines;

namespace Fb2Library.Httpd.ViewEngines
{
    internal interface IRazorView
    {
        void Initialize(RazorViewEngine engine, IRenderContext renderContext, object model);

        void ExecuteView(TextWriter writer);
    }

    /// <summary>
    /// Base of the compiled views: writes literals as they stand and values escaped for XML (the
    /// views are Atom and OpenSearch documents), unless they are IHtmlString (Html.Raw, helpers).
    /// </summary>
    public abstract class NancyRazorViewBase<TModel> : IRazorView
    {
        private TextWriter writer;

        public TModel Model { get; set; }

        public HtmlHelpers<TModel> Html { get; set; }

        public UrlHelpers<TModel> Url { get; set; }

        public abstract void Execute();

        void IRazorView.Initialize(RazorViewEngine engine, IRenderContext renderContext, object model)
        {
            this.Model = (TModel)model;
            this.Html = new HtmlHelpers<TModel>();
            this.Url = new UrlHelpers<TModel>(engine, renderContext);
        }

        void IRazorView.ExecuteView(TextWriter writer)
        {
            this.writer = writer;
            Execute();
        }

        public virtual void Write(object value)
        {
            WriteTo(writer, value);
        }

        public virtual void WriteLiteral(object value)
        {
            WriteLiteralTo(writer, value);
        }

        public static void WriteTo(TextWriter writer, object value)
        {
            if (value == null)
            {
                return;
            }
            var html = value as IHtmlString;
            writer.Write(html != null ? html.ToHtmlString() : SecurityElement.Escape(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)));
        }

        public static void WriteLiteralTo(TextWriter writer, object value)
        {
            writer.Write(value);
        }

        /// <summary>
        /// An attribute whose values are all null or false is left out.
        /// </summary>
        public virtual void WriteAttribute(string name, Tuple<string, int> prefix, Tuple<string, int> suffix, params AttributeValue[] values)
        {
            if (values.Length > 0 && values.All(v => v.Value.Item1 == null || false.Equals(v.Value.Item1)))
            {
                return;
            }
            WriteLiteral(prefix.Item1);
            foreach (AttributeValue value in values.Where(v => v.Value.Item1 != null && !false.Equals(v.Value.Item1)))
            {
                WriteLiteral(value.Prefix.Item1);
                if (value.IsLiteral)
                {
                    WriteLiteral(value.Value.Item1);
                }
                else
                {
                    Write(value.Value.Item1);
                }
            }
            WriteLiteral(suffix.Item1);
        }
    }

    /// <summary>
    /// A view without "@model": the model is dynamic.
    /// </summary>
    public abstract class NancyRazorViewBase : NancyRazorViewBase<dynamic>
    {
    }

    public class HtmlHelpers<TModel>
    {
        /// <summary>
        /// Text the view writes as it stands (already escaped by the view model).
        /// </summary>
        public IHtmlString Raw(string text)
        {
            return new HelperResult(w => w.Write(text));
        }
    }
}
