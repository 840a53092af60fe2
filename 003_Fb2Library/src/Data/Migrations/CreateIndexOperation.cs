/*
 * An index-creation operation that also records whether the index must be unique.
 */
namespace Fb2Library.Data.Migrations
{
    public class CreateIndexOperation : IndexOperation
    {
        public bool IsUnique { get; set; }
    }
}
