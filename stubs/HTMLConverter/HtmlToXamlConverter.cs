// Working replacement, over HtmlAgilityPack, for the HTML-to-XAML converter Fb2Library carried as
// Fb2Library.HTMLConverter (not served here): HTML text becomes FlowDocument (or Section) markup with
// paragraphs, line breaks, bold, italic, underline and links; other tags give their text.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Xml;
using HtmlAgilityPack;

namespace Fb2Library.HTMLConverter
{
	/// <summary>
	/// li, tr, dd and dt are read as ordinary blocks, so each list item or table row becomes its
	/// own Paragraph, with no List, Table or cell markup written.
	/// </summary>
	public static class HtmlToXamlConverter
	{
		private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

		private static readonly HashSet<string> Blocks = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
			{ "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "li", "blockquote", "pre", "tr", "dd", "dt" };

		private static readonly Dictionary<string, string> Inlines = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
			{ { "b", "Bold" }, { "strong", "Bold" }, { "i", "Italic" }, { "em", "Italic" }, { "u", "Underline" } };

		/// <summary>
		/// The HTML as a FlowDocument's markup, or as a Section's when asFlowDocument is false.
		/// </summary>
		public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
		{
			var html = new HtmlDocument();
			html.LoadHtml(htmlString ?? String.Empty);
			var text = new StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
			{
				writer.WriteStartElement(asFlowDocument ? "FlowDocument" : "Section", XamlNamespace);
				bool open = false;
				Write(writer, html.DocumentNode, false, ref open);
				if (open)
					writer.WriteEndElement();
				writer.WriteEndElement();
			}
			return text.ToString();
		}

		private static void Write(XmlWriter writer, HtmlNode node, bool inline, ref bool open)
		{
			foreach (HtmlNode child in node.ChildNodes)
			{
				if (child.NodeType == HtmlNodeType.Text)
				{
					string value = WebUtility.HtmlDecode(child.InnerText);
					if (value.Trim().Length == 0 && !open)
						continue;
					Open(writer, ref open);
					writer.WriteString(value);
				}
				else if (child.NodeType == HtmlNodeType.Element)
				{
					string name = child.Name;
					if (String.Equals(name, "script", StringComparison.OrdinalIgnoreCase) || String.Equals(name, "style", StringComparison.OrdinalIgnoreCase))
						continue;
					if (Blocks.Contains(name) && !inline)
					{
						Close(writer, ref open);
						Write(writer, child, false, ref open);
						Close(writer, ref open);
					}
					else if (String.Equals(name, "br", StringComparison.OrdinalIgnoreCase))
					{
						Open(writer, ref open);
						writer.WriteElementString("LineBreak", XamlNamespace, null);
					}
					else if (Inlines.ContainsKey(name) || String.Equals(name, "a", StringComparison.OrdinalIgnoreCase))
					{
						Open(writer, ref open);
						string href = child.GetAttributeValue("href", null);
						Uri uri;
						// A link whose href is missing or not absolute writes only its text, with
						// no Hyperlink around it.
						bool link = Inlines.ContainsKey(name) || (href != null && Uri.TryCreate(href, UriKind.Absolute, out uri));
						if (link)
						{
							writer.WriteStartElement(Inlines.ContainsKey(name) ? Inlines[name] : "Hyperlink", XamlNamespace);
							if (!Inlines.ContainsKey(name))
								writer.WriteAttributeString("NavigateUri", href);
						}
						// An inline holds no paragraph, so blocks inside it only give their text.
						Write(writer, child, true, ref open);
						if (link)
							writer.WriteEndElement();
					}
					else
					{
						Write(writer, child, inline, ref open);
					}
				}
			}
		}

		private static void Open(XmlWriter writer, ref bool open)
		{
			if (!open)
			{
				writer.WriteStartElement("Paragraph", XamlNamespace);
				open = true;
			}
		}

		private static void Close(XmlWriter writer, ref bool open)
		{
			if (open)
			{
				writer.WriteEndElement();
				open = false;
			}
		}
	}
}
