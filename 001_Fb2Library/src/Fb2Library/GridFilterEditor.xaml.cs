/*
 * Adds two routed commands to the filter editor, each taking a tree node as its parameter. Adding
 * appends a BeginsWith clause, on the first filter column with an empty value, to a group.
 * Removing deletes a clause, or deletes the clause's whole group when the clause is that group's
 * first child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Fb2Library.FilterControl;

using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using System.Windows.Controls;

namespace Fb2Library
{
	public partial class GridFilterEditor : FilterEditorBase
	{
		public static RoutedUICommand AddFilterCriteriaCommand = new RoutedUICommand(String.Empty, "AddFilterCriteriaCommand", typeof(GridFilterEditor));
		public static RoutedUICommand RemoveFilterCriteriaCommand = new RoutedUICommand(String.Empty, "RemoveFilterCriteriaCommand", typeof(GridFilterEditor));

		void AddFilterCriteria(object sender, ExecutedRoutedEventArgs e)
		{
			var node = e.Parameter as GroupNode;

			if (node != null && this.FilterColumns != null)
			{
				// Nothing is added when there are no columns.
				FilterColumn firstCol = this.FilterColumns.FirstOrDefault();
				if (firstCol != null)
				{
					// Create wraps the empty OperandValue in a ClauseOperandValue.
					IClauseNode clause = this.Create(ClauseType.BeginsWith, new OperandProperty(firstCol.PropertyName), new OperandValue[] { new OperandValue() });
					clause.SetParentNode(node);
					node.SubNodes.Add(clause);
				}
			}
		}

		private void RemoveFilterCriteria(object sender, ExecutedRoutedEventArgs e)
		{
			var node = e.Parameter as ClauseNode;
			if (node != null)
			{
				var parent = node.ParentNode as GroupNode;
				if (parent != null)
				{
					// A clause after the first is simply removed. If the first clause belongs to a
					// group nested in another group, the whole group goes. In the root group it is
					// only the clause that is removed.
					if (parent.FirstChild != node)
					{
						parent.SubNodes.Remove(node);
					}
					else
					{
						var parentParent = parent.ParentNode as GroupNode;
						if (parentParent != null)
						{
							parentParent.SubNodes.Remove(parent);
						}
						else
						{
							parent.SubNodes.Remove(node);
						}
					}
				}
			}
		}
    }
}
