/*
 * Draws a scrolling bookshelf backdrop as a stack of rows, each ItemHeight tall. Every row has a
 * Background-filled band on top and an image strip at the bottom: LeftImage and RightImage in
 * fixed 50-unit end columns, and a slice of CenterImage across the middle. VerticalOffset and
 * ExtentHeight pick which rows show and shift them so the first row can be partly scrolled off the
 * top. Each property is registered with AffectsRender, so setting any of them reruns OnRender.
 */
using System;
using System.Windows.Media;
using System.Windows;

namespace Fb2Library
{
	public class BookShelfBackground : FrameworkElement
	{
		public static readonly DependencyProperty LeftImageProperty = DependencyProperty.Register("LeftImage", typeof(ImageSource), typeof(BookShelfBackground), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty CenterImageProperty = DependencyProperty.Register("CenterImage", typeof(ImageSource), typeof(BookShelfBackground), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty RightImageProperty = DependencyProperty.Register("RightImage", typeof(ImageSource), typeof(BookShelfBackground), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// ItemHeight is the row pitch, with a default of 200. VerticalOffset is the scroll
		/// position and ExtentHeight the total scrollable height, both in the same units.
		/// </summary>
		public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register("ItemHeight", typeof(double), typeof(BookShelfBackground), new FrameworkPropertyMetadata(200.0, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(BookShelfBackground), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty ExtentHeightProperty = DependencyProperty.Register("ExtentHeight", typeof(double), typeof(BookShelfBackground), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(BookShelfBackground), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

		public ImageSource LeftImage {
			get { return (ImageSource)this.GetValue(LeftImageProperty); }
			set { this.SetValue(LeftImageProperty, value); }
		}

		public ImageSource CenterImage {
			get { return (ImageSource)this.GetValue(CenterImageProperty); }
			set { this.SetValue(CenterImageProperty, value); }
		}

		public ImageSource RightImage {
			get { return (ImageSource)this.GetValue(RightImageProperty); }
			set { this.SetValue(RightImageProperty, value); }

		}
		public double ItemHeight {
			get { return (double)this.GetValue(ItemHeightProperty); }
			set { this.SetValue(ItemHeightProperty, value); }
		}

		public double VerticalOffset {
			get { return (double)this.GetValue(VerticalOffsetProperty); }
			set { this.SetValue(VerticalOffsetProperty, value); }
		}

		public double ExtentHeight {
			get { return (double)this.GetValue(ExtentHeightProperty); }
			set { this.SetValue(ExtentHeightProperty, value); }
		}

		public Brush Background {
			get { return (Brush)this.GetValue(BackgroundProperty); }
			set { this.SetValue(BackgroundProperty, value); }
		}

		protected override void OnRender(DrawingContext dc) {
			// A null CenterImage gives a strip of zero height, so Background fills the whole row.
			var centerImageHeight = CenterImage != null ? CenterImage.Height : 0.0;
			var yStep = ItemHeight;
			// Example: ItemHeight 200, ExtentHeight 1000, VerticalOffset 450 and a rendered height
			// of 500 give itemCount 5, firstRow 2, visibleRowCount 3 and partialRowY 50.
			var itemCount = yStep>0 ? (int)Math.Ceiling(ExtentHeight / yStep) : 0;
			var firstRow = yStep>0 ? (int)Math.Floor(VerticalOffset / yStep) : 0;
			var visibleRowCount = yStep>0 ? (int)Math.Ceiling(this.RenderSize.Height / yStep) : 0;
			var partialRowY = (int)(VerticalOffset % yStep);

			// This is the height of the top band above the strip. For example, a 200 row and a 40
			// strip leave 160.
			var backgroundImageHeight = yStep - centerImageHeight;
			var g1 = Background;

			var g2 = new ImageBrush();
			g2.ImageSource = CenterImage;
			g2.ViewboxUnits = BrushMappingMode.Absolute;
			// The absolute Viewbox takes a region 50 units wide and as tall as the image. With the
			// brush's default Fill stretch, that slice is stretched across the whole middle strip.
			g2.Viewbox = new Rect(0, 0, 50, centerImageHeight);
			g2.Freeze();

			// Rows start at negative y or run past the bottom edge, so the clip keeps them inside
			// the element. The Pop call after the loop removes it.
			dc.PushClip(new RectangleGeometry(new Rect(0, 0, this.RenderSize.Width, this.RenderSize.Height)));
			// The extra row covers a partly visible row at the bottom, and the count is capped by
			// the rows left in the extent. In the example this is min(4, 3) = 3 rows, at y of -50,
			// 150 and 350.
			for(int row = 0; row < Math.Min(visibleRowCount + 1, itemCount - firstRow); ++row) {
				double y = row * yStep - partialRowY;
				dc.DrawRectangle(g1, null, new Rect(0, y, 50, backgroundImageHeight));
				dc.DrawImage(LeftImage, new Rect(0, y + backgroundImageHeight, 50, centerImageHeight));

				// The middle width excludes both 50-unit end columns and is clamped at zero when
				// the element is narrower than 100.
				dc.DrawRectangle(g1, null, new Rect(50, y, Math.Max(0, this.RenderSize.Width - 100), backgroundImageHeight));
				dc.DrawRectangle(g2, null, new Rect(50, y + backgroundImageHeight, Math.Max(0, this.RenderSize.Width - 100), centerImageHeight));

				dc.DrawRectangle(g1, null, new Rect(this.RenderSize.Width - 50, y, 50, backgroundImageHeight));
				dc.DrawImage(RightImage, new Rect(this.RenderSize.Width - 50, y + backgroundImageHeight, 50, centerImageHeight));
			}
			dc.Pop();
		}
	}
}
