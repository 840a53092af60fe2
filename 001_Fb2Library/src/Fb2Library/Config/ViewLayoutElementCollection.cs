using System.Configuration;

namespace Fb2Library.Config
{
	/// <summary>
	/// Layouts are keyed by ViewName, not Id, so each view name can hold only one layout.
	/// </summary>
	[ConfigurationCollection(typeof(ViewConfigElement), AddItemName = "ViewLayout")]
	public class ViewLayoutElementCollection : ConfigurationElementCollection<string, ViewConfigElement>
	{
		/// <summary>
		/// The type of the collection.
		/// </summary>
		public override ConfigurationElementCollectionType CollectionType
		{
			get
			{
				// BasicMap means the XML holds only add-style items, with no remove or clear
				// directives.
				return ConfigurationElementCollectionType.BasicMap;
			}
		}

		/// <summary>
		/// The element name.
		/// </summary>
		protected override string ElementName
		{
			get
			{
				// Element name comes from the string table rather than the AddItemName in the
				// attribute above.
				return StringTable.ejy(2004210627);
			}
		}

		/// <summary>
		/// Gets the key for an element.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns>The element key.</returns>
		protected override string GetElementKey(ViewConfigElement element)
		{
			return element.ViewName;
		}
	}
}
