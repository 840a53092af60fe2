/*
 * XML-serializable record of binary data kept per book and user, where Position and Length may be
 * absent.
 */
using System;

using System.Xml.Serialization;

namespace Fb2Library.Storage
{
	[XmlRoot("DataItem")]
	public class XmlDataItem
	{
		public int BookId { get; set; }
		public String UserName { get; set; }
		public byte[] Data { get; set; }
		public int? Position { get; set; }
		public int? Length { get; set; }
	}
}
