/*
 * Lists the clause operators offered for this clause node, filtered by the data type of its first
 * operand column.
 */
namespace Fb2Library.FilterControl
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq.Expressions;

	using DevExpress.Data.Filtering;
	using DevExpress.Data.Filtering.Helpers;

	using Expression = System.Linq.Expressions.Expression;

	internal partial class ClauseNode : FilterNode, IClauseNode
	{
		/// <summary>
		/// Yields, lazily and in Enum.GetValues order, a pair of each ClauseType that
		/// IsClauseAllowed accepts and its display text. When FirstOperandColumn is null it yields
		/// nothing.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
		public IEnumerable GetAvailableClauseTypes()
		{
			var firstColumns = FirstOperandColumn;

			if ( firstColumns != null )
			{
				foreach ( ClauseType itemKey in Enum.GetValues( typeof( ClauseType ) ) )
				{
					if ( !IsClauseAllowed( itemKey, firstColumns.DataType ) )
					{
						continue;
					}

					yield return new KeyValuePair<ClauseType, string>( itemKey, GetClauseTypeToStringCorrespondance( itemKey ) );
				}
			}
		}
	}
}
