/*
 * Exposes the provider's network status and which of the go-online and go-offline menu items to
 * show. Every property is computed from the provider on read and nothing is cached, so the view
 * model raises no notifications on its own. RefreshMenuItems raises three string-table property
 * names and must be called after the status changes so bindings read them again.
 */
using System;
using System.ComponentModel;
using Fb2Library.Providers;

namespace Fb2Library
{
	public sealed class NetworkStatusViewModel : INotifyPropertyChanged
	{
		private readonly INetworkStatusProvider networkStatusProvider;

		internal NetworkStatusViewModel(INetworkStatusProvider networkStatusProvider)
		{
			if (networkStatusProvider == null)
			{
				throw new ArgumentNullException(StringTable.ejy(2004215096));
			}
			this.networkStatusProvider = networkStatusProvider;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyProperty]
		private void NotifyPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public NetworkStatus NetworkStatus
		{
			get
			{
				return this.networkStatusProvider.NetworkStatus;
			}
		}

		public bool IsGoOnlineMenuItemVisible
		{
			get
			{
				// For a status that is neither Offline nor Online, both menu flags are false.
				return this.NetworkStatus == NetworkStatus.Offline;
			}
		}

		public bool IsGoOfflineMenuItemVisible
		{
			get
			{
				return this.NetworkStatus == NetworkStatus.Online;
			}
		}

		public void RefreshMenuItems()
		{
			this.NotifyPropertyChanged(StringTable.ejy(2004121947));
			this.NotifyPropertyChanged(StringTable.ejy(2004129721));
			this.NotifyPropertyChanged(StringTable.ejy(2004129766));
		}
	}
}
