/*
 * A keyed collection of ContentType elements, each a MimeTypeElement identified by its MimeType
 * string. AddRemoveClearMap lets the file add, remove and clear entries by that key.
 */
using System;
using System.Configuration;

namespace Fb2Library.Config {
	[ConfigurationCollection(typeof(MimeTypeElement), AddItemName = "ContentType")]
	public class ContentTypeElementCollection: ConfigurationElementCollection<string, MimeTypeElement> {

		public override ConfigurationElementCollectionType CollectionType {
			get {
				return ConfigurationElementCollectionType.AddRemoveClearMap;
			}
		}
		
		protected override string ElementName {
			get { return "ContentType"; }
		}
		
		protected override String GetElementKey(MimeTypeElement element) {
			return element.MimeType;
		}
	}
}
