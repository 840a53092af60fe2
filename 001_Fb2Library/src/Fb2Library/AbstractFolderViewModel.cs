using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace Fb2Library
{
	/// <summary>
	/// A node of the library browser's folder tree: its title and image, its place in the tree
	/// (Parent, FindChild by name, which the breadcrumb path is made of) and the tree's expanded and
	/// selected state.
	/// </summary>
	public abstract class AbstractFolderViewModel : INotifyPropertyChanged
	{
		private string title;
		private bool isExpanded;
		private bool isSelected;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The name used in paths; it doesn't change with the display language.
		/// </summary>
		public abstract string Name { get; }

		public abstract bool IsCollapsible { get; }

		public abstract AbstractFolderViewModel FindChild(string name);

		public string Title
		{
			get { return title; }
			set
			{
				if (title != value)
				{
					title = value;
					OnTitleChanged();
					NotifyPropertyChanged("Title");
				}
			}
		}

		public AbstractFolderViewModel Parent { get; set; }

		/// <summary>
		/// The resource class whose strings the titles of this node come from.
		/// </summary>
		public Type ResourceType { get; set; }

		public string ImageSource { get; set; }

		public bool IsExpanded
		{
			get { return isExpanded; }
			set { if (isExpanded != value) { isExpanded = value; NotifyPropertyChanged("IsExpanded"); } }
		}

		public bool IsSelected
		{
			get { return isSelected; }
			set { if (isSelected != value) { isSelected = value; NotifyPropertyChanged("IsSelected"); } }
		}

		public virtual bool IsSelectable
		{
			get { return true; }
		}

		/// <summary>
		/// Whether the folder's list shows the books whose files are missing.
		/// </summary>
		public virtual bool ShowHiddenItems
		{
			get { return false; }
		}

		public virtual ContextMenu ContextMenu
		{
			get { return null; }
		}

		protected virtual void OnTitleChanged()
		{
		}

		[NotifyProperty]
		[Localizable(false)]
		protected void NotifyPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
