using System.Collections.Generic;
using System.Globalization;

namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// Key columns in key order. Without a name set, the key is named after its table.
    /// </summary>
    public class AddPrimaryKeyOperation : MigrationOperation
    {
        private string name;
        private readonly List<string> columns = new List<string>();

        public string TableName { get; set; }

        public string Name
        {
            get { return name ?? string.Format(CultureInfo.InvariantCulture, "PK_{0}", TableName); }
            set { name = value; }
        }

        public List<string> Columns
        {
            get { return columns; }
        }
    }
}
