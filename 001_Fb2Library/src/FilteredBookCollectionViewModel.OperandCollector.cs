/*
 * Gathers the distinct property names a DevExpress criteria tree refers to by walking it as a
 * visitor. Collect uses a fresh collector on each call and returns its name set.
 */
using System.Collections.Generic;
using DevExpress.Data.Filtering;

public sealed partial class FilteredBookCollectionViewModel
{
    private sealed partial class CriteriaOperandCollector
    {
        /// <summary>
        /// Gives the names of the properties the criteria read.
        /// </summary>
        public static HashSet<string> Collect(CriteriaOperator criteria)
        {
            var collector = new CriteriaOperandCollector();
            collector.VisitOperand(criteria);
            return collector.names;
        }

        private void VisitOperand(CriteriaOperator operand)
        {
            // A null operand adds nothing and ends this branch of the walk.
            if (ReferenceEquals(operand, null))
                return;
            var property = operand as OperandProperty;
            if (!ReferenceEquals(property, null))
            {
                // The set keeps each name once, and a property operand has no inner operands to
                // visit.
                names.Add(property.PropertyName);
                return;
            }
            operand.Accept(this);
        }
    }
}
