#pragma warning disable 1591

namespace Fb2Library.Views {
    
    
    /// <summary>
    /// RecentItemsTabControl
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public sealed class RecentItemsTabControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        
        #line 3 "..\..\RecentItemsTabControl.xaml"
        internal Fb2Library.Views.RecentItemsTabControl rootControl;
        
        #line default
        #line hidden
        
        
        #line 27 "..\..\RecentItemsTabControl.xaml"
        internal System.Windows.Controls.Label headerLabel;
        
        #line default
        #line hidden
        
        
        #line 30 "..\..\RecentItemsTabControl.xaml"
        internal System.Windows.Controls.ItemsControl recentItemsList;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;

        /// <summary>
        /// Loads the view's XAML when the DataTemplate of its backstage tab's view model (App.xaml) creates it.
        /// </summary>
        public RecentItemsTabControl() {
            this.InitializeComponent();
        }

        private void OnPinToTopClicked(object sender, System.Windows.RoutedEventArgs e) {
			System.Windows.Controls.MenuItem menuItem = (sender as System.Windows.Controls.MenuItem);
            if (menuItem != null)
            {
                if (MainWindowCommands.PinRecentItemCommand.CanExecute(menuItem.CommandParameter))
                {
                    MainWindowCommands.PinRecentItemCommand.Execute(menuItem.CommandParameter);
                }
            }
		}

		private void OnOpenMenuItemClicked(object sender, System.Windows.RoutedEventArgs e) {
			System.Windows.Controls.MenuItem menuItem = (sender as System.Windows.Controls.MenuItem);
			if (menuItem != null)
			{
				Fluent.PopupService.RaiseDismissPopupEventAsync(this, Fluent.DismissPopupMode.Always);
				MainWindowCommands.OpenRecentItemCommand.Execute(menuItem.CommandParameter);
			}
		}

		private void OnUnpinFromTopClicked(object sender, System.Windows.RoutedEventArgs e) {
			System.Windows.Controls.MenuItem menuItem = (sender as System.Windows.Controls.MenuItem);
			if (menuItem != null)
			{
				if (MainWindowCommands.UnpinRecentItemCommand.CanExecute(menuItem.CommandParameter))
				{
					MainWindowCommands.UnpinRecentItemCommand.Execute(menuItem.CommandParameter);
				}
			}
		}

		private void OnDeleteFromListClicked(object sender, System.Windows.RoutedEventArgs e) {
			System.Windows.Controls.MenuItem menuItem = (sender as System.Windows.Controls.MenuItem);
            if (menuItem != null)
            {
                if (MainWindowCommands.RemoveFromRecentListCommand.CanExecute(menuItem.CommandParameter))
                {
                    MainWindowCommands.RemoveFromRecentListCommand.Execute(menuItem.CommandParameter);
                }
            }
		}

		/// <summary>
		/// InitializeComponent
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(@"/Fb2Library;component/RecentItemsTabControl.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\RecentItemsTabControl.xaml"
            System.Windows.Application.LoadComponent((object)this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 3 "..\..\RecentItemsTabControl.xaml"
            this.rootControl = ((Fb2Library.Views.RecentItemsTabControl)(target));
            
            #line default
            #line hidden
            return;
            case 8:
            this.headerLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 9:
            this.recentItemsList = ((System.Windows.Controls.ItemsControl)(target));
            return;
            }
            this._contentLoaded = true;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 2:
            
            #line 10 "..\..\RecentItemsTabControl.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnOpenMenuItemClicked);
            
            #line default
            #line hidden
            break;
            case 3:
            
            #line 11 "..\..\RecentItemsTabControl.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnUnpinFromTopClicked);
            
            #line default
            #line hidden
            break;
            case 4:
            
            #line 12 "..\..\RecentItemsTabControl.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnDeleteFromListClicked);
            
            #line default
            #line hidden
            break;
            case 5:
            
            #line 18 "..\..\RecentItemsTabControl.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnOpenMenuItemClicked);
            
            #line default
            #line hidden
            break;
            case 6:
            
            #line 19 "..\..\RecentItemsTabControl.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnPinToTopClicked);
            
            #line default
            #line hidden
            break;
            case 7:
            
            #line 20 "..\..\RecentItemsTabControl.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnDeleteFromListClicked);
            
            #line default
            #line hidden
            break;
            }
        }
    }
}

#pragma warning restore 1591
