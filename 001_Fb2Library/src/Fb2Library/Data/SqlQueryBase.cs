using BLToolkit.Data.Sql;
using BLToolkit.Mapping;

namespace Fb2Library.Data
{
    /// <summary>
    /// Maps the generated data accessor onto the SqlQuery type, passing that name to the base
    /// accessor.
    /// </summary>
    [Complete]
    public class SqlQueryBase<TSelf> : DataAccessor<TSelf, SqlQuery>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SqlQueryBase{TSelf}"/> class.
        /// </summary>
        protected SqlQueryBase() : base("SqlQuery") { }
    }
}
