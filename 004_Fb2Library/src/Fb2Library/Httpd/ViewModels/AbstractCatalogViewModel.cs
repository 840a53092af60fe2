/*
 * Base for catalog feed entries. Subclasses supply the title, id and URL, while Updated defaults
 * to the current UTC time as an XML dateTime string and Content defaults to null.
 */
using System;
using System.Xml;

namespace Fb2Library.Httpd.ViewModels
{
	public abstract class AbstractCatalogViewModel
	{
		public abstract string Title { get; }
		public abstract string Id { get; }
		public virtual string Updated
		{
			get { return XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc); }
		}
		public abstract string Url { get; }
		public virtual string Content
		{
			get { return null; }
		}
	}
}
