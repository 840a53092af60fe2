/*
 * Saves a grid splitter's position as the share of space held by the two tracks it resizes, for
 * GridSplitter and ExtendedGridSplitter controls. The resize direction and behavior are resolved
 * from the splitter's settings, and the two rows or columns are found from its grid position.
 * Their rendered sizes are then stored as Left and Right fractions of their sum. For an
 * ExtendedGridSplitter a collapsed side counts at its expanded length. The ISizeTarget wrappers
 * let rows and columns share one path.
 */
using System;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using Fb2Library;
using Fb2Library.Services;


[ControlBinding(typeof(GridSplitter), typeof(GridSplitterLayoutElement))]
[Export(typeof(GridSplitterLayoutAdapter))]
[ControlBinding(typeof(ExtendedGridSplitter), typeof(GridSplitterLayoutElement))]
[Export(typeof(ILayoutContolAdapter))]
sealed partial class GridSplitterLayoutAdapter : ILayoutContolAdapter {

	/// <summary>
	/// With CurrentAndNext the earlier track is the splitter's own row or column; otherwise it is
	/// the one before it. The result is null when the splitter sits at index 0. Example: a splitter
	/// in row 2 with PreviousAndNext gives row 1.
	/// </summary>
	private static ISizeTarget GetPreviousTarget(GridSplitter splitter, Grid grid, GridResizeDirection direction) {
		switch(direction) {
			case GridResizeDirection.Rows:
				int row = (int)splitter.GetValue(Grid.RowProperty);
				switch(GetResizeBehavior(splitter, direction)) {
					case GridResizeBehavior.CurrentAndNext:
						return new RowTarget(grid.RowDefinitions[row]);
					case GridResizeBehavior.PreviousAndCurrent:
					case GridResizeBehavior.PreviousAndNext:
						if(row > 0) {
							return new RowTarget(grid.RowDefinitions[row - 1]);
						}
						break;
				}
				break;
			case GridResizeDirection.Columns:
				int column = (int)splitter.GetValue(Grid.ColumnProperty);
				switch(GetResizeBehavior(splitter, direction)) {
					case GridResizeBehavior.CurrentAndNext:
						return new ColumnTarget(grid.ColumnDefinitions[column]);
					case GridResizeBehavior.PreviousAndCurrent:
					case GridResizeBehavior.PreviousAndNext:
						if(column > 0) {
							return new ColumnTarget(grid.ColumnDefinitions[column - 1]);
						}
						break;
				}
				break;
		}
		return null;
	}


	/// <summary>
	/// Mirrors GetPreviousTarget. PreviousAndCurrent gives the splitter's own track, and the other
	/// behaviors give the following track. The result is null when the splitter is in the last
	/// track.
	/// </summary>
	private static ISizeTarget GetNextTarget(GridSplitter splitter, Grid grid, GridResizeDirection direction) {
		switch(direction) {
			case GridResizeDirection.Rows:
				int row = (int)splitter.GetValue(Grid.RowProperty);
				switch(GetResizeBehavior(splitter, direction)) {
					case GridResizeBehavior.PreviousAndCurrent:
						return new RowTarget(grid.RowDefinitions[row]);
					case GridResizeBehavior.CurrentAndNext:
					case GridResizeBehavior.PreviousAndNext:
						if(row < grid.RowDefinitions.Count - 1) {
							return new RowTarget(grid.RowDefinitions[row + 1]);
						}
						break;
				}
				break;
			case GridResizeDirection.Columns:
				int column = (int)splitter.GetValue(Grid.ColumnProperty);
				switch(GetResizeBehavior(splitter, direction)) {
					case GridResizeBehavior.PreviousAndCurrent:
						return new ColumnTarget(grid.ColumnDefinitions[column]);
					case GridResizeBehavior.CurrentAndNext:
					case GridResizeBehavior.PreviousAndNext:
						if(column < grid.ColumnDefinitions.Count - 1) {
							return new ColumnTarget(grid.ColumnDefinitions[column + 1]);
						}
						break;
				}
				break;
		}
		return null;
	}


	private GridResizeDirection GetResizeDirection(GridSplitter splitter) {
		GridResizeDirection direction = splitter.ResizeDirection;
		// Auto is resolved from alignment. A splitter not stretched horizontally resizes columns,
		// and one not stretched vertically resizes rows. One stretched both ways resizes columns
		// when it is no wider than tall, e.g. 5 by 200 gives Columns.
		if(direction == GridResizeDirection.Auto) {
			if(splitter.HorizontalAlignment != HorizontalAlignment.Stretch) {
				direction = GridResizeDirection.Columns;
			} else if(splitter.VerticalAlignment != VerticalAlignment.Stretch) {
				direction = GridResizeDirection.Rows;
			} else if(splitter.ActualWidth <= splitter.ActualHeight) {
				direction = GridResizeDirection.Columns;
			} else {
				direction = GridResizeDirection.Rows;
			}
		}
		return direction;
	}


	private static GridResizeBehavior GetResizeBehavior(GridSplitter splitter, GridResizeDirection direction) {
		GridResizeBehavior behavior = splitter.ResizeBehavior;
		// Under BasedOnAlignment, Left or Top alignment pairs the previous track with the
		// splitter's own. Right or Bottom pairs its own track with the next, and any other
		// alignment pairs the tracks on both sides.
		if(behavior == GridResizeBehavior.BasedOnAlignment) {
			if(direction == GridResizeDirection.Columns) {
				switch(splitter.HorizontalAlignment) {
					case HorizontalAlignment.Left:
						return GridResizeBehavior.PreviousAndCurrent;
					case HorizontalAlignment.Right:
						return GridResizeBehavior.CurrentAndNext;
					default:
						return GridResizeBehavior.PreviousAndNext;
				}
			}
			// Any direction other than Columns reads the vertical alignment; SaveLayout passes a
			// direction already resolved from Auto.
			switch(splitter.VerticalAlignment) {
				case VerticalAlignment.Top:
					return GridResizeBehavior.PreviousAndCurrent;
				case VerticalAlignment.Bottom:
					return GridResizeBehavior.CurrentAndNext;
				default:
					return GridResizeBehavior.PreviousAndNext;
			}
		}
		return behavior;
	}


	/// <summary>
	/// A collapsed side reports ExpandedGridLength instead of its rendered size, and the opposite
	/// side has that length subtracted. Example: with ExpandedGridLength 150 and the next track at
	/// 450, a collapsed previous side saves 150 and 300.
	/// </summary>
	private static double GetExpandedSize(ExtendedGridSplitter splitter, double size, GridSplitterCollapseMode mode) {
		if(!splitter.IsCollapsed) {
			return size;
		}
		if(splitter.CollapseMode == mode) {
			return splitter.ExpandedGridLength;
		}
		return size - splitter.ExpandedGridLength;
	}


	protected void SaveLayout(GridSplitter splitter, GridSplitterLayoutElement layout) {
		// The layout is left untouched when the splitter is not a direct child of a Grid.
		Grid grid = splitter.Parent as Grid;
		if(grid == null) {
			return;
		}
		// An unmeasured grid has no reliable actual sizes, so NaN marks the position as unknown.
		// This return also leaves IsCollapsed unwritten.
		if(!grid.IsMeasureValid || splitter.Visibility != Visibility.Visible) {
			layout.Left = double.NaN;
			layout.Right = double.NaN;
			return;
		}
		GridResizeDirection direction = this.GetResizeDirection(splitter);
		ISizeTarget previous = GetPreviousTarget(splitter, grid, direction);
		ISizeTarget next = GetNextTarget(splitter, grid, direction);
		ExtendedGridSplitter extendedSplitter = splitter as ExtendedGridSplitter;
		if(previous != null && next != null) {
			double previousSize = previous.Value;
			double nextSize = next.Value;
			if(extendedSplitter != null) {
				previousSize = GetExpandedSize(extendedSplitter, previousSize, GridSplitterCollapseMode.Previous);
				nextSize = GetExpandedSize(extendedSplitter, nextSize, GridSplitterCollapseMode.Next);
			}
			// Sizes 150 and 300 give Left 1/3 and Right 2/3. A zero sum stores 0 for both instead
			// of dividing by zero.
			if(previousSize + nextSize > 0d) {
				layout.Left = previousSize / (previousSize + nextSize);
				layout.Right = nextSize / (previousSize + nextSize);
			} else {
				layout.Left = 0d;
				layout.Right = 0d;
			}
		} else {
			layout.Left = double.NaN;
			layout.Right = double.NaN;
		}
		if(extendedSplitter != null) {
			layout.IsCollapsed = extendedSplitter.IsCollapsed;
		}
	}


	/// <summary>
	/// Throws ArgumentException naming whichever argument has the wrong type, then delegates to the
	/// typed overload.
	/// </summary>
	public void SaveLayout(FrameworkElement control, ConfigurationElement layout) {
		GridSplitter gridSplitter = control as GridSplitter;
		if(gridSplitter == null) {
			throw new ArgumentException(string.Empty, "control");
		}
		GridSplitterLayoutElement layoutElement = layout as GridSplitterLayoutElement;
		if(layoutElement == null) {
			throw new ArgumentException(string.Empty, "layout");
		}
		this.SaveLayout(gridSplitter, layoutElement);
	}


	/// <summary>
	/// Makes the same type checks as SaveLayout before delegating to the typed ApplyLayout
	/// overload.
	/// </summary>
	public void ApplyLayout(FrameworkElement control, ConfigurationElement layout) {
		GridSplitter gridSplitter = control as GridSplitter;
		if(gridSplitter == null) {
			throw new ArgumentException(string.Empty, "control");
		}
		GridSplitterLayoutElement layoutElement = layout as GridSplitterLayoutElement;
		if(layoutElement == null) {
			throw new ArgumentException(string.Empty, "layout");
		}
		this.ApplyLayout(gridSplitter, layoutElement);
	}


	/// <summary>
	/// Returns the element unchanged.
	/// </summary>
	public ConfigurationElement ConvertLayout(ConfigurationElement configurationElement) {
		return configurationElement;
	}


	private sealed class ColumnTarget : ISizeTarget {
		private readonly ColumnDefinition _column;

		public ColumnTarget(ColumnDefinition column) {
			_column = column;
		}

		/// <summary>
		/// Reads the rendered width but writes a star width, so fractions written back act as
		/// proportional shares of the space.
		/// </summary>
		public double Value {
			get {
				return _column.ActualWidth;
			}
			set {
				_column.Width = new GridLength(value, GridUnitType.Star);
			}
		}
	}


	private sealed class RowTarget : ISizeTarget {
		private readonly RowDefinition _row;

		public RowTarget(RowDefinition row) {
			_row = row;
		}

		public double Value {
			get {
				return _row.ActualHeight;
			}
			set {
				_row.Height = new GridLength(value, GridUnitType.Star);
			}
		}
	}


	/// <summary>
	/// Lets the save logic read and set a row or column size without knowing which it is.
	/// </summary>
	private interface ISizeTarget {
		double Value {
			get;
			set;
		}
	}
}
