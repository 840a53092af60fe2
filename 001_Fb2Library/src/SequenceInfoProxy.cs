/*
 * Lets any series entry be written as FictionBook XML by passing every read and write through to
 * the wrapped node.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml;

using Fb2Library;
using Fb2Library.ObjectModel;

[SuppressMessage("Microsoft.Design", "CA1039:ListsAreStronglyTyped")]
internal sealed class SequenceInfoProxy : SerializableNode, ISequenceInfoNode
{
	private readonly ISequenceInfoNode _source;
	
	public SequenceInfoProxy([NotNull] ISequenceInfoNode source)
	{
		if (source == null)
		{
			throw new ArgumentNullException("source");
		}

		// The source is held, not copied, so changes made through the proxy reach it.
		_source = source;
	}

	public string Name
	{
		get { return _source.Name; }
		set { _source.Name = value; }
	}

	public int? Number
	{
		get { return _source.Number; }
		set { _source.Number = value; }
	}

	public IList<ISequenceInfoNode> Children
	{
		get { return _source.Children; }
	}

	public override XmlElement WriteXml(XmlDocument document, XmlElement element)
	{
		if (document == null)
		{
			throw new ArgumentNullException("document");
		}
		if (element == null)
		{
			throw new ArgumentNullException("element");
		}

		// An entry with no name yields null, even if it has children, so callers append nothing
		// for it.
		if (IsEmpty())
		{
			return null;
		}

		XmlAttribute nameAttribute = document.CreateAttribute("name");
		nameAttribute.Value = Name;
		element.Attributes.Append(nameAttribute);

		int? number = Number;
		if (number.HasValue)
		{
			XmlAttribute numberAttribute = document.CreateAttribute("number");
			numberAttribute.Value = Number.Value.ToString(CultureInfo.InvariantCulture);
			element.Attributes.Append(numberAttribute);
		}

		// Children are written recursively, each into a new "sequence" element; those that are not
		// serializable nodes are wrapped in another proxy that shares this namespace manager.
		foreach (ISequenceInfoNode childInfo in Children)
		{
			var childNode = childInfo as SerializableNode;
			if (childNode == null)
			{
				childNode = new SequenceInfoProxy(childInfo);
				childNode.NamespaceManager = NamespaceManager;
			}
			else if (childNode.NamespaceManager == null)
			{
				childNode.NamespaceManager = NamespaceManager;
			}

			XmlElement childElement = document.CreateElement("sequence", NamespaceUri);
			childElement = childNode.WriteXml(document, childElement);
			if (childElement != null)
			{
				element.AppendChild(childElement);
			}
		}

		return element;
	}

	public override bool IsEmpty()
	{
		// Unlike SequenceInfoElement, children alone do not make an entry non-empty.
		return String.IsNullOrEmpty(Name);
	}
}
