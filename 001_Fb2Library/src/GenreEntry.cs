/*
 * Holds a genre code with an optional match percentage and converts both to and from an XML
 * element: the genre as element text, the percentage as a "match" attribute in invariant culture.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;

using Fb2Library.ObjectModel;

/// <summary>
/// Категория произведения.
/// </summary>
internal sealed class GenreEntry : SerializableNode, IGenreInfoNode
{
	private string genre;
	private Nullable<int> match;

	/// <summary>
	/// Инициализирует новый экземпляр класса <see cref="GenreEntry"/>.
	/// </summary>
	/// <param name="genre">Значение категории произведения.</param>
	/// <param name="match">Процент совпадения.</param>
	[Localizable(false)]
	public GenreEntry(string genre, Nullable<int> match)
	{
		this.genre = genre;
		this.match = match;
	}

	#region IGenreInfoNode Members

	public string Genre
	{
		get { return genre; }
		set { genre = value; }
	}

	public Nullable<int> Match
	{
		get { return match; }
		set { match = value; }
	}

	#endregion

	#region SerializableNode Members

	public override void ReadXml(XmlElement element)
	{
		if (element == null)
			throw new ArgumentNullException("element");

		// Both fields are cleared first so nothing from an earlier read survives a missing text or
		// attribute.
		genre = null;
		match = null;

		// Text is trimmed; whitespace-only text leaves the genre null.
		if (!String.IsNullOrEmpty(element.InnerText))
		{
			if (element.InnerText.Trim().Length > 0)
				genre = element.InnerText.Trim();
		}

		XmlAttribute matchAttribute = element.Attributes["match"];
		if (matchAttribute != null)
		{
			if (!String.IsNullOrEmpty(matchAttribute.Value))
			{
				try
				{
					// A non-numeric value such as "high" leaves match null; only FormatException
					// is caught, other parse exceptions propagate.
					this.match = Int32.Parse(matchAttribute.Value, CultureInfo.InvariantCulture);
				}
				catch (FormatException)
				{
				}
			}
		}
	}

	public override XmlElement WriteXml(XmlDocument document, XmlElement element)
	{
		if (document == null)
			throw new ArgumentNullException("document");

		if (element == null)
			throw new ArgumentNullException("element");

		// With no genre nothing is written and null is returned, even when match has a value.
		if (IsEmpty())
			return null;

		if (genre != null)
			element.InnerText = genre;

		if (match.HasValue)
		{
			XmlAttribute attribute = document.CreateAttribute("match");
			attribute.Value = match.Value.ToString(CultureInfo.InvariantCulture);
			element.Attributes.Append(attribute);
		}

		return element;
	}

	public override bool IsEmpty()
	{
		return String.IsNullOrEmpty(genre);
	}

	#endregion
}
