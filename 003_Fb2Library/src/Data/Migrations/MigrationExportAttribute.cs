/*
 * A MEF export attribute that marks a class as a Migration for the named provider, with version
 * metadata exposed through IMigrationMetadata.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace Fb2Library.Data.Migrations
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public class MigrationExportAttribute : ExportAttribute, IMigrationMetadata
    {
        private readonly long version;

        /// <summary>
        /// Version is fixed here, while InitialRevision starts equal to it but can be set, as can
        /// IsObligatory and IsInitial.
        /// </summary>
        public MigrationExportAttribute([Localizable(false)] string providerName, int version)
            : base(providerName, typeof(Migration))
        {
            this.version = version;
            InitialRevision = version;
            if (providerName == null)
                throw new ArgumentNullException("providerName");
        }

        public long Version
        {
            get { return this.version; }
        }

        public bool IsObligatory { get; set; }
        public bool IsInitial { get; set; }

        public long InitialRevision { get; set; }
    }
}
