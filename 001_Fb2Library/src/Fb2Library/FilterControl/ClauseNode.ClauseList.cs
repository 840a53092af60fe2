/*
 * Lists the filter operations a clause can offer, as pairs of operation and display text, keeping
 * those that suit the first operand column's data type.
 */
namespace Fb2Library.FilterControl
{
    using System;
    using System.Collections.Generic;
    using DevExpress.Data.Filtering;
    using DevExpress.Data.Filtering.Helpers;

    internal partial class ClauseNode : FilterNodeBase, IClauseNode, INode
    {
        private IEnumerable<object> CreateClauseList()
        {
            var firstOperandColumn = this.FirstOperandColumn;
            if (firstOperandColumn != null)
            {
                // Operations come lazily in the order Enum.GetValues gives; with no first operand
                // column the list is empty.
                foreach (ClauseType clause in Enum.GetValues(typeof(ClauseType)))
                {
                    if (IsSuitableOperation(clause, firstOperandColumn.DataType))
                    {
                        yield return new KeyValuePair<ClauseType, string>(clause, GetOperationText(clause));
                    }
                }
            }
        }
    }
}
