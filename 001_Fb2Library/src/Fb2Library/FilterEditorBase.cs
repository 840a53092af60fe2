/*
 * Keeps a FilterCriteria property and a tree of group and clause nodes, shown as the single root
 * of a TreeView, in step in both directions. When the property changes, CriteriaToTreeProcessor
 * rebuilds the tree and a new root replaces the old one. When the root raises NodeType or
 * DisplayText changes, received through weak PropertyChanged events, NodeToCriteriaProcessor
 * writes new criteria back. The shared BusyScope stops that write-back from rebuilding the tree
 * again. The class also creates nodes and looks up columns by property name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Fb2Library.FilterControl;

using DevExpress.Data.Filtering;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data.Filtering.Helpers;

namespace Fb2Library
{

	public class FilterEditorBase : TreeView, INodesFactory, FilterContext, IWeakEventListener
	{
		public FilterEditorBase()
		{
			this._FilterColumns = new FilterColumnCollection();
			this._blocker = new BusyScope();
			// The editor starts with an empty And group as its root, so the tree always has a root
			// node.
			rootItem = (GroupNode)Create(GroupType.And, new INode[0]);
			// Weak listening means the root node holds no strong reference to this editor.
			PropertyChangedEventManager.AddListener(rootItem, this, "NodeType");
			PropertyChangedEventManager.AddListener(rootItem, this, "DisplayText");
			this.ItemsSource = new Fb2Library.FilterControl.GroupNode[] { rootItem };
		}
		/// <summary>
		/// The property binds two-way by default, so criteria built from the tree reach the bound
		/// source.
		/// </summary>
		public static readonly DependencyProperty FilterCriteriaProperty = DependencyProperty.Register("FilterCriteria", typeof(CriteriaOperator), typeof(FilterEditorBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (s, e) => ((FilterEditorBase)s).OnFilterCriteriaPropertyChanged()));

		/// <summary>
		/// The caller disposes the returned scope at the end of a using block. While the scope is
		/// busy, OnFilterCriteriaPropertyChanged returns at once.
		/// </summary>
		protected IDisposable BlockReentrancy()
		{
			this._blocker.Enter();
			return this._blocker;
		}

		public CriteriaOperator FilterCriteria {
			get { return (CriteriaOperator)GetValue(FilterCriteriaProperty); }
			set { SetValue(FilterCriteriaProperty, value); }
		}
		public FilterColumnCollection FilterColumns
		{
			get { return this._FilterColumns; }
			// A null assignment is replaced with an empty collection, so the lookups below never
			// meet a null collection.
			set { this._FilterColumns = value ?? new FilterColumnCollection(); }
		}
		public IGroupNode Create(GroupType type, ICollection<INode> subNodes)
		{
			var node = new GroupNode(this);
			node.NodeType = type;
			foreach (INode item in subNodes)
			{
				// The parent is set before each subnode is added. Create(GroupType.And, new
				// INode[0]) gives an empty And group.
				item.SetParentNode(node);
				node.SubNodes.Add(item);
			}
			return node;
		}
		public IClauseNode Create(ClauseType type, OperandProperty firstOperand, ICollection<CriteriaOperator> operands)
		{
			var node = new ClauseNode(this);
			node.Operation = type;
			node.FirstOperand = firstOperand;
			foreach (CriteriaOperator item in operands)
			{
				// Plain values are wrapped in ClauseOperandValue tied to this node. Any other
				// operator is added unchanged.
				if (item is OperandValue)
				{
					node.AdditionalOperands.Add(new ClauseOperandValue(node, (OperandValue)item));
					continue;
				}
				node.AdditionalOperands.Add(item);
			}
			return node;
		}
		public FilterColumn FindColumnByPropertyName(string propertyName)
		{
			if (propertyName == null)
				throw new ArgumentNullException("propertyName");
			// An unknown name gives null instead of reaching the indexer.
			if (this._FilterColumns.Contains(propertyName))
				return this._FilterColumns[propertyName];
			return null;
		}


		protected virtual void OnFilterCriteriaPropertyChanged()
		{
			// A change made by OnRootItemPropertyChange is ignored, so the tree being edited is
			// not rebuilt from its own output.
			if (this._blocker.IsBusy)
				return;
			INode tree = CriteriaToTreeProcessor.GetTree(this, this.FilterCriteria, null);
			if (tree == null)
				tree = this.Create(GroupType.And, new INode[0]);
			GroupNode node = tree as GroupNode;
			// The root must be a GroupNode, so any result that is not a group is wrapped in a new
			// And group.
			if (node == null)
				node = (GroupNode)this.Create(GroupType.And, new INode[] { tree });
			if (rootItem != null)
			{
				// The listeners move to the new root, so changes to the discarded tree no longer
				// rewrite FilterCriteria.
				PropertyChangedEventManager.RemoveListener(this.rootItem, this, "NodeType");
				PropertyChangedEventManager.RemoveListener(this.rootItem, this, "DisplayText");
			}
			rootItem = node;
			PropertyChangedEventManager.AddListener(this.rootItem, this, "NodeType");
			PropertyChangedEventManager.AddListener(this.rootItem, this, "DisplayText");
			this.ItemsSource = new Fb2Library.FilterControl.GroupNode[] { node };
		}
		readonly BusyScope _blocker;
		FilterColumnCollection _FilterColumns;
		GroupNode rootItem;

		void OnRootItemPropertyChange(object sender, PropertyChangedEventArgs e)
		{
			GroupNode node = sender as GroupNode;
			if (node == null)
				return;
			switch (e.PropertyName)
			{
				case "NodeType":
				case "DisplayText":
					// The FilterCriteria property callback runs inside this block and is skipped,
					// so the current tree stays in place.
					using (this.BlockReentrancy())
					{
						try
						{
							var processor = new NodeToCriteriaProcessor();
							this.FilterCriteria = processor.Process(node);
						}
						catch (Exception)
						{
							// Any conversion failure clears the criteria instead of letting the
							// exception escape.
							this.FilterCriteria = null;
						}
					}
					break;
			}
		}

		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			// Events from any other manager return false, meaning they were not handled.
			if (managerType == typeof(PropertyChangedEventManager))
			{
				OnRootItemPropertyChange(sender, (PropertyChangedEventArgs)e);
				return true;
			}
			return false;
		}
	}

}
