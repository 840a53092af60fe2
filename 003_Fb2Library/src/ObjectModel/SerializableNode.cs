using System.Collections.Generic;
using System.Xml;

namespace Fb2Library.ObjectModel
{
    /// <summary>
    /// A node of an FB2 document that reads itself from its XML element and writes itself back.
    /// Its child elements live in the FictionBook namespace.
    /// </summary>
    public abstract class SerializableNode
    {
        public const string FictionBookNamespaceUri = "http://www.gribuser.ru/xml/fictionbook/2.0";

        private XmlNamespaceManager namespaceManager;

        /// <summary>
        /// A node that is only written, such as a proxy over another node, reads nothing.
        /// </summary>
        public virtual void ReadXml(XmlElement element)
        {
        }

        /// <summary>
        /// Returns the element written, or null when there was nothing to write.
        /// </summary>
        public abstract XmlElement WriteXml(XmlDocument document, XmlElement element);

        public abstract bool IsEmpty();

        public virtual bool IsDirty
        {
            get { return false; }
        }

        public XmlNamespaceManager NamespaceManager
        {
            get { return namespaceManager; }
            set { namespaceManager = value; }
        }

        protected string NamespaceUri
        {
            get { return FictionBookNamespaceUri; }
        }

        private XmlNodeList SelectChildren(XmlElement element, string name)
        {
            XmlNamespaceManager manager = namespaceManager ?? new XmlNamespaceManager(element.OwnerDocument.NameTable);
            if (!manager.HasNamespace("fb"))
                manager.AddNamespace("fb", NamespaceUri);
            return element.SelectNodes("fb:" + name, manager);
        }

        /// <summary>
        /// The text of the named child element, or null when there is none.
        /// </summary>
        protected string GetAttributeValue(XmlElement element, string name)
        {
            XmlNodeList nodes = SelectChildren(element, name);
            return nodes.Count > 0 ? nodes[0].InnerText : null;
        }

        protected string ReadTextElement(XmlElement element, string name)
        {
            return GetAttributeValue(element, name);
        }

        protected string ReadOptionalTextElement(XmlElement element, string name)
        {
            string value = GetAttributeValue(element, name);
            return string.IsNullOrEmpty(value) ? null : value;
        }

        protected List<string> ReadTextElements(XmlElement element, string name)
        {
            var values = new List<string>();
            foreach (XmlNode node in SelectChildren(element, name))
                values.Add(node.InnerText);
            return values;
        }

        /// <summary>
        /// Reads each named child element into a new node of type TNode.
        /// </summary>
        protected List<TInterface> ReadNestedElements<TInterface, TNode>(XmlElement element, string name)
            where TNode : SerializableNode, TInterface, new()
        {
            var nodes = new List<TInterface>();
            foreach (XmlElement child in SelectChildren(element, name))
            {
                var node = new TNode();
                node.NamespaceManager = namespaceManager;
                node.ReadXml(child);
                nodes.Add(node);
            }
            return nodes;
        }

        protected XmlElement CreateTextElement(XmlDocument document, string name, string value)
        {
            XmlElement element = document.CreateElement(name, NamespaceUri);
            element.InnerText = value ?? string.Empty;
            return element;
        }

        /// <summary>
        /// Null for an empty value, so the element is left out.
        /// </summary>
        protected XmlElement CreateOptionalTextElement(XmlDocument document, string name, string value)
        {
            return string.IsNullOrEmpty(value) ? null : CreateTextElement(document, name, value);
        }

        protected XmlElement CreateWithAttributeValue(XmlDocument document, string name, string value)
        {
            return CreateOptionalTextElement(document, name, value);
        }
    }
}
