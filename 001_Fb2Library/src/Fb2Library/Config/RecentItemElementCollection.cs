/*
 * Keys recent-file elements by Filename, using "RecentItem" as the element name in an
 * add/remove/clear map, so configuration can add, remove or clear entries by file name.
 */
using System.Configuration;

namespace Fb2Library.Config
{
	[ConfigurationCollection(typeof(FileConfigElement), AddItemName = "RecentItem")]
	public class RecentItemElementCollection : ConfigurationElementCollection<string, FileConfigElement>
	{
		public override ConfigurationElementCollectionType CollectionType
		{
			get { return ConfigurationElementCollectionType.AddRemoveClearMap; }
		}

		protected override string ElementName
		{
			get { return "RecentItem"; }
		}

		protected override string GetElementKey(FileConfigElement element)
		{
			return element.Filename;
		}
	}
}
