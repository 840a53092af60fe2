/*
 * Wraps a writer action as an HTML string. ToString and ToHtmlString run the action into a fresh
 * invariant-culture StringWriter, while WriteTo runs it on the caller's writer. Every call runs
 * the action again.
 */
using System;
using System.Globalization;
using System.IO;

namespace Fb2Library.Httpd.ViewEngines
{
    public class HelperResult : IHtmlString
    {
        private readonly Action<TextWriter> action;

        public HelperResult(Action<TextWriter> action)
        {
            // A null action is rejected here, so it fails at construction rather than later at
            // rendering.
            if (action == null)
            {
                throw new ArgumentNullException("action", "The action parameter cannot be null.");
            }
            this.action = action;
        }

        public string ToHtmlString()
        {
            return ToString();
        }

        public override string ToString()
        {
            using (StringWriter w = new StringWriter(CultureInfo.InvariantCulture))
            {
                action(w);
                return w.ToString();
            }
        }

        public void WriteTo(TextWriter writer)
        {
            action(writer);
        }
    }
}
