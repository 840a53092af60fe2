/*
 * Keys recent-server elements by Server, using "RecentServer" as the element name in an
 * add/remove/clear map, so configuration can add, remove or clear entries by server.
 */
using System.Configuration;

namespace Fb2Library.Config
{
	[ConfigurationCollection(typeof(RecentServerElement), AddItemName = "RecentServer")]
	public class RecentServerElementCollection : ConfigurationElementCollection<string, RecentServerElement>
	{
		public override ConfigurationElementCollectionType CollectionType
		{
			get { return ConfigurationElementCollectionType.AddRemoveClearMap; }
		}

		protected override string ElementName
		{
			get { return "RecentServer"; }
		}

		protected override string GetElementKey(RecentServerElement element)
		{
			return element.Server;
		}
	}
}
