/*
 * A toggle button that carries a ButtonType value, stored as a WPF dependency property so that
 * styles, bindings and triggers can set or read it.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Fb2Library
{
    public class ABCButton : ToggleButton
    {
        /// <summary>
        /// Buttons whose ButtonType has not been set read None, the default given in the metadata.
        /// </summary>
        public static readonly DependencyProperty ButtonTypeProperty = DependencyProperty.Register("ButtonType", typeof(ButtonType), typeof(ABCButton), new FrameworkPropertyMetadata(Fb2Library.ButtonType.None));

        public ButtonType ButtonType
        {
            get { return (ButtonType)GetValue(ButtonTypeProperty); }
            set { SetValue(ButtonTypeProperty, value); }
        }
    }
}
