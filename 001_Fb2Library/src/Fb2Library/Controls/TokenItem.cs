using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Fb2Library.Controls
{
    /// <summary>
    /// One removable token in a TokenizingBox; its DataContext is the selected item it stands for.
    /// </summary>
    public class TokenItem : ContentControl
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="CornerRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(TokenItem),
                new UIPropertyMetadata(new CornerRadius()));

        /// <summary>
        /// Identifies the <see cref="IsReadOnly"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TokenItem),
                new UIPropertyMetadata(false));

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the <see cref="TokenItem"/> class.
        /// </summary>
        static TokenItem()
        {
            // Points the default style lookup at TokenItem so the theme template, including its
            // remove button, is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TokenItem), new FrameworkPropertyMetadata(typeof(TokenItem)));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the CornerRadius used for the border drawn for each token.
        /// </summary>
        public CornerRadius CornerRadius
        {
            // Default is a zero CornerRadius, so tokens have square borders unless a style sets
            // one.
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the the token display can be edited.
        /// </summary>
        /// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
        public bool IsReadOnly
        {
            // TokenizingBox binds this to its own IsReadOnly on every token it creates, so setting
            // it by hand is overwritten by that binding.
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        #endregion

    }
}
