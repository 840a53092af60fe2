/*
 * Turns an XML import document into a lazy stream of import commands. EnumerateImportCommands
 * reads the shared _xmlReader and passes it to EnumerateBody at each known table element.
 * EnumerateBody returns at that table's end tag, so the outer loop goes on from there. Version and
 * statistics commands follow the end of the description element.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml;
using Fb2Library.Import;
using Fb2Library.Resources;

[SuppressMessage ("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
internal sealed partial class XmlImportCommandSource : ImportCommandSourceBase
{
	#region Private Methods

	IEnumerable<AbstractImportCommand> EnumerateImportCommands ()
	{
		// Because this is an iterator, the check and InitializeChanges run on the first MoveNext
		// rather than at the call, before any command is yielded.
		if (_xmlReader == null)
			throw new InvalidOperationException (MessageResources.NotInitialized);
		InitializeChanges ();
		yield return Factory.CreateReadMappindTablesCommand ();
		while (_xmlReader.Read ())
		{
			switch (_xmlReader.NodeType)
			{
				case XmlNodeType.Element:
					switch (_xmlReader.Name)
					{
						case TableName.AUTHORS:
						case TableName.BOOKS:
						case TableName.GENRES:
						case TableName.SEQUENCES:
						case TableName.BG_IMAGES:
						case TableName.SEQUENCE_MAP:
							foreach (var replyPacket in EnumerateBody (_xmlReader))
								yield return replyPacket;
							break;
					}
					break;
				case XmlNodeType.EndElement:
					// The match is ordinal, so the end tag's name must equal TableName.DESCRIPTION
					// exactly, including case.
					if (string.Compare (_xmlReader.Name, TableName.DESCRIPTION, StringComparison.Ordinal) == 0)
					{
						yield return new CollectionVersionUpdateCommand (DatabaseId, Version);
						yield return Factory.CreateUpdateStatisticsCommand ();
					}
					break;
			}
		}
	}

	IEnumerable<AbstractImportCommand> EnumerateBody (XmlReader reader)
	{
		if (reader.NodeType != XmlNodeType.Element)
			throw new InvalidOperationException (MessageResources.ReaderNotOnElement);
		var tableName = reader.Name;
		var cntAttribute = reader.GetAttribute (NodeAttributeName.Count);
		int recordCount;
		// Progress is reported only when the count attribute parses as an invariant-culture
		// integer. A value of 250 reports (250, 0) here and (250, 250) at the table's end.
		if (!string.IsNullOrEmpty (cntAttribute) && int.TryParse (cntAttribute, NumberStyles.Integer, CultureInfo.InvariantCulture, out recordCount))
			yield return Factory.CreateReportProgressCommand (recordCount, 0);

		while (reader.Read ())
		{
			switch (reader.NodeType)
			{
				case XmlNodeType.Element:
					// Each element read before the table's end tag goes to the creator for this
					// table, with the reader on that element.
					switch (tableName)
					{
						case TableName.AUTHORS:
							yield return CreateAuthorCommand (reader);
							break;
						case TableName.BOOKS:
							yield return CreateBookCommand (reader);
							break;
						case TableName.GENRES:
							yield return CreateGenreCommand (reader);
							break;
						case TableName.SEQUENCES:
							yield return CreateSequenceCommand (reader);
							break;
						case TableName.BG_IMAGES:
							yield return CreateBgImageCommand (reader);
							break;
						case TableName.SEQUENCE_MAP:
							yield return CreateSequenceMapCommand (reader);
							break;
					}
					break;
				case XmlNodeType.EndElement:
					// Returning here leaves the reader on the end tag, and the outer loop's next
					// Read moves past it.
					if (string.Compare (reader.Name, tableName, StringComparison.Ordinal) == 0)
					{
						if (!string.IsNullOrEmpty (cntAttribute) && int.TryParse (cntAttribute, NumberStyles.Integer, CultureInfo.InvariantCulture, out recordCount))
							yield return Factory.CreateReportProgressCommand (recordCount, recordCount);
						yield break;
					}
					break;
			}
		}
	}
	#endregion //Private Methods
}
