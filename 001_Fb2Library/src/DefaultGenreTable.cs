using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml;
using Fb2Library.Services;

/// <summary>
/// The genre table a new library starts from: the groups and genres of the resource data.xml,
/// read by GroupCatalog as ArchiveDatabaseFactory reads it for a new SQLite library. A genre's
/// Russian and English descriptions are the columns GenreDescriptionElement reads.
/// </summary>
[Export("Default", typeof(IGenreTable))]
internal sealed class DefaultGenreTable : IGenreTable
{
	private readonly GroupCatalog catalog = new GroupCatalog();

	public DefaultGenreTable()
	{
		// Without the resource the table is empty.
		using (Stream res = typeof(DefaultMimeTypes).Assembly.GetManifestResourceStream(@"Fb2Library.Data.Migrations.data.xml"))
		{
			if (res != null)
			{
				using (XmlReader xmlReader = XmlReader.Create(res))
				{
					catalog.LoadGroups(xmlReader);
				}
			}
		}
	}

	public IEnumerable<IGenreInfo> Groups
	{
		get { return catalog.Groups.Select(x => (IGenreInfo)new GenreEntryInfo(x)); }
	}

	public IEnumerator<IGenreInfo> GetEnumerator()
	{
		// Enumerating the catalog gives the genres, each with its group.
		return catalog.Select(x => (IGenreInfo)new GenreEntryInfo(x)).GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	private sealed class GenreEntryInfo : IGenreInfo
	{
		private readonly SettingGroup group;

		public GenreEntryInfo(SettingGroup group)
		{
			this.group = group;
		}

		public string Name
		{
			get { return group.Name; }
		}

		public string Description
		{
			get { return GetDescription("ru"); }
		}

		public IGenreInfo Group
		{
			get { return group.Group == null ? null : new GenreEntryInfo(group.Group); }
		}

		public void AddDescription(string lang, string value)
		{
			group.SetValue(ColumnName(lang), value);
		}

		public string GetDescription(string lang)
		{
			return group.GetValue(ColumnName(lang));
		}

		private static string ColumnName(string lang)
		{
			switch (lang)
			{
				case "ru":
					return GroupCatalog.GenreDescriptionRussianColumnName;
				case "en":
					return GroupCatalog.GenreDescriptionEnglishColumnName;
				default:
					return lang;
			}
		}
	}
}
