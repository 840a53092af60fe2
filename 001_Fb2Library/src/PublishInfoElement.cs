/*
 * Holds a book's publishing details in memory and moves them to and from FictionBook XML. ReadXml
 * fills the fields from an element, and WriteXml appends them, plus any nested sequences, to a
 * parent element; both leave the node clean. Any setter that changes a value, or copying from
 * another node, marks it dirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;
using System.Globalization;

using Fb2Library;
using Fb2Library.ObjectModel;

/// <summary>
/// Информация об издании книги.
/// </summary>
internal sealed class PublishInfoElement : SerializableNode, IPublishInfoNode
{
	[NotNull]
	private List<ISequenceInfoNode> _sequences;

	[Nullable]
	private string _bookName;
	[Nullable]
	private string _publisher;
	[Nullable]
	private string _city;
	[Nullable]
	private int? _year;
	[Nullable]
	private string _isbn;
	/// <summary>
	/// Set by the setters only when the value really differs, and cleared by ReadXml and WriteXml.
	/// </summary>
	private bool m_isDirty;

	public PublishInfoElement()
	{
		_sequences = new List<ISequenceInfoNode>();
	}

	public PublishInfoElement([NotNull] IPublishInfoNode source)
		: this()
	{
		if (source == null)
		{
			throw new ArgumentNullException("source");
		}

		_bookName = source.BookName;
		_publisher = source.Publisher;
		_city = source.City;
		_year = source.Year;
		_isbn = source.ISBN;

		// A null Sequences on the source is treated as empty.
		if (source.Sequences != null)
		{
			foreach (var sequence in source.Sequences)
			{
				_sequences.Add(sequence);
			}
		}

		// A copy has not been written out yet, so it starts dirty.
		m_isDirty = true;
	}

	/// <summary>
	/// Заглавие книги в выпуске. Может отличаться от заглавия книги в метаданных. Обязательный параметр. 
	/// </summary>
	[Nullable]
	public string BookName
	{
		get { return _bookName; }
		set
		{
			if (_bookName != value)
			{
				_bookName = value;
				m_isDirty = true;
			}
		}
	}

	[Nullable]
	public string Publisher
	{
		get { return _publisher; }
		set
		{
			if (_publisher != value)
			{
				_publisher = value;
				m_isDirty = true;
			}
		}
	}

	[Nullable]
	public string City
	{
		get { return _city; }
		set
		{
			if (_city != value)
			{
				_city = value;
				m_isDirty = true;
			}
		}
	}

	[Nullable]
	public int? Year
	{
		get { return _year; }
		set
		{
			if (_year != value)
			{
				_year = value;
				m_isDirty = true;
			}
		}
	}

	[Nullable]
	public string ISBN
	{
		get { return _isbn; }
		set
		{
			if (_isbn != value)
			{
				_isbn = value;
				m_isDirty = true;
			}
		}
	}

	[NotNull]
	public IList<ISequenceInfoNode> Sequences { get { return _sequences; } }

	[SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.DateTime.ToString(System.String)")]
	[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.DateTime.ToString(System.String)")]
	[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.String.Concat(System.String[])")]
	[Localizable(false)]
	public override void ReadXml([NotNull] XmlElement node)
	{
		if (node == null)
		{
			throw new ArgumentNullException("node");
		}

		// Reset first so that a missing, empty or unparsable year leaves null rather than the
		// previous value.
		_year = null;

		_bookName = GetAttributeValue(node, "book-name");
		_publisher = GetAttributeValue(node, "publisher");
		_city = GetAttributeValue(node, "city");
		string yearText = GetAttributeValue(node, "year");
		if (!String.IsNullOrEmpty(yearText))
		{
			try
			{
				// Only the year part is kept: "2004", "2004-05" and "20040517" all give 2004. Any
				// other layout throws FormatException, and the year stays null.
				_year = DateTime.ParseExact(yearText, new[] { "yyyy", "yyyyMMdd", "yyyy-MM-dd", "yyyy-MM", "yyyyMM" }, CultureInfo.InvariantCulture, DateTimeStyles.None).Year;
			}
			catch (FormatException)
			{
			}
		}
		_isbn = GetAttributeValue(node, "isbn");

		// Replaces the whole list, dropping any sequences held before the read.
		_sequences = ReadNestedElements<ISequenceInfoNode, SequenceInfoElement>(node, "sequence");

		m_isDirty = false;
	}

	public override XmlElement WriteXml(XmlDocument document, XmlElement parent)
	{
		if (document == null)
		{
			throw new ArgumentNullException("document");
		}
		if (parent == null)
		{
			throw new ArgumentNullException("parent");
		}

		XmlElement element;

		element = CreateWithAttributeValue(document, "book-name", _bookName);
		if (element != null)
		{
			parent.AppendChild(element);
		}

		element = CreateWithAttributeValue(document, "publisher", _publisher);
		if (element != null)
		{
			parent.AppendChild(element);
		}

		element = CreateWithAttributeValue(document, "city", _city);
		if (element != null)
		{
			parent.AppendChild(element);
		}

		// No year is written when it is null, and the number is written in invariant culture, e.g.
		// 2004 as "2004".
		if (_year.HasValue)
		{
			element = CreateWithAttributeValue(document, "year", _year.Value.ToString(CultureInfo.InvariantCulture));
			if (element != null)
			{
				parent.AppendChild(element);
			}
		}

		element = CreateWithAttributeValue(document, "isbn", _isbn);
		if (element != null)
		{
			parent.AppendChild(element);
		}

		foreach (ISequenceInfoNode sequenceInfo in _sequences)
		{
			// Sequences that cannot serialize themselves are wrapped in a proxy that shares this
			// node's namespace manager; nodes without a namespace manager inherit it too.
			var node = sequenceInfo as SerializableNode;
			if (node == null)
			{
				node = new SequenceInfoProxy(sequenceInfo);
				node.NamespaceManager = NamespaceManager;
			}
			else if (node.NamespaceManager == null)
			{
				node.NamespaceManager = NamespaceManager;
			}
			element = document.CreateElement("sequence", NamespaceUri);
			// A null result, such as for an empty sequence, means nothing is appended.
			if ((element = node.WriteXml(document, element)) != null)
			{
				parent.AppendChild(element);
			}
		}

		m_isDirty = false;

		// Fields are written into the given parent, which is returned, rather than into a new
		// element.
		return parent;
	}

	public override bool IsEmpty()
	{
		// Never reports empty, whatever the fields hold.
		return false;
	}

	public override bool IsDirty
	{
		get { return m_isDirty; }
	}
}
