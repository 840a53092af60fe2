/*
 * Adds a collapsed state to a grid splitter. Setting IsCollapsed shrinks the column or row beside
 * it to zero and remembers its size; clearing it restores that size. CollapseMode picks the
 * previous or next side, or none. The change handler resizes first, then raises
 * IsCollapsedChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Fb2Library
{
	/// <summary>
	/// Which side of the splitter collapses.
	/// </summary>
	public enum GridSplitterCollapseMode
	{
		None,
		Previous,
		Next
	}

	/// <summary>
	/// A grid splitter that can collapse the column (or row) on one side to nothing and bring it
	/// back at the size it had (the sidebar toggle).
	/// </summary>
	public class ExtendedGridSplitter : GridSplitter
	{
		public static readonly DependencyProperty IsCollapsedProperty =
			DependencyProperty.Register("IsCollapsed", typeof(bool), typeof(ExtendedGridSplitter), new FrameworkPropertyMetadata(false, OnIsCollapsedChanged));

		public static readonly DependencyProperty CollapseModeProperty =
			DependencyProperty.Register("CollapseMode", typeof(GridSplitterCollapseMode), typeof(ExtendedGridSplitter), new FrameworkPropertyMetadata(GridSplitterCollapseMode.Previous));

		/// <summary>
		/// Holds the actual width or height read at the last collapse. It is zero until then, so
		/// expanding before any collapse sets the side to zero.
		/// </summary>
		private double expandedGridLength;

		public event EventHandler IsCollapsedChanged;

		public bool IsCollapsed
		{
			get { return (bool)GetValue(IsCollapsedProperty); }
			set { SetValue(IsCollapsedProperty, value); }
		}

		public GridSplitterCollapseMode CollapseMode
		{
			get { return (GridSplitterCollapseMode)GetValue(CollapseModeProperty); }
			set { SetValue(CollapseModeProperty, value); }
		}

		/// <summary>
		/// The size the collapsed side had before it collapsed.
		/// </summary>
		public double ExpandedGridLength
		{
			get { return expandedGridLength; }
		}

		private static void OnIsCollapsedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ExtendedGridSplitter splitter = (ExtendedGridSplitter)d;
			splitter.Collapse((bool)e.NewValue);
			// Raised even when Collapse did nothing: no parent grid, mode None, or an index
			// outside the grid.
			EventHandler handler = splitter.IsCollapsedChanged;
			if (handler != null)
			{
				handler(splitter, EventArgs.Empty);
			}
		}

		private void Collapse(bool collapse)
		{
			Grid grid = Parent as Grid;
			if (grid == null || CollapseMode == GridSplitterCollapseMode.None)
			{
				return;
			}
			int offset = CollapseMode == GridSplitterCollapseMode.Previous ? -1 : 1;
			// A splitter that is taller than wide, or square, resizes columns. For example, one 5
			// wide and 400 tall in column 2 with Previous changes column 1; column 0 with Previous
			// gives index -1 and returns.
			if (ActualWidth <= ActualHeight)
			{
				int index = Grid.GetColumn(this) + offset;
				if (index < 0 || index >= grid.ColumnDefinitions.Count) return;
				ColumnDefinition column = grid.ColumnDefinitions[index];
				if (collapse)
				{
					expandedGridLength = column.ActualWidth;
					column.Width = new GridLength(0);
				}
				else
				{
					// Restored as a pixel width, so a star or auto column comes back fixed at the
					// size it had.
					column.Width = new GridLength(expandedGridLength);
				}
			}
			else
			{
				int index = Grid.GetRow(this) + offset;
				if (index < 0 || index >= grid.RowDefinitions.Count) return;
				RowDefinition row = grid.RowDefinitions[index];
				if (collapse)
				{
					expandedGridLength = row.ActualHeight;
					row.Height = new GridLength(0);
				}
				else
				{
					row.Height = new GridLength(expandedGridLength);
				}
			}
		}
	}
}
