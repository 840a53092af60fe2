using System.Collections.Generic;

namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// One column as a generator writes it. A new column is nullable and has no length, default or
    /// options.
    /// </summary>
    public class ColumnModel
    {
        private readonly string name;
        private readonly SqlType type;
        private readonly List<string> columnOptions = new List<string>();

        public ColumnModel(string name, SqlType type)
        {
            this.name = name;
            this.type = type;
            IsNullable = true;
        }

        public string Name
        {
            get { return name; }
        }

        public SqlType Type
        {
            get { return type; }
        }

        public int? MaxLength { get; set; }
        public int? Precision { get; set; }
        public int? Scale { get; set; }
        public bool IsNullable { get; set; }
        public object DefaultValue { get; set; }
        public string Collate { get; set; }
        public string CharacterSet { get; set; }

        /// <summary>
        /// The type text of a Custom column, written as it is.
        /// </summary>
        public string Sql { get; set; }

        public List<string> ColumnOptions
        {
            get { return columnOptions; }
        }

        public bool HasOptions
        {
            get { return columnOptions.Count > 0; }
        }
    }
}
