/*
 * Supports layout entries whose concrete type depends on their XML element name.
 * LayoutElementCollection is a BasicMap keyed by each element's ElementKey. It creates elements by
 * looking the element name up in a static map of MEF export factories, filled through
 * RegisterFactory. Any name it cannot resolve produces a FallbackLayoutElement, which never writes
 * anything back. "ExtendedLayout" elements are read through a GridLayoutElementCollection, and its
 * items are merged into this collection. Each element records its owning collection in
 * ParentCollection, and LayoutElement's serializer uses that to decide whether to wrap its output
 * in its own element tag.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.ComponentModel.Composition;
using System.Xml;

namespace Fb2Library.Config
{
	public abstract class LayoutElement : ConfigurationElement
	{
		private ConfigurationElementCollection _layout;

		[Localizable(false)]
		public abstract string ElementName { get; }

		public ConfigurationElementCollection ParentCollection
		{
			get { return _layout; }
			set { _layout = value; }
		}

		public abstract string ElementKey { get; set; }

		/// <summary>
		/// The first call, with a null writer, only asks the base class whether the element has
		/// anything to write. If it has nothing, no tag is written and false is returned. When the
		/// element is in a collection, its content is written inside a tag named by ElementName.
		/// Otherwise the caller writes the surrounding element.
		/// </summary>
		protected override bool SerializeElement(XmlWriter writer, bool serializeCollectionKey)
		{
			var result = false;
			if (base.SerializeElement(null, false))
			{
				if (writer != null && ParentCollection != null)
					writer.WriteStartElement(ElementName);
				result = base.SerializeElement(writer, serializeCollectionKey);
				if (writer != null && ParentCollection != null)
					writer.WriteEndElement();
			}
			return result;
		}
	}

	public class LayoutElementCollection : ConfigurationElementCollection
	{
		/// <summary>
		/// This map is static, so a factory registered once applies to every collection instance.
		/// It is keyed by XML element name.
		/// </summary>
		private static readonly IDictionary<string, ExportFactory<LayoutElement>> _extendedMap;
		/// <summary>
		/// This map is non-null only while Unmerge runs. It maps each source element's key to that
		/// element's name.
		/// </summary>
		private IDictionary<string, string> _map;

		public override ConfigurationElementCollectionType CollectionType
		{
			get { return ConfigurationElementCollectionType.BasicMap; }
		}

		public LayoutElement this[object key]
		{
			get { return (LayoutElement)BaseGet(key); }
		}

		public LayoutElement this[int index]
		{
			get { return (LayoutElement) BaseGet(index); }
		}

		public void Add(LayoutElement element)
		{
			BaseAdd(element);
		}

		public void Remove(object key)
		{
			var element = (LayoutElement)BaseGet(key);
			if (element != null)
			{
				element.ParentCollection = this;
				BaseRemove(key);
			}
		}

		static LayoutElementCollection()
		{
			_extendedMap = new Dictionary<string, ExportFactory<LayoutElement>>();
		}

		/// <summary>
		/// Registering a second factory under the same name replaces the first one. A null name or
		/// factory throws ArgumentNullException.
		/// </summary>
		internal static void RegisterFactory(string name, ExportFactory<LayoutElement> factory)
		{
			if (name == null) throw new System.ArgumentNullException("name");
			if (factory == null) throw new System.ArgumentNullException("factory");
			_extendedMap[name] = factory;
		}

		private sealed class FallbackLayoutElement : LayoutElement
		{
			private string _name;
			public override string ElementName
			{
				get { return "_LayoutElement"; }
			}

			public override string ElementKey
			{
				get { return _name; }
				set { _name = value; }
			}

			/// <summary>
			/// Returning false means an entry with an unknown name is dropped when the
			/// configuration is saved.
			/// </summary>
			protected override bool SerializeElement(XmlWriter writer, bool serializeCollectionKey)
			{
				return false;
			}
		}

		protected override ConfigurationElement CreateNewElement()
		{
			return new FallbackLayoutElement();
		}

		/// <summary>
		/// A registered name is used first. During Unmerge the name is also looked up as a key in
		/// _map, and the element name recorded for that key is used to find a factory. If neither
		/// lookup succeeds, a FallbackLayoutElement is returned.
		/// </summary>
		protected override ConfigurationElement CreateNewElement(string elementName)
		{
			if (_extendedMap.ContainsKey(elementName))
				return _extendedMap[elementName].CreateExport().Value;
			if (_map != null && _map.ContainsKey(elementName))
			{
				elementName = _map[elementName];
				ExportFactory<LayoutElement> factory;
				if (_extendedMap.TryGetValue(elementName, out factory))
					return factory.CreateExport().Value;
			}
			return new FallbackLayoutElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			var layoutElement = (LayoutElement)element;
			return layoutElement.ElementKey;
		}

		protected override bool IsElementName(string elementName)
		{
			// In a BasicMap, a name that fails this test reaches OnDeserializeUnrecognizedElement.
			// Registered names are recognized here, and so is "ExtendedLayout".
			return elementName == "ExtendedLayout" || _extendedMap.ContainsKey(elementName);
		}

		/// <summary>
		/// Both BaseAdd overloads set the owner before the base call, so every element added
		/// through them can wrap itself in its tag when serialized.
		/// </summary>
		protected override void BaseAdd(ConfigurationElement element)
		{
			var layoutElement = (LayoutElement)element;
			layoutElement.ParentCollection = this;
			base.BaseAdd(element);
		}

		protected override void BaseAdd(int index, ConfigurationElement element)
		{
			var layoutElement = (LayoutElement)element;
			layoutElement.ParentCollection = this;
			base.BaseAdd(index, element);
		}

		/// <summary>
		/// The method returns true whatever the element name is, including after the default
		/// branch.
		/// </summary>
		protected override bool OnDeserializeUnrecognizedElement(string elementName, XmlReader reader)
		{
			switch (elementName)
			{
				case "ExtendedLayout":
					var collection = new GridLayoutElementCollection();
					collection.DeserializeFromXml(reader, false);
					foreach (ConfigurationElement item in collection)
						BaseAdd(item);
					break;
				default:
					base.OnDeserializeUnrecognizedElement(elementName, reader);
					break;
			}
			return true;
		}

		/// <summary>
		/// _map is filled from the source before base.Unmerge creates the new elements, and it is
		/// cleared at the end so later CreateNewElement calls ignore it.
		/// </summary>
		protected override void Unmerge(ConfigurationElement sourceElement, ConfigurationElement parentElement, ConfigurationSaveMode saveMode)
		{
			var element = (LayoutElementCollection)sourceElement;
			_map = new Dictionary<string, string>(element.Count);
			foreach (LayoutElement e in element)
				_map[e.ElementKey] = e.ElementName;
			base.Unmerge(sourceElement, parentElement, saveMode);
			// We have to set the owner again for the elements in the collection
			foreach (LayoutElement e in this)
				e.ParentCollection = this;
			_map = null;
		}
	}
}
