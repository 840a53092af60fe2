namespace Fb2Library
{
    /// <summary>
    /// The kind of value a filter column holds; it decides which comparisons the filter editor offers.
    /// </summary>
    public enum FilterColumnDataType
    {
        String,
        Numeric,
        DateTime,
        Boolean,
        Collection
    }
}
