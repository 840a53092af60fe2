/*
 * Connects a password box and a server-name combo box to a view model built from the settings
 * object in DataContext. A DataContext change creates the view model and stores it in the
 * ViewModel dependency property. That property's change callback moves weak PropertyChanged
 * listening from the old model to the new one and copies the password into the box. The password
 * flows both ways: box edits write PlainTextPassword and model changes write the box. A shared
 * counter marks each write so the echo event from the other side is ignored. The server list
 * binding is attached lazily, the first time the drop-down opens.
 */
namespace Fb2Library.SqlServer.ConnectionProvider {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Data.SqlClient;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows;
    using System.ComponentModel;

    /// <summary>
    /// Interaction logic for ConnectToSqlServerView.xaml
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1121:UseBuiltInTypeAlias", Justification = "Reviewed. Suppression is OK here.")]
    public partial class ConnectToSqlServerView : UserControl, IWeakEventListener {
        /// <summary>
        /// Defaults to null; every assignment goes through OnViewModelProprtyChanged, which rewires
        /// listeners and pushes the password.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(SqlServerConnectionSettingsViewModel), typeof(ConnectToSqlServerView), new PropertyMetadata(null, OnViewModelProprtyChanged));
        /// <summary>
        /// One counter is shared by both password directions, so whichever side starts a write
        /// suppresses the other side's reaction to it.
        /// </summary>
        private readonly SimpleMonitor monitor = new SimpleMonitor();

        public ConnectToSqlServerView() {
            this.InitializeComponent();
            this.DataContextChanged += this.OnDataContextChanged;
        }

        public SqlServerConnectionSettingsViewModel ViewModel {
            get { return (SqlServerConnectionSettingsViewModel)this.GetValue(ViewModelProperty); }
            set { this.SetValue(ViewModelProperty, value); }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // Any DataContext that is not a SqlServerConnectionSettings, including null, leaves
            // the view with a null ViewModel.
            SqlServerConnectionSettings settings = e.NewValue as SqlServerConnectionSettings;
            if (settings != null) {
                this.ViewModel = new SqlServerConnectionSettingsViewModel(settings);
            } else {
                this.ViewModel = null;
            }

            // Need to clear binding - otherwise it'll override this.ViewModel assignment later
            BindingOperations.ClearBinding(this.cboServerName, ItemsControl.ItemsSourceProperty);
        }

        /// <summary>
        /// Disposing the returned object decrements the same counter that IsBusy reads.
        /// </summary>
        private IDisposable BlockReentrancy() {
            return this.monitor.Enter();
        }

        private static void OnViewModelProprtyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ConnectToSqlServerView control = d as ConnectToSqlServerView;
            if (control != null) {
                control.OnViewModelChanged((SqlServerConnectionSettingsViewModel)e.OldValue, (SqlServerConnectionSettingsViewModel)e.NewValue);
            }
        }

        private void OnViewModelChanged(SqlServerConnectionSettingsViewModel oldValue, SqlServerConnectionSettingsViewModel newValue) {
            if (oldValue != null) {
                // An empty property name subscribes to, and unsubscribes from, all property
                // changes of the model.
                PropertyChangedEventManager.RemoveListener(oldValue, this, string.Empty);
            }

            if (newValue != null) {
                PropertyChangedEventManager.AddListener(newValue, this, string.Empty);
                // Setting the box inside the monitor makes OnPasswordChanged return early instead
                // of writing the same text back to the model.
                using (this.monitor.Enter()) {
                    // ViewModel already holds newValue here because the callback runs after the
                    // property value is stored.
                    this.passwordBox.Password = this.ViewModel.PlainTextPassword;
                }
            }
        }

        private void ServerName_OnDropDownOpened(object sender, EventArgs e) {
            if (this.ViewModel != null) {
                BindingExpression serverNameDataSourcesBinding = BindingOperations.GetBindingExpression(this.cboServerName, ItemsControl.ItemsSourceProperty);
                // The binding is created only once per view model; OnDataContextChanged clears it,
                // so the next drop-down opening binds to the new model's DataSources.
                if (serverNameDataSourcesBinding == null) {
                    this.cboServerName.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("DataSources") { Source = this.ViewModel });
                }
            }
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {
            if (managerType == typeof(PropertyChangedEventManager)) {
                PropertyChangedEventArgs propertyChangedEventArgs = (PropertyChangedEventArgs)e;
                switch (propertyChangedEventArgs.PropertyName) {
                    case "PlainTextPassword":
                        // The counter is busy when the change came from OnPasswordChanged, so the
                        // box is not rewritten with the text it just supplied.
                        if (!this.monitor.IsBusy) {
                            using (this.monitor.Enter()) {
                                this.passwordBox.Password = this.ViewModel.PlainTextPassword;
                            }
                        }

                        break;
                }
            }

            // Returns true for every event, including other managers and other property names.
            return true;
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e) {
            // The counter is busy while the box is being filled from the model, so that change is
            // not echoed back.
            if (this.monitor.IsBusy) {
                return;
            }

            if (this.ViewModel != null) {
                using (this.monitor.Enter()) {
                    this.ViewModel.PlainTextPassword = this.passwordBox.Password;
                }
            }
        }

        /// <summary>
        /// A nesting counter: each Enter increments and returns the same instance, and each Dispose
        /// decrements. Two nested using blocks therefore keep IsBusy true until both have ended.
        /// </summary>
        private sealed class SimpleMonitor : IDisposable {
            private int busyCount;

            public void Dispose() {
                this.busyCount--;
            }

            public IDisposable Enter() {
                this.busyCount++;
                return this;
            }

            public bool IsBusy {
                get { return this.busyCount > 0; }
            }
        }
    }
}
