/*
 * Base for view models that raise PropertyChanged by property name; the handler is copied first,
 * so an unsubscribe between the check and the call cannot cause a null call.
 */
using System.ComponentModel;

namespace Fb2Library.ViewModels
{
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		[Localizable(false)]
		[NotifyProperty]
		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

}
