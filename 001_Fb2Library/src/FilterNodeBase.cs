using DevExpress.Data.Filtering.Helpers;
using System;
using System.ComponentModel;
using System.Windows;

/// <summary>
/// Represents a base class for filter criteria node.
/// </summary
internal abstract class FilterNodeBase : DependencyObject, INode, INotifyPropertyChanged
{
	#region Fields
	
	/// <summary>
	/// ParentNode property storage
	/// </summary
	DevExpress.Data.Filtering.Helpers.IGroupNode parentNode;
	
	/// <summary>
	/// Owner property storage
	/// </summary
	readonly FilterContext owner;
	#endregion
	
	/// <summary>
	/// Initializes a new instance of the FilterNodeBase class.
	/// </summary
	protected FilterNodeBase(FilterContext owner)
	{
		// Every node must belong to a context; the Owner property is never null.
		if ((owner == null))
		{
			throw new System.ArgumentNullException(StringTable.ejy(2004091569));
		}
		this.owner = owner;
	}
	
	/// <summary>
	/// Occurs when property has been changed.
	/// </summary
	public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
	
	/// <summary>
	/// Accepts the node visitor.
	/// </summary
	public abstract object Accept(INodeVisitor visitor);
	
	/// <summary>
	/// Sets parent node in tree.
	/// </summary
	public void SetParentNode(DevExpress.Data.Filtering.Helpers.IGroupNode parent)
	{
		this.parentNode = parent;
		// Notifies bindings on every assignment, even when the parent is unchanged, because no
		// comparison is made.
		RaisePropertyChanged(StringTable.ejy(2004091525));
	}
	
	/// <summary>
	/// Gets parent node or <c>null</c> if this instance doesn't have a parent node.
	/// </summary
	public DevExpress.Data.Filtering.Helpers.IGroupNode ParentNode
	{
		get
		{
			return this.parentNode;
		}
	}
	
	/// <summary>
	/// Gets value representing owner of this instance.
	/// </summary
	internal FilterContext Owner
	{
		get
		{
			return this.owner;
		}
	}
	
	/// <summary>
	/// Gets level of nesting.
	/// </summary
	/// <remarks>
	/// Returns 1 in case if no parent node specified
	/// </remarks
	
	public int Level
	{
		get
		{
			// A root node is level 1, its children level 2, and so on. Each call walks up the
			// tree, so the cost grows with depth.
			if (parentNode == null)
			{
				return 1;
			}
			else
			{
				// Assumes every parent also derives from FilterNodeBase; any other IGroupNode
				// implementation throws InvalidCastException here.
				return ((FilterNodeBase)parentNode).Level + 1;
			}
		}
	}
	
	/// <summary>
	/// Raises PropertyChanged event.
	/// </summary
	protected void RaisePropertyChanged(string propertyName)
	{
		// The handler is copied to a local first, so a subscriber removed on another thread
		// between the check and the call does not cause a null dereference.
		PropertyChangedEventHandler tmp = PropertyChanged;
		if ((tmp != null))
		{
			tmp(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
	}
}
