/*
 * Base for generators that produce a sequence of migration statements.
 */
using System.Collections.Generic;

namespace Fb2Library.Data.Migrations
{
    public abstract class MigrationGenerator
    {
        public abstract IEnumerable<MigrationStatement> Generate();
    }
}
