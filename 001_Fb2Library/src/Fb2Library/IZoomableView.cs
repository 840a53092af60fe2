/*
 * A view whose zoom can be set or stepped up and down, with events for each ability and level
 * change.
 */
using System;

namespace Fb2Library
{
	public interface IZoomableView
	{
		event EventHandler CanIncreaseZoomChanged;

		event EventHandler CanDecreaseZoomChanged;

		event EventHandler ZoomChanged;

		event EventHandler CanZoomChanged;

		bool CanIncreaseZoom { get; }

		bool CanDecreaseZoom { get; }

		bool CanZoom { get; }

		double Zoom { get; set; }

		void IncreaseZoom();

		void DecreaseZoom();
	}
}
