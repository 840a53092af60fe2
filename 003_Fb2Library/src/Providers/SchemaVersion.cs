using System;

namespace Fb2Library.Providers
{
     public class SchemaVersion : ISchemaVersion
     {
          public SchemaVersion(Version dbVersion)
               : this(dbVersion, null)
          {
          }

          /// <summary>
          /// The database version's major number; 0 when there is no version.
          /// </summary>
          public int Major
          {
               get { return dbVersion != null ? dbVersion.Major : 0; }
          }

          public SchemaVersion(Version dbVersion, string version)
          {
               this.dbVersion = dbVersion;
               this.version   = version;

               if (dbVersion < new Version(2, 0, 0, 0))
               {
                    if (dbVersion >= new Version(1, 6, 3, 0))
                    {
                         hasLibraryId = true;
                    }

                    if (!string.IsNullOrEmpty(version))
                    {
                         // The comparison goes character by character, not by date. "20130201"
                         // passes this threshold, while "2013" is a shorter prefix of it and
                         // compares below.
                         if (String.CompareOrdinal(version, "20130131") >= 0)
                         {
                              hasMappingTables = true;
                         }

                         if (String.CompareOrdinal(version, "20130131") >= 0)
                         {
                              hasCollectionInfoTable = true;
                              hasLastBookIdColumn    = true;
                         }
                    }
               }
               else
               {
                    hasLibraryId = true;
                    hasMappingTables        = true;
                    hasCollectionInfoTable  = true;
                    // Unlike the branch below 2.0, no revision turns this column on here.
                    hasLastBookIdColumn     = false;

                    if (!string.IsNullOrEmpty(version))
                    {
                         // These thresholds compare as numbers when the revision is a whole number,
                         // so "10" enables all four features below; other text falls back to an
                         // ordinal comparison.
                         if (CompareRevision(version, "8") >= 0)
                         {
                              // A revision of "6" or "7" passes every threshold below this one, so
                              // it gets the source-title column, book storage, collection and
                              // label tables, but not import history.
                              hasImportHistoryTable = true;
                         }

                         if (CompareRevision(version, "6") >= 0)
                         {
                              hasSrcTitleColumn = true;
                         }

                         if (CompareRevision(version, "3") >= 0)
                         {
                              hasBookStorageTable = true;
                         }

                         if (CompareRevision(version, "2") >= 0)
                         {
                              hasCollectionTable = true;
                              hasBookLabelTable  = true;
                         }
                    }
               }
          }

          /// <summary>
          /// Every flag field is readonly and assigned only in the constructor, so any flag the
          /// constructor does not set stays false.
          /// </summary>
          private readonly Version dbVersion;
          public Version DbVersion
          {
               get { return dbVersion; }
          }

          private readonly string version;
          public string Version
          {
               get { return version; }
          }

          private readonly bool hasLibraryId;
          public bool HasLibraryId
          {
               get { return hasLibraryId; }
          }

          private readonly bool hasMappingTables;
          public bool HasMappingTables
          {
               get { return hasMappingTables; }
          }

          private readonly bool hasCollectionInfoTable;
          public bool HasCollectionInfoTable
          {
               get { return hasCollectionInfoTable; }
          }

          private readonly bool hasLastBookIdColumn;
          public bool HasLastBookIdColumn
          {
               get { return hasLastBookIdColumn; }
          }

          private readonly bool hasCollectionTable;
          public bool HasCollectionTable
          {
               get { return hasCollectionTable; }
          }

          private readonly bool hasBookLabelTable;
          public bool HasBookLabelTable
          {
               get { return hasBookLabelTable; }
          }

          private readonly bool hasBookStorageTable;
          public bool HasBookStorageTable
          {
               get { return hasBookStorageTable; }
          }

          private readonly bool hasSrcTitleColumn;
          public bool HasSrcTitleColumn
          {
               get { return hasSrcTitleColumn; }
          }

          private readonly bool hasImportHistoryTable;
          public bool HasImportHistoryTable
          {
               get { return hasImportHistoryTable; }
          }

          /// <summary>
          /// Compares as integers only when both strings parse, so "10" against "8" is positive,
          /// where ordinal comparison would be negative. Since the thresholds always parse, the
          /// ordinal fallback applies to a revision like "3a", which sorts after "3" because it
          /// extends it.
          /// </summary>
          private static int CompareRevision(string version, string threshold)
          {
               int v, t;
               if (int.TryParse(version, out v) && int.TryParse(threshold, out t))
               {
                    return v.CompareTo(t);
               }
               return String.CompareOrdinal(version, threshold);
          }

          /// <summary>
          /// The statistic tables come with SQL Server's own migrations; a library this class
          /// describes has none.
          /// </summary>
          public virtual bool HasStatisticTables
          {
               // Being virtual, this can be overridden by a derived class; here it ignores the
               // version entirely.
               get { return false; }
          }
     }
}
