namespace Fb2Library.Data
{
    /// <summary>
    /// The column whose value is being processed.
    /// </summary>
    public class PropertyProcessingContext
    {
        /// <summary>
        /// The value written for a name the document leaves empty.
        /// </summary>
        public const string UnknownIdentity = "Unknown";

        public PropertyProcessingContext(string columnName)
        {
            ColumnName = columnName;
        }

        public string ColumnName { get; private set; }
    }
}
