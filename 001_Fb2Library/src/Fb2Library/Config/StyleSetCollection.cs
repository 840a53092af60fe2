using System.Configuration;

namespace Fb2Library.Config
{
	/// <summary>
	/// Style sets are keyed by Id, so two entries with the same Id collapse into one when the
	/// collection is read or written.
	/// </summary>
	[ConfigurationCollection(typeof(StyleConfigElement), AddItemName = "StyleSet")]
	public class StyleSetCollection : ConfigurationElementCollection<string, StyleConfigElement>
	{
		/// <summary>
		/// The type of the collection.
		/// </summary>
		public override ConfigurationElementCollectionType CollectionType
		{
			get
			{
				// BasicMap means the XML holds only add-style items, with no remove or clear
				// directives, unlike the user menu collection.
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
				return StringTable.ejy(2004211278);
			}
		}

		/// <summary>
		/// Gets the key for an element.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns>The element key.</returns>
		protected override string GetElementKey(StyleConfigElement element)
		{
			return element.Id;
		}
	}
}
