/*
 * Keeps this menu's drag-to-resize within the work area of the monitor it appears on.
 * OnApplyTemplate hooks the template's resize thumb and finds the items presenter. OnOpened caches
 * that monitor's work area and the root of the presenter's tree as target. Each drag delta
 * measures target on screen, trims the change so no edge crosses the work area, and writes
 * explicit Width and Height onto the presenter. OnResizeDelta uses target without a null check, so
 * it relies on OnOpened having run first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace Fb2Library
{
	/// <summary>
	/// Context menu whose resizing is kept within the work area of the nearest monitor
	/// </summary>
	public sealed class LabelPresenterContextMenu : Fluent.ContextMenu
	{
		#region context menu

		/// <summary>
		/// ListView items are used directly as containers instead of being wrapped in a generated
		/// item container.
		/// </summary>
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			if (item is ListView)
				return true;
			return base.IsItemItsOwnContainerOverride(item);
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// find resize thumb
			Thumb resizeThumb = GetTemplateChild("ResizeThumb") as Thumb;
			if (resizeThumb != null)
			{
				resizeThumb.DragStarted += new DragStartedEventHandler(OnResizeStarted);
				resizeThumb.DragDelta += new DragDeltaEventHandler(OnResizeDelta);
			}

			// find items presenter
			presenter = GetTemplateChild("ItemsPresenter_") as ItemsPresenter;
		}

		/// <summary>
		/// Passed to MonitorFromRect so that a rectangle touching no monitor still gets the closest
		/// one.
		/// </summary>
		const int MonitorDefaultToNearest = 2;

		ItemsPresenter presenter = null;
		/// <summary>
		/// Screen coordinates, refreshed on every open; Rect.Empty when no presenter was found.
		/// </summary>
		Rect availableRect;
		/// <summary>
		/// Found once, on the first open with a presenter, and kept after that.
		/// </summary>
		UIElement target;
		/// <summary>
		/// When true, horizontal drag amounts are inverted; every open resets it to false.
		/// </summary>
		bool horizontal = false;

		void OnResizeStarted(object sender, DragStartedEventArgs e)
		{
			if (presenter != null)
			{
				// An Auto size reads as NaN, and NaN plus a delta stays NaN, so the size is pinned
				// to real numbers before any delta is added.
				presenter.Width = presenter.ActualWidth;
				presenter.Height = presenter.ActualHeight;
			}
			e.Handled = true;
		}
		#endregion

		#region methods

		/// <summary>
		/// Gets the work area boundaries of the monitor nearest to the menu
		/// </summary>
		/// <returns>Rect</returns>
		Rect GetAvailableRect()
		{
			if (presenter != null)
			{
				// get presenter bounds
				Rect rect = new Rect(
					presenter.PointToScreen(new Point(0, 0)),
					presenter.PointToScreen(new Point(presenter.RenderSize.Width, presenter.RenderSize.Height)));

				// get work area of the nearest monitor
				NativeMethods.NativeRect rcNative = new NativeMethods.NativeRect();
				NativeMethods.NativeRect rcPresenter = NativeMethods.NativeRect.FromRect(rect);
				IntPtr handle = NativeMethods.MonitorFromRect(ref rcPresenter, MonitorDefaultToNearest);

				// With no handle, the default-constructed NativeRect is converted instead.
				if (handle != IntPtr.Zero)
				{
					NativeMethods.NativeWindowInfo mi = new NativeMethods.NativeWindowInfo();
					mi.size = Marshal.SizeOf(typeof(NativeMethods.NativeWindowInfo));
					NativeMethods.GetMonitorInfo(new HandleRef(null, handle), mi);
					rcNative = mi.workArea;
				}
				return rcNative.ToRect();
			}
			return Rect.Empty;
		}

		/// <summary>
		/// Gets DependencyObject parent
		/// </summary>
		/// <param name="child"></param>
		/// <param name="getLogical"></param>
		/// <returns></returns>
		static DependencyObject GetParent(DependencyObject child, bool getLogical)
		{
			// VisualTreeHelper accepts only visuals, so a ContentElement is first walked through
			// its logical parent.
			if (getLogical)
			{
				ContentElement element = child as ContentElement;
				if (element != null)
					return LogicalTreeHelper.GetParent(element);
			}
			return VisualTreeHelper.GetParent(child);
		}

		/// <summary>
		/// Gets the topmost parent
		/// </summary>
		/// <param name="child"></param>
		/// <returns></returns>
		static DependencyObject GetRootParent(DependencyObject child)
		{
			bool getLogical = true;
			while (child != null)
			{
				DependencyObject parent = GetParent(child, getLogical);
				if (parent == null)
					return child;
				child = parent;
				// Only the first step may use the logical tree; every later step climbs the visual
				// tree. The loop returns the topmost ancestor, or null only for a null child.
				getLogical = false;
			}
			return null;
		}

		#endregion

		protected override void OnOpened(RoutedEventArgs e)
		{
			base.OnOpened(e);
			// Recomputed on each open because the menu may open on a different monitor.
			availableRect = GetAvailableRect();
			if (target == null)
			{
				if (presenter != null)
					target = GetRootParent(presenter) as UIElement;
			}
			horizontal = false;
		}

		void OnResizeDelta(object sender, DragDeltaEventArgs e)
		{
			if (presenter != null)
			{
				double vert = e.VerticalChange;
				double horiz = e.HorizontalChange;

				horiz = this.horizontal ? -horiz : horiz;

				Rect rect = new Rect(
						target.PointToScreen(new Point(0, 0)),
						target.PointToScreen(new Point(target.RenderSize.Width, target.RenderSize.Height)));
				
				// check boundings
				bool btm = DoubleComparison.IsGreaterThanOrEqual(rect.Bottom, availableRect.Bottom);
				bool horizLeft = DoubleComparison.IsGreaterThanOrEqual(rect.Right, availableRect.Right);
				bool horizRight = DoubleComparison.IsLessThanOrEqual(rect.Left, availableRect.Left);

				// Example: with a work-area bottom of 1040, a target bottom of 1000 and vert 60,
				// the bottom would pass the limit, so vert becomes 40 and lands exactly on 1040.
				// If the bottom is already at 1040, a positive vert becomes 0, but a negative one
				// can still shrink the menu.
				bool vertbtm = DoubleComparison.IsGreaterThanOrEqual(rect.Bottom + vert, availableRect.Bottom);
				bool horizLeft2 = DoubleComparison.IsGreaterThanOrEqual(rect.Right + horiz, availableRect.Right);
				bool horizRight2 = DoubleComparison.IsLessThanOrEqual(rect.Left - horiz, availableRect.Left);

				// when calc'ed new size close to limit
				if (btm && DoubleComparison.IsGreaterThanOrEqual(vert, 0))
					vert = 0;
				else if (vertbtm)
					vert = availableRect.Bottom - rect.Bottom;
				// when calc'ed new size close to limit
				if (horizLeft && DoubleComparison.IsGreaterThanOrEqual(horiz, 0))
					horiz = 0;
				else if (horizLeft2)
					horiz = availableRect.Right - rect.Right;
				// when calc'ed new size close to limit
				if (horizRight && DoubleComparison.IsGreaterThanOrEqual(horiz, 0))
					horiz = 0;
				else if (horizRight2)
					horiz = rect.Left - availableRect.Left;

				double width = presenter.Width + horiz;
				double height = presenter.Height + vert;

				// A zero minimum size means any non-negative width or height is applied, and a
				// negative one is skipped.
				SetSize(presenter, new Size(0, 0), true, true, width, height);
			}
		}

		/// <summary>
		/// Width and height are each set only when their flag is true and the value is non-negative
		/// and not below frameworkElementSize. The result is true only when the width was set.
		/// </summary>
		static bool SetSize(FrameworkElement frameworkElement, Size frameworkElementSize, bool isWidthMeasurementsComplete, bool isHeightMeasurementsComplete, double currentMeasuredWidth, double currentMeasuredHeight)
		{
			bool measurementsCompleted = false;

			// Check for null.
			if (frameworkElement != null)
			{
				if (isWidthMeasurementsComplete &&
					DoubleComparison.IsGreaterThanOrEqual(currentMeasuredWidth, 0.0) &&
					DoubleComparison.IsLessThanOrEqual(frameworkElementSize.Width, currentMeasuredWidth))
				{
					frameworkElement.Width = currentMeasuredWidth;
					measurementsCompleted = true;
				}
				#region Height
				if (isHeightMeasurementsComplete &&
					DoubleComparison.IsGreaterThanOrEqual(currentMeasuredHeight, 0.0) &&
					DoubleComparison.IsLessThanOrEqual(frameworkElementSize.Height, currentMeasuredHeight))
				{
					frameworkElement.Height = currentMeasuredHeight;
				}
				#endregion
			}
			return measurementsCompleted;
		}
	}
}
