/*
 * Base data for foreign-key operations: the subset table and columns, the superset (referenced)
 * table and columns, and a name that falls back to a generated one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Fb2Library.Data.Migrations
{
    public abstract class ForeignKeyOperation : MigrationOperation
    {
        private string subsetTableName;
        private string supersetTableName;
        private string name;
        /// <summary>
        /// The column lists are created once and handed out by reference, so callers fill them in
        /// place, and they are never null.
        /// </summary>
        private readonly List<string> subsetColumns = new List<string>();
        private readonly List<string> supersetColumns = new List<string>();

        protected ForeignKeyOperation()
        {
        }

        public string SubsetTableName
        {
            get { return subsetTableName; }
            set { subsetTableName = value; }
        }

        public string SupersetTableName
        {
            get { return supersetTableName; }
            set { supersetTableName = value; }
        }

        public string Name
        {
            // A name that has been set wins; while it is null, DefaultName is used, for example
            // FK_Books_Authors for subset Books and superset Authors.
            get { return name ?? DefaultName; }
            set { name = value; }
        }

        public List<string> SubsetColumns
        {
            get { return subsetColumns; }
        }

        public List<string> SupersetColumns
        {
            get { return supersetColumns; }
        }

        internal string DefaultName
        {
            get
            {
                return String.Format(
                    CultureInfo.InvariantCulture,
                    "FK_{0}_{1}",
                    SubsetTableName,
                    SupersetTableName);
            }
        }
    }
}
