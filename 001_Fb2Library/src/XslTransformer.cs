/*
 * Runs FB2 XML through one XSLT stylesheet, loaded once in the static constructor, and returns the
 * output as a string. The four methods differ only in input type (XmlReader or IXPathNavigable)
 * and in the remove_empty_lines parameter, which is "true" for the text form and "false" for the
 * markup form.
 */
using System.IO;
using System.Transactions;
using System.Xml.XPath;
using System.Xml.Xsl;

public sealed class XslTransformer
{
    private static readonly XslCompiledTransform StripFb2Spaces;

		static XslTransformer()
		{
			var settings = new XsltSettings();
			StripFb2Spaces = new XslCompiledTransform();
			// The path is relative, so it is resolved from the current directory. If the load
			// fails, the type initializer fails, and every later use of this class throws
			// TypeInitializationException.
			StripFb2Spaces.Load("Resources/StripFB2Spaces.xslt", settings, new System.Xml.XmlUrlResolver());
		}

	public static string TransformToText(System.Xml.XmlReader doc)
	{
		
			using (StringWriter writer = new StringWriter())
			{
				XsltArgumentList arguments = new XsltArgumentList();
				// The parameter has an empty namespace URI and is passed as the string "true", not
				// as a boolean.
				arguments.AddParam("remove_empty_lines", "", "true");
				StripFb2Spaces.Transform(doc, arguments, writer);
				return writer.ToString();
			}
		
	}
	
	public static string TransformToText(IXPathNavigable doc)
	{
		
			using (StringWriter writer = new StringWriter())
			{
				XsltArgumentList arguments = new XsltArgumentList();
				arguments.AddParam("remove_empty_lines", "", "true");
				StripFb2Spaces.Transform(doc, arguments, writer);
				return writer.ToString();
			}
		
	}
	
	public static string TransformToMarkup(System.Xml.XmlReader doc)
	{
		
			using (StringWriter writer = new StringWriter())
			{
				XsltArgumentList arguments = new XsltArgumentList();
				// This call differs from the text form only in passing "false" here.
				arguments.AddParam("remove_empty_lines", "", "false");
				StripFb2Spaces.Transform(doc, arguments, writer);
				return writer.ToString();
			}
		
	}
	
	public static string TransformToMarkup(IXPathNavigable doc)
	{
		
			using (StringWriter writer = new StringWriter())
			{
				XsltArgumentList arguments = new XsltArgumentList();
				arguments.AddParam("remove_empty_lines", "", "false");
				StripFb2Spaces.Transform(doc, arguments, writer);
				return writer.ToString();
			}
		
	}

}
