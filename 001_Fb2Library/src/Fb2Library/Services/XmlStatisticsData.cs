/*
 * XML-serializable record carrying only an identifier, written under the root element
 * StatisticsData.
 */
using System.Xml.Serialization;

namespace Fb2Library.Services
{
	[XmlRoot("StatisticsData")]
	public class XmlStatisticsData
	{
		public string Id { get; set; }
	}
}
