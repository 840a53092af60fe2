using System.Configuration;

namespace Fb2Library.Config
{
	/// <summary>
	/// Menu entries are keyed by Id; two entries sharing an Id collide in the map.
	/// </summary>
	[ConfigurationCollection(typeof(ExportActionElement), AddItemName = "UserMenuEntry")]
	public class UserMenuEntryElementCollection : ConfigurationElementCollection<string, ExportActionElement>
	{
		/// <summary>
		/// The type of the collection.
		/// </summary>
		public override ConfigurationElementCollectionType CollectionType
		{
			get
			{
				// AddRemoveClearMap lets the XML hold add, remove and clear directives, so the
				// merged list can differ from any one file.
				return ConfigurationElementCollectionType.AddRemoveClearMap;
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
				return StringTable.ejy(2004210473);
			}
		}

		/// <summary>
		/// Gets the key for an element.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns>The element key.</returns>
		protected override string GetElementKey(ExportActionElement element)
		{
			return element.Id;
		}
	}
}
