using System.IO;
using System.Xml;
using Fb2Library.Services;

internal sealed partial class GroupCatalog
{
    /// <summary>
    /// The genre values that hold a genre's Russian and English descriptions, named as GenreInfo
    /// names them.
    /// </summary>
    public const string GenreDescriptionRussianColumnName = "RuDescription";
    public const string GenreDescriptionEnglishColumnName = "EnDescription";

    /// <summary>
    /// Loads the genre groups the program ships beside its migrations (the resource
    /// ArchiveDatabaseFactory seeds a new library from); without it the catalog stays empty.
    /// </summary>
    private void LoadConfiguration()
    {
        using (Stream res = typeof(DefaultMimeTypes).Assembly.GetManifestResourceStream(@"Fb2Library.Data.Migrations.data.xml"))
        {
            if (res != null)
            {
                using (XmlReader xmlReader = XmlReader.Create(res))
                {
                    LoadGroups(xmlReader);
                }
            }
        }
    }
}
