namespace Fb2Library.Options
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using Fb2Library.Config;
    /// <summary>
    /// Interaction logic for http proxy server settings editor
    /// </summary>
    public sealed partial class ProxySettingsEditor : UserControl
    {
        private readonly Dictionary<ProxyServerSettings, string> _proxyModesMap;
        private static readonly DependencyProperty PasswordProperty;

        static ProxySettingsEditor()
        {
            // If the field is not found, PasswordProperty stays null and OnInitialized skips the
            // reset.
            FieldInfo fieldInfo = typeof(NavigationService).GetField("PasswordProperty", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.GetField);
            if (fieldInfo != null)
            {
                PasswordProperty = fieldInfo.GetValue(null) as DependencyProperty;
            }
        }

        #region Overrides
        /// <summary>
        /// Raises the Initialized event. This method is invoked whenever IsInitialized is set to true internally.
        /// </summary>
        /// <param name="e">The RoutedEventArgs that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // NavigationService stores PasswordProperty as a private field; reset its value on the password box
            if (PasswordProperty != null)
            {
                // Runs after base.OnInitialized. By then the XAML has assigned passwordBox.
                this.passwordBox.SetValue(PasswordProperty, null);
            }
        }
        #endregion
        
        #region Public properties
        /// <summary>
        /// Gets the collection of Proxy resolving modes
        /// </summary>
        public IEnumerable ProxyModes
        {
            get
            {
                // We want to be sure that modes would be sorted as we want
                // And we don't want to change Key-Value map each time we add/remove/edit modes
                // So we should sort modes here
                return this._proxyModesMap.AsEnumerable().OrderBy(p => p.Key);
            }
        }
        #endregion
    }
}
