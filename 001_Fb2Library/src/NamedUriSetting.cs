/// <summary>
/// Holds a name URI and an optional id, and creates an ImportRecord from NameURI alone; Id is not
/// passed to the record.
/// </summary>
internal sealed class NamedUriSetting : ImportEntryBase<ImportRecord>
{
	public string NameURI
	{
		get
		{
			return this.nameUri;
		}
		set
		{
			this.nameUri = value;
		}
	}

	public int? Id
	{
		get
		{
			return this.id;
		}
		set
		{
			this.id = value;
		}
	}

	protected override ImportRecord CreateEntry()
	{
		return new ImportRecord(NameURI);
	}

	private string nameUri;

	private int? id;
}
