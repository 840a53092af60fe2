using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fb2Library
{
	/// <summary>
	/// The author's photo on the author page, drawn over ImageBackground (the page gives it its tab's background).
	/// </summary>
	public class AuthorInfoImage : Image
	{
		public static readonly DependencyProperty ImageBackgroundProperty = DependencyProperty.Register("ImageBackground", typeof(Brush), typeof(AuthorInfoImage), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

		public Brush ImageBackground
		{
			get { return (Brush)GetValue(ImageBackgroundProperty); }
			set { SetValue(ImageBackgroundProperty, value); }
		}

		protected override void OnRender(DrawingContext dc)
		{
			if (ImageBackground != null)
			{
				dc.DrawRectangle(ImageBackground, null, new Rect(RenderSize));
			}
			base.OnRender(dc);
		}
	}
}
