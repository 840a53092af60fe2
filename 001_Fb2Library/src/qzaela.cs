/*
 * Defines XML-backed nodes for a document object model, plus a keyed collection of attribute
 * metadata. TypeValueNode and DateTimeNode each load their state from an XmlElement in ReadXml and
 * write it back into an element the caller supplies in WriteXml. IsEmpty reports whether there is
 * anything to write; when there is not, WriteXml returns null instead of the element. DateTimeNode
 * holds both a parsed date and a display string. It parses the attribute against several accepted
 * patterns but writes with the first one only.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using Fb2Library.ObjectModel;

public sealed class AttributeInfoCollection : KeyedCollection<string, Fb2Library.ObjectMetadata.AttributeInfo>
{
    /// <summary>
    /// Items are looked up by ColumnName, read when each item is inserted; KeyedCollection throws
    /// ArgumentException when two items share a key.
    /// </summary>
    protected override string GetKeyForItem(Fb2Library.ObjectMetadata.AttributeInfo item)
    {
        return item.ColumnName;
    }
}

internal sealed class TypeValueNode : VersionHelpers, ICustomInfoNode
{
    private string _type;
    private string _value;
    public string Type { get { return _type; } set { _type = value; } }
    public string Value { get { return _value; } set { _value = value; } }

    public override void ReadXml(XmlElement element)
    {
        if (element == null)
            throw new ArgumentNullException("element");
        // Both fields are reset first so values from an earlier read do not survive. An absent or
        // empty type attribute leaves Type null, while Value takes the inner text.
        _type = null;
        _value = null;

        var xa = element.Attributes[Const.NTYPE];
        if (xa != null)
        {
            if (!string.IsNullOrEmpty(xa.Value))
                _type = xa.Value;
        }

        _value = element.InnerText;
    }

    public override XmlElement WriteXml(XmlDocument doc, XmlElement element)
    {
        if (doc == null)
            throw new ArgumentNullException("doc");
        if (element == null)
            throw new ArgumentNullException("element");

        if (IsEmpty())
            return null;
        // The type attribute is written only when set, while Value always replaces the element's
        // inner text.
        if (_type != null)
        {
            var xa = doc.CreateAttribute(Const.NTYPE);
            xa.Value = _type;
            element.Attributes.Append(xa);
        }

        element.InnerText = _value;
        return element;
    }

    public override bool IsEmpty()
    {
        return string.IsNullOrEmpty(_type) && string.IsNullOrEmpty(_value);
    }
}

internal sealed class DateTimeNode : SerializableNode
{
    /// <summary>
    /// Date patterns accepted when parsing; the first one is also the pattern used for writing and
    /// for deriving DateString.
    /// </summary>
    private static readonly string[] _formats = new string[]
    {
        StringTable.GetString(2004106748),
        StringTable.GetString(2004106701),
        StringTable.GetString(2004106713),
        StringTable.GetString(2004106293),
        StringTable.GetString(2004106241),
        StringTable.GetString(2004106264)
    };

    private DateTime? _value;
    private string _dateString;

    public DateTime? Value
    {
        get { return _value; }
        // Setting Value overwrites DateString with its formatted form or with null, while setting
        // DateString leaves Value unchanged.
        set
        {
            _value = value;
            if (_value.HasValue)
                _dateString = _value.Value.ToString(_formats[0], CultureInfo.InvariantCulture);
            else
                _dateString = null;
        }
    }

    public string DateString { get { return _dateString; } set { _dateString = value; } }

    public override void ReadXml(XmlElement element)
    {
        if (element == null)
            throw new ArgumentNullException("element");

        var xa = element.Attributes[StringTable.GetString(2004210170)];
        if (xa != null)
        {
            // Cleared only when the attribute exists. An unparsable value leaves it null, while an
            // absent attribute keeps whatever Value held before.
            _value = null;
            try
            {
                _value = DateTime.ParseExact(xa.Value, _formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
            catch (FormatException)
            {
            }
        }

        // Non-empty inner text becomes the display string. Otherwise the string is derived from
        // the parsed date, and if there is neither, the earlier DateString is kept.
        if (!string.IsNullOrEmpty(element.InnerText))
        {
            _dateString = element.InnerText;
            return;
        }
        if (_value.HasValue)
            _dateString = _value.Value.ToString(_formats[0], CultureInfo.InvariantCulture);
    }

    public override XmlElement WriteXml(XmlDocument doc, XmlElement element)
    {
        if (doc == null)
            throw new ArgumentNullException("doc");
        if (element == null)
            throw new ArgumentNullException("element");

        if (IsEmpty())
            return null;
        if (_value.HasValue)
        {
            var xa = doc.CreateAttribute(StringTable.GetString(2004210170));
            xa.Value = _value.Value.ToString(_formats[0], CultureInfo.InvariantCulture);
            element.Attributes.Append(xa);
        }

        // Inner text is written only when present, so a node holding just a date produces an
        // element that has only the attribute.
        if (!string.IsNullOrEmpty(_dateString))
            element.InnerText = _dateString;
        return element;
    }

    public override bool IsEmpty()
    {
        return !_value.HasValue && string.IsNullOrEmpty(_dateString);
    }
}
