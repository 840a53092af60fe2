/*
 * Lists the group operators a group node offers, each paired with its display text.
 */
namespace Fb2Library.FilterControl
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.Diagnostics.CodeAnalysis;

	using DevExpress.Data.Filtering;
	using DevExpress.Data.Filtering.Helpers;

	using Expression = System.Linq.Expressions.Expression;

	internal sealed partial class GroupNode : FilterNode, IGroupNode
	{
		/// <summary>
		/// Yields one pair per entry of _typesAOG, in that order, with the text coming from
		/// GroupTypeToString. The sequence is rebuilt on every enumeration.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
		public IEnumerable GetAvailableGroupTypes()
		{
			foreach ( GroupType groupType in _typesAOG )
			{
				yield return new KeyValuePair<GroupType, string>( groupType, GroupTypeToString( groupType ) );
			}
		}
	}
}
