/*
 * Holds an author record (first, middle and last name, nickname, home pages, e-mails, id) that is
 * loaded from and written back to XML elements through the SerializableNode text-element helpers.
 * Setters on the single-value fields raise a dirty flag only when the value changes, and ReadXml
 * and WriteXml both clear it, so IsDirty reports edits made since the last load or save. Equality
 * and hashing use the five string fields and ignore the lists and AuthorInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using Fb2Library.ObjectModel;

internal sealed class Author2 : SerializableNode, IEquatable<Author2>, IAuthorInfoNode
{
	private string _firstName;
	private string _middleName;
	private string _lastName;
	private string _nickName;

	private List<string> _homePages;
	private List<string> _eMails;

	private string _id;
	
	/// <summary>
	/// Raised by the scalar setters and cleared by ReadXml and WriteXml. Constructors and list
	/// edits never set it.
	/// </summary>
	private bool _isDirty;

	/// <summary>
	/// Not read or written as XML, and not counted by IsEmpty, equality or dirty tracking.
	/// </summary>
	private string _authorInfo;

	/// <summary>
	/// Chains to the parameterless constructor so both lists exist. Fields are assigned directly,
	/// so a new instance starts with IsDirty false.
	/// </summary>
	public Author2(string id, string firstName, string middleName, string lastName, string nickName) : this()
	{
		_id = id;
		_firstName = firstName;
		_middleName = middleName;
		_lastName = lastName;
		_nickName = nickName;
	}

	public Author2()
	{
		_homePages = new List<string>();
		_eMails = new List<string>();
	}

	public string FirstName
	{
		get { return _firstName; }

		set
		{
			// String != compares values, so assigning an equal string leaves the flag alone, while
			// null versus "" counts as a change.
			if(_firstName != value)
			{
				_firstName = value;
				_isDirty = true;
			}
		}
	}

	public string MiddleName
	{
		get { return _middleName; }

		set
		{
			if(_middleName != value)
			{
				_middleName = value;
				_isDirty = true;
			}
		}
	}

	public string LastName
	{
		get { return _lastName; }

		set
		{
			if(_lastName != value)
			{
				_lastName = value;
				_isDirty = true;
			}
		}
	}

	public string NickName
	{
		get { return _nickName; }

		set
		{
			if(_nickName != value)
			{
				_nickName = value;
				_isDirty = true;
			}
		}
	}

	public string Id
	{
		get { return _id; }

		set
		{
			if(_id != value)
			{
				_id = value;
				_isDirty = true;
			}
		}
	}

	/// <summary>
	/// Returns the internal list itself, so adding or removing items here never sets IsDirty.
	/// </summary>
	public IList<string> Homepage
	{
		get { return _homePages; }
	}

	public IList<string> Email
	{
		get { return _eMails; }
	}

	public string AuthorInfo
	{
		get { return _authorInfo; }

		set { _authorInfo = value; }
	}

	[Localizable(false)]
	public string DisplayName
	{
		get
		{
			// Example: last "Smith", first "John", middle null formats as "Smith, John " and trims
			// to "Smith, John", since Format renders null as empty.
			if(!string.IsNullOrEmpty(_firstName) && !string.IsNullOrEmpty(_lastName))
			{
				return string.Format("{0}, {1} {2}", _lastName, _firstName, _middleName).Trim();
			}
			if(string.IsNullOrEmpty(_firstName) && !string.IsNullOrEmpty(_lastName))
			{
				return _lastName.Trim();
			}
			if(!string.IsNullOrEmpty(_firstName) && string.IsNullOrEmpty(_lastName))
			{
				return string.Format("{0} {1}", _firstName, _middleName).Trim();
			}
			// The middle name is used alone only when both first and last are empty, and the
			// nickname only when the middle name is empty as well.
			if(string.IsNullOrEmpty(_firstName) && string.IsNullOrEmpty(_lastName) && !string.IsNullOrEmpty(_middleName))
			{
				return _middleName.Trim();
			}
			if(string.IsNullOrEmpty(_firstName) && string.IsNullOrEmpty(_lastName) && !string.IsNullOrEmpty(_nickName))
			{
				return _nickName.Trim();
			}

			return "Author without name";
		}
	}

	public override void ReadXml(XmlElement element)
	{
		if(element == null)
			throw new ArgumentNullException("element");

		_firstName = ReadOptionalTextElement(element, "first-name");
		_middleName = ReadTextElement(element, "middle-name");
		_lastName = ReadOptionalTextElement(element, "last-name");
		_nickName = ReadOptionalTextElement(element, "nickname");
		// Both lists are replaced with new instances, so lists fetched earlier through Homepage or
		// Email no longer belong to this object.
		_homePages = ReadTextElements(element, "home-page");
		_eMails = ReadTextElements(element, "email");
		_id = ReadTextElement(element, "id");
		_isDirty = false;
	}

	public override XmlElement WriteXml(XmlDocument document, XmlElement parent)
	{
		XmlElement node;
		if(document == null)
			throw new ArgumentNullException("document");
		if(parent == null)
			throw new ArgumentNullException("parent");

		// Children are appended straight into parent in a fixed order: names, nickname, home
		// pages, e-mails, then id.
		if((node = CreateOptionalTextElement(document, "first-name", _firstName)) != null)
		{
			parent.AppendChild(node);
		}
		if((node = CreateTextElement(document, "middle-name", _middleName)) != null)
		{
			parent.AppendChild(node);
		}
		if((node = CreateOptionalTextElement(document, "last-name", _lastName)) != null)
		{
			parent.AppendChild(node);
		}
		if((node = CreateOptionalTextElement(document, "nickname", _nickName)) != null)
		{
			parent.AppendChild(node);
		}

		foreach(string homePage in _homePages)
		{
			if((node = CreateTextElement(document, "home-page", homePage)) != null)
			{
				parent.AppendChild(node);
			}
		}

		foreach(string email in _eMails)
		{
			if((node = CreateTextElement(document, "email", email)) != null)
			{
				parent.AppendChild(node);
			}
		}

		if((node = CreateTextElement(document, "id", _id)) != null)
		{
			parent.AppendChild(node);
		}

		// Cleared even when nothing was written and null is returned.
		_isDirty = false;

		// Counts every child of parent, so a parent that already had children is returned even if
		// nothing was added.
		if(parent.ChildNodes.Count == 0)
		{
			return null;
		}
		return parent;
	}

	public bool ShouldSerialize()
	{
		return false;
	}

	public override bool IsEmpty()
	{
		// AuthorInfo is not checked, so an author with only that text still counts as empty.
		return string.IsNullOrEmpty(_firstName) && string.IsNullOrEmpty(_middleName) && string.IsNullOrEmpty(_lastName)
			&& string.IsNullOrEmpty(_nickName) && _homePages.Count == 0 && _eMails.Count == 0 && string.IsNullOrEmpty(_id);
	}

	public override bool IsDirty
	{
		get { return _isDirty; }
	}

	public bool Equals(Author2 other)
	{
		if(other == null)
		{
			return false;
		}

		// The two-argument call resolves to the static object.Equals, which treats two nulls as
		// equal and otherwise compares string values. The lists are never compared.
		if(!Equals(_firstName, other._firstName))
		{
			return false;
		}

		if(!Equals(_middleName, other._middleName))
		{
			return false;
		}

		if(!Equals(_lastName, other._lastName))
		{
			return false;
		}

		if(!Equals(_nickName, other._nickName))
		{
			return false;
		}

		if(!Equals(_id, other._id))
		{
			return false;
		}
		return true;
	}

	public override bool Equals(object obj)
	{
		if(ReferenceEquals(this, obj))
		{
			return true;
		}
		// Any object that is not an Author2 becomes null here and yields false.
		return Equals(obj as Author2);
	}

	public override int GetHashCode()
	{
		// Hashes the same five fields Equals compares, with null adding 0. Each step multiplies by
		// 29 and wraps on overflow in an unchecked context.
		int result = _firstName != null ? _firstName.GetHashCode() : 0;
		result = 29 * result + (_middleName != null ? _middleName.GetHashCode() : 0);
		result = 29 * result + (_lastName != null ? _lastName.GetHashCode() : 0);
		result = 29 * result + (_nickName != null ? _nickName.GetHashCode() : 0);
		result = 29 * result + (_id != null ? _id.GetHashCode() : 0);
		return result;
	}
}
