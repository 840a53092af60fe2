/*
 * Adds update and delete referential actions to the shared foreign-key table and column data.
 */
namespace Fb2Library.Data.Migrations
{
    public class AddForeignKeyOperation : ForeignKeyOperation
    {
        public ReferentialAction UpdateAction { get; set; }
        public ReferentialAction DeleteAction { get; set; }
    }
}
