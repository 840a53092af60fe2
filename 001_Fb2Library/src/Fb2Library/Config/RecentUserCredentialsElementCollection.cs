/*
 * Configuration collection of saved credentials, written as UserCredentials elements with add,
 * remove and clear handling and keyed by each element's DatabaseId, so one login is held per
 * database.
 */
using System.Configuration;

namespace Fb2Library.Config
{
    [ConfigurationCollection(typeof(RecentUserCredentialsElement), AddItemName = "UserCredentials")]
    public class RecentUserCredentialsElementCollection : ConfigurationElementCollection<string, RecentUserCredentialsElement>
    {
        public override ConfigurationElementCollectionType CollectionType => ConfigurationElementCollectionType.AddRemoveClearMap;

        protected override string ElementName => "UserCredentials";

        protected override string GetElementKey(RecentUserCredentialsElement element)
        {
            return element.DatabaseId;
        }
    }
}
