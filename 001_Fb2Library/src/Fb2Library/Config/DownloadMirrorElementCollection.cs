/*
 * A keyed collection of Mirror elements, keyed by each element's Url, so two mirrors with the same
 * Url share one key. AddRemoveClearMap allows add, remove and clear entries.
 */
using System;
using System.Configuration;

namespace Fb2Library.Config
{
    [ConfigurationCollection(typeof(MirrorConfigElement), AddItemName = "Mirror")]
    public class DownloadMirrorElementCollection : ConfigurationElementCollection<string, MirrorConfigElement>
    {

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.AddRemoveClearMap;
            }
        }

        protected override string ElementName
        {
            get { return "Mirror"; }
        }

        protected override String GetElementKey(MirrorConfigElement element)
        {
            return element.Url;
        }
    }
}
