// Stand-in for Infragistics' presenter elements (not served here): plain WPF elements that
// Fb2Library styles, finds in the visual tree and reads.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Infragistics.Windows.DataPresenter
{
	public class LabelPresenter : ContentControl
	{
		public Field Field { get; set; }
	}

	public class CellValuePresenter : ContentControl
	{
		public DataRecord Record { get; set; }
	}

	public class DataRecordPresenter : Control
	{
	}

	/// <summary>
	/// A plain panel that keeps the scroll offsets set on it; it arranges nothing.
	/// </summary>
	public class GridViewPanel : Panel, IScrollInfo
	{
		private Vector offset;

		public bool CanHorizontallyScroll { get; set; }
		public bool CanVerticallyScroll { get; set; }
		/// <summary>
		/// Extent and viewport both equal the panel's own size, so a ScrollViewer finds nothing to
		/// scroll.
		/// </summary>
		public double ExtentWidth { get { return ActualWidth; } }
		public double ExtentHeight { get { return ActualHeight; } }
		public double ViewportWidth { get { return ActualWidth; } }
		public double ViewportHeight { get { return ActualHeight; } }
		public double HorizontalOffset { get { return offset.X; } }
		public double VerticalOffset { get { return offset.Y; } }
		public ScrollViewer ScrollOwner { get; set; }

		/// <summary>
		/// Offsets are stored as given, with no clamping and no ScrollOwner notice, so LineUp at 0
		/// leaves -1.
		/// </summary>
		public void SetHorizontalOffset(double value)
		{
			offset.X = value;
		}

		public void SetVerticalOffset(double value)
		{
			offset.Y = value;
		}

		public void LineUp() { SetVerticalOffset(VerticalOffset - 1); }
		public void LineDown() { SetVerticalOffset(VerticalOffset + 1); }
		public void LineLeft() { SetHorizontalOffset(HorizontalOffset - 1); }
		public void LineRight() { SetHorizontalOffset(HorizontalOffset + 1); }
		public void PageUp() { SetVerticalOffset(VerticalOffset - ViewportHeight); }
		public void PageDown() { SetVerticalOffset(VerticalOffset + ViewportHeight); }
		public void PageLeft() { SetHorizontalOffset(HorizontalOffset - ViewportWidth); }
		public void PageRight() { SetHorizontalOffset(HorizontalOffset + ViewportWidth); }
		public void MouseWheelUp() { LineUp(); }
		public void MouseWheelDown() { LineDown(); }
		public void MouseWheelLeft() { LineLeft(); }
		public void MouseWheelRight() { LineRight(); }

		public Rect MakeVisible(Visual visual, Rect rectangle)
		{
			return rectangle;
		}
	}
}
