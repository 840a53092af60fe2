using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Fb2Library;
using Fb2Library.ObjectModel;

/// <summary>
/// Информация о сериях и выпусках в серии.
/// </summary>
[SuppressMessage("Microsoft.Design", "CA1039:ListsAreStronglyTyped")]
internal sealed class SequenceInfoElement : SerializableNode, ISequenceInfoNode
{
	[Nullable]
	private string _name;
	[Nullable]
	private int? _number;
	[NotNull]
	private readonly List<ISequenceInfoNode> _children;

	public SequenceInfoElement()
	{
		_children = new List<ISequenceInfoNode>();
	}

	/// <summary>
	/// Название серии. Профиль  - атрибут, тип - строка не более 256 символов. Обязательный. 
	/// </summary>
	[Nullable]
	public string Name
	{
		get { return _name; }
		set { _name = value; }
	}

	/// <summary>
	/// Номер книги в серии. Профиль  - атрибут, тип - целое положительное число. Обязательный. 
	/// </summary>
	[Nullable]
	public int? Number
	{
		get { return _number; }
		set { _number = value; }
	}

	[NotNull]
	public IList<ISequenceInfoNode> Children { get { return _children; } }

	[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Данные приходят от пользователя, доверять им ни в коем случае нельзя.")]
	[SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.Parse(System.String)")]
	[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.Int32.Parse(System.String)")]
	public override void ReadXml([NotNull] XmlElement node)
	{
		if (node == null)
		{
			throw new ArgumentNullException("node");
		}

		// Both fields are reset so that missing or invalid attributes leave nulls instead of
		// values from an earlier read.
		_name = null;
		_number = null;

		var attribute = node.Attributes["name"];
		if (attribute != null)
		{
			// An empty name attribute is treated the same as a missing one.
			if (!String.IsNullOrEmpty(attribute.Value))
			{
				_name = attribute.Value;
			}
		}

		var numberAttribute = node.Attributes["number"];
		if (numberAttribute != null && !String.IsNullOrEmpty(numberAttribute.Value))
		{
			try
			{
				// A number that is not an integer, or is out of Int32 range, is ignored and stays
				// null.
				_number = Int32.Parse(numberAttribute.Value, CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
			}
			catch (OverflowException)
			{
			}
		}

		_children.Clear();
		// Only direct child "sequence" elements (in the FictionBook namespace, as WriteXml writes
		// them) are selected, and each is read recursively into a nested series entry.
		_children.AddRange(ReadNestedElements<ISequenceInfoNode, SequenceInfoElement>(node, "sequence"));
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

		// An entry with no name and no children produces no element; the caller then leaves it
		// out.
		if (IsEmpty())
		{
			return null;
		}

		XmlAttribute attribute = document.CreateAttribute("name");
		// The name attribute is always written when the entry is not empty, even when only
		// children make it so.
		attribute.Value = _name;
		element.Attributes.Append(attribute);

		if (_number != null)
		{
			attribute = document.CreateAttribute("number");
			attribute.Value = _number.Value.ToString(CultureInfo.InvariantCulture);
			element.Attributes.Append(attribute);
		}

		XmlElement child;
		foreach (ISequenceInfoNode sequence in _children)
		{
			var fb2node = sequence as SerializableNode;
			if (fb2node == null)
			{
				fb2node = new SequenceInfoProxy(sequence);
				fb2node.NamespaceManager = NamespaceManager;
			}
			else if (fb2node.NamespaceManager == null)
			{
				fb2node.NamespaceManager = NamespaceManager;
			}

			child = document.CreateElement("sequence", NamespaceUri);
			if ((child = fb2node.WriteXml(document, child)) != null)
			{
				element.AppendChild(child);
			}
		}

		return element;
	}

	public override bool IsEmpty()
	{
		// A missing number alone does not make an entry empty.
		return String.IsNullOrEmpty(_name) && _children.Count == 0;
	}
}
