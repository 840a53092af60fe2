/*
 * Holds the display state for a piece of content as dependency properties: a corner radius and
 * three flags for pressed, checked and mouse-over looks, all unset by default. The class has no
 * logic of its own, so its appearance comes from the style found through its default style key.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Fb2Library.Controls
{
    /// <summary>
    /// Lets child content written inside the element in XAML go into Content.
    /// </summary>
    [System.Windows.Markup.ContentProperty("Content")]
    public class RibbonChrome : ContentControl
    {
        /// <summary>
        /// The default radius of zero gives square corners until a value is set.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(RibbonChrome),
                new UIPropertyMetadata(new CornerRadius(0)));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// These flags are stored values only; nothing here derives them from real input, so users
        /// must set or bind them.
        /// </summary>
        public static readonly DependencyProperty RenderPressedProperty =
            DependencyProperty.Register("RenderPressed", typeof(bool), typeof(RibbonChrome),
                new UIPropertyMetadata(false));

        public bool RenderPressed
        {
            get { return (bool)GetValue(RenderPressedProperty); }
            set { SetValue(RenderPressedProperty, value); }
        }


        public static readonly DependencyProperty RenderCheckedProperty =
            DependencyProperty.Register("RenderChecked", typeof(bool), typeof(RibbonChrome),
                new UIPropertyMetadata(false));

        public bool RenderChecked
        {
            get { return (bool)GetValue(RenderCheckedProperty); }
            set { SetValue(RenderCheckedProperty, value); }
        }

        public static readonly DependencyProperty RenderMouseOverProperty =
            DependencyProperty.Register("RenderMouseOver", typeof(bool), typeof(RibbonChrome),
                new UIPropertyMetadata(false));

        public bool RenderMouseOver
        {
            get { return (bool)GetValue(RenderMouseOverProperty); }
            set { SetValue(RenderMouseOverProperty, value); }
        }

        static RibbonChrome()
        {
            // Keys the default style to this type, so a style defined for RibbonChrome applies
            // instead of the ContentControl one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonChrome), new FrameworkPropertyMetadata(typeof(RibbonChrome)));
        }
    }
}
