namespace Fb2Library
{
    using DevExpress.Data.Filtering;

    /// <summary>
    /// A page whose items can be narrowed by criteria, such as the ones the filter box writes.
    /// </summary>
    public interface IFilteredView
    {
        CriteriaOperator Filter { get; set; }
    }
}
