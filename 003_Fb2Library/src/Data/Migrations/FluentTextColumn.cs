/*
 * Adds text options to the fluent column builder: collation and character set are written onto the
 * inherited Column, and each setter returns the same builder so calls chain.
 */
using System.ComponentModel;

namespace Fb2Library.Data.Migrations
{
    public class FluentTextColumn : FluentColumn
    {
        /// <summary>
        /// Localizable(false) marks the column name as an identifier rather than text to translate.
        /// </summary>
        public FluentTextColumn([Localizable(false)] string columnName, SqlType columnType) : base(columnName, columnType)
        {
        }

        public FluentTextColumn([Localizable(false)] string columnName, SqlType columnType, int length) : base(columnName, columnType, length)
        {
        }

        public FluentTextColumn Collate([Localizable(false)]string collationName)
        {
            Column.Collate = collationName;
            return this;
        }

        /// <summary>
        /// Overwrites any character set set earlier in the chain, so the last call wins.
        /// </summary>
        public FluentTextColumn CharcterSet([Localizable(false)]string charcterSet)
        {
            Column.CharacterSet = charcterSet;
            return this;
        }

    }
}
