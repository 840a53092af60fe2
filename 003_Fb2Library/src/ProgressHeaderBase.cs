using System.ComponentModel;

namespace Fb2Library
{
	/// <summary>
	/// A header given to ITaskToken.BeginTask. The sub-task becomes its Entity, so a header can
	/// follow the sub-task's progress between AttachSource and DetachSource.
	/// </summary>
	public abstract class ProgressHeaderBase : INotifyPropertyChanged
	{
		private object entity;

		public event PropertyChangedEventHandler PropertyChanged;

		public object Entity
		{
			get { return entity; }
			set
			{
				if (entity != null)
					DetachSource();
				entity = value;
				if (entity != null)
					AttachSource();
				RaisePropertyChanged("Entity");
			}
		}

		protected virtual void AttachSource()
		{
		}

		protected virtual void DetachSource()
		{
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
