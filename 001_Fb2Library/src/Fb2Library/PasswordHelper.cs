using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace Fb2Library
{
    /// <summary>
    ///   To secure a password field in XAML using a dependency property.
    /// </summary>
    public static class PasswordHelper
    {
        /// <summary>
        /// <see cref="DependencyProperty"/> field for the password.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        public static readonly DependencyProperty PasswordProperty;

        /// <summary>
        /// <see cref="DependencyProperty"/> field for the attachment property.
        /// </summary>
        public static readonly DependencyProperty AttachProperty;

        /// <summary>
        /// Private <see cref="DependencyProperty"/> field for the update lock.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        private static readonly DependencyProperty IsUpdatingProperty;

        static PasswordHelper()
        {
            // The default is an empty string, never null, so a box that has never been bound reads
            // as empty. The metadata sets no BindsTwoWayByDefault flag, so a binding must ask for
            // TwoWay to receive what the user types.
            PasswordProperty = DependencyProperty.RegisterAttached(
                "Password", 
                typeof(string), 
                typeof(PasswordHelper),
                new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));
            // Setting Attach to true is what subscribes the box to PasswordChanged, letting typed
            // text flow back into Password.
            AttachProperty = DependencyProperty.RegisterAttached(
                "Attach", typeof(bool), typeof(PasswordHelper), new PropertyMetadata(false, Attach));
            // This is a per-box flag marking a write that came from the box itself. It stops the
            // change from being pushed back into the box.
            IsUpdatingProperty =
                DependencyProperty.RegisterAttached("IsUpdating", typeof(bool), typeof(PasswordHelper));
        }

        /// <summary>
        /// Sets the attach property.
        /// </summary>
        /// <param name="dp">
        /// The dependency property.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        /// <summary>
        /// Gets the attach property.
        /// </summary>
        /// <param name="dp">
        /// The dependency property.
        /// </param>
        /// <returns>
        ///   <c>true</c> if true; otherwise <c>false</c>.
        /// </returns>
        public static bool GetAttach(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        /// <summary>
        ///   Gets the password property.
        /// </summary>
        /// <param name="dp">
        /// The dependency property.
        /// </param>
        /// <returns>
        /// The password.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public static string GetPassword(DependencyObject dp)
        {
            return (string) dp.GetValue(PasswordProperty);
        }

        /// <summary>
        /// Sets the password property.
        /// </summary>
        /// <param name="dp">
        /// The dependency property.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        /// <summary>
        ///   Gets the update lock.
        /// </summary>
        /// <param name="dp">
        /// The dependency property.
        /// </param>
        /// <returns>
        ///   <c>true</c> if locked; otherwise <c>false</c>.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1626:SingleLineCommentsMustNotUseDoubleSlashes")]
        // ReSharper disable ConvertClosureToMethodGroup
        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }

        // ReSharper restore ConvertClosureToMethodGroup
        /// <summary>
        /// Sets the update lock.
        /// </summary>
        /// <param name="dp">
        /// The dependency property.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1626:SingleLineCommentsMustNotUseDoubleSlashes")]
        // ReSharper disable ConvertClosureToMethodGroup
        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        /// <summary>
        /// Called when the property of a password box is changed.
        /// </summary>
        /// <param name="sender">
        /// The dependency object.
        /// </param>
        /// <param name="e">
        /// The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.
        /// </param>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters")]
        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;

            // The handler is removed before Password is assigned. Otherwise assigning it would
            // raise PasswordChanged, which writes the same value back into the attached property.
            passwordBox.PasswordChanged -= PasswordChanged;

            // ReSharper disable ConvertIfStatementToBlock
            if (!GetIsUpdating(passwordBox))
            {
                passwordBox.Password = (string)e.NewValue;
            }

            // The handler is added again after every change, even if Attach was never set. Binding
            // Password alone therefore also makes the box report edits. Removing the handler first
            // keeps it from being added twice.
            passwordBox.PasswordChanged += PasswordChanged;
            // ReSharper restore ConvertIfStatementToBlock
        }

        /// <summary>
        /// Called for the attachment of a <see cref="PasswordBox"/>.
        /// </summary>
        /// <param name="sender">
        /// The dependency object.
        /// </param>
        /// <param name="e">
        /// The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.
        /// </param>
        private static void Attach(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;

            if (passwordBox == null)
            {
                return;
            }

            // The old handler is removed and then the new one added according to the old and new
            // values. Toggling Attach on and off therefore never leaves duplicate subscriptions.
            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;
            }

            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        /// <summary>
        /// Called when the password is changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs"/> instance containing the event data.
        /// </param>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters")]
        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;

            // The order matters. The flag is raised before the push and cleared after it, so
            // OnPasswordPropertyChanged sees the flag set and leaves the box's text alone.
            // Clearing it lets later changes from the binding side reach the box again.
            SetIsUpdating(passwordBox, true);
            SetPassword(passwordBox, passwordBox.Password);
            SetIsUpdating(passwordBox, false);
        }
    }
}
