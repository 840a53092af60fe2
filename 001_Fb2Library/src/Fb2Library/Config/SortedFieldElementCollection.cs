/*
 * Configuration collection of SortedField elements keyed by each element's FieldName and, as a
 * BasicMap, listed directly under the collection without add, remove or clear directives.
 */
using System.Configuration;

namespace Fb2Library.Config
{
    [ConfigurationCollection(typeof(SortConfigElement), AddItemName = "SortedField")]
    public class SortedFieldElementCollection : ConfigurationElementCollection<string, SortConfigElement>
    {
        public override ConfigurationElementCollectionType CollectionType => ConfigurationElementCollectionType.BasicMap;

        protected override string ElementName => "SortedField";

        protected override string GetElementKey(SortConfigElement element)
        {
            return element.FieldName;
        }
    }
}
