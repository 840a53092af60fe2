using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Represents column collection available for filter criteria
/// </summary
internal sealed partial class FilterControlAdapter : FilterHostBase, INodesFactory, FilterContext
{
	#region Fields
	
	/// <summary>
	/// FilterCriteria property storage
	/// </summary
	DevExpress.Data.Filtering.CriteriaOperator filterCriteria;
	
	/// <summary>
	/// ExpressionRoot property storage
	/// </summary
	Fb2Library.FilterControl.GroupNode expressionRoot;
	
	/// <summary>
	/// FilterColumns property storage
	/// </summary
	readonly Fb2Library.FilterColumnCollection filterColumns;
	
	/// <summary>
	/// Limit property storage
	/// </summary
	bool limit;
	
	/// <summary>
	/// MaxCount property storage
	/// </summary
	int maxCount;
	
	/// <summary>
	/// Holds list of filter criteria group types
	/// </summary
	readonly System.Collections.Generic.Dictionary<DevExpress.Data.Filtering.Helpers.GroupType, string> groupTypes;

	#endregion
	
	#region ctor
	
	public FilterControlAdapter()
	{
		this.filterColumns = new Fb2Library.FilterColumnCollection();
		this.groupTypes = new System.Collections.Generic.Dictionary<DevExpress.Data.Filtering.Helpers.GroupType, string>();
		this.groupTypes.Add(GroupType.And, Fb2Library.Properties.FilterControlResources.And);
		this.groupTypes.Add(GroupType.Or, Fb2Library.Properties.FilterControlResources.Or);
		this.groupTypes.Add(GroupType.NotAnd, Fb2Library.Properties.FilterControlResources.NotAnd);
		this.groupTypes.Add(GroupType.NotOr, Fb2Library.Properties.FilterControlResources.NotOr);
		// The book fields a smart collection's query filters on (the BookViewModel members
		// FilteredBookCollectionViewModel.GetQuery projects), each shown under its member name.
		this.AddColumns(Fb2Library.FilterColumnDataType.String, "BookTitle", "AuthorList", "Genrelist", "Sequence", "Lang");
		this.AddColumns(Fb2Library.FilterColumnDataType.Numeric, "FileSize", "Rating");
		this.AddColumns(Fb2Library.FilterColumnDataType.DateTime, "DateInserted");
		this.AddColumns(Fb2Library.FilterColumnDataType.Boolean, "Readed", "Favorite", "ToRead");
		// A new filter starts from an empty And group, so a condition can be added at once.
		this.expressionRoot = (Fb2Library.FilterControl.GroupNode)this.Create(GroupType.And, new INode[0]);
	}
	
	private void AddColumns(Fb2Library.FilterColumnDataType dataType, params string[] propertyNames)
	{
		foreach (string propertyName in propertyNames)
		{
			this.filterColumns.Add(new Fb2Library.FilterColumn { PropertyName = propertyName, Caption = propertyName, DataType = dataType });
		}
	}
	
	#endregion
	
	#region Public properties
	
	/// <summary>
	/// Gets the filter criteria.
	/// </summary
	public DevExpress.Data.Filtering.CriteriaOperator FilterCriteria
	{
		get
		{
			try
			{
				// The getter always rebuilds the criteria from the current node tree, so edits
				// made in the tree are seen without calling the setter.
				NodeToCriteriaProcessor processor = new NodeToCriteriaProcessor();
				this.filterCriteria = processor.Process(this.expressionRoot);
			}
			catch (System.Exception)
			{
				// A tree that cannot be converted yields null criteria instead of an exception, so
				// bindings reading this property never throw.
				this.filterCriteria = null;
			}
			return this.filterCriteria;
		}
		set
		{
			// Only a changed value rebuilds the tree; assigning the same criteria keeps the user's
			// current node objects.
			if (this.filterCriteria != value)
			{
				this.filterCriteria = value;
				this.RebuildExpressionRoot();
			}
		}
	}
	
	/// <summary>
	/// Gets the available group types.
	/// </summary>
	public System.Collections.IEnumerable GroupTypes
	{
		get
		{
			// Ordered by the group type key so the list shows in enum order, not dictionary order.
			return this.groupTypes.AsEnumerable().OrderBy(pair => pair.Key);
		}
	}
	
	/// <summary>
	/// Gets root node of filter expression.
	/// </summary>
	public Fb2Library.FilterControl.GroupNode ExpressionRoot
	{
		get
		{
			return this.expressionRoot;
		}
		set
		{
			// Reference comparison: any new tree instance raises the notification, even if it is
			// structurally equal to the old one.
			if (!ReferenceEquals(this.expressionRoot, value))
			{
				this.expressionRoot = value;
				OnPropertyChanged(StringTable.ejy(2004220471));
			}
		}
	}
	
	/// <summary>
	/// Gets or sets a value indicating whether grouping should be limited by count.
	/// </summary>
	public bool Limit
	{
		get
		{
			return this.limit;
		}
		set
		{
			if (this.limit != value)
			{
				this.limit = value;
				OnPropertyChanged(StringTable.ejy(2004220416));
			}
		}
	}
	
	/// <summary>
	/// Gets or sets maximal count of group rows.
	/// </summary>
	public int MaxCount
	{
		get
		{
			return this.maxCount;
		}
		set
		{
			if (this.maxCount != value)
			{
				this.maxCount = value;
				OnPropertyChanged(StringTable.ejy(2004220436));
			}
		}
	}
	
	#endregion
	
	#region Public Members
	
	private void RebuildExpressionRoot()
	{
		if ((filterCriteria != (DevExpress.Data.Filtering.CriteriaOperator)null))
		{
			// A criteria that yields no tree becomes an empty And group, so a non-null criteria
			// always gives a non-null root.
			INode tree = CriteriaToTreeProcessor.GetTree(this, filterCriteria, null);
			if (tree == null)
			{
				tree = this.Create(GroupType.And, new INode[0]);
			}
			Fb2Library.FilterControl.GroupNode node = tree as Fb2Library.FilterControl.GroupNode;
			Fb2Library.FilterControl.GroupNode root;
			if ((node != null))
			{
				root = node;
			}
			else
			{
				// The root must be a group; a single clause is wrapped in an And group holding
				// just that clause.
				root = (Fb2Library.FilterControl.GroupNode)this.Create(GroupType.And, new INode[] { tree });
			}
			this.ExpressionRoot = root;
		}
		else
		{
			// Null criteria clears the tree, so ExpressionRoot is null only when there is no
			// filter.
			this.ExpressionRoot = null;
		}
	}
	
	/// <summary>
	/// Gets value representing collection of columns available for filtering. 
	/// </summary
	public Fb2Library.FilterColumnCollection FilterColumns
	{
		get
		{
			return this.filterColumns;
		}
	}
	
	/// <summary>
	/// Seeks column with specified propertyName.
	/// </summary
	public Fb2Library.FilterColumn FindColumnByPropertyName(string propertyName)
	{
		if ((propertyName == null))
		{
			throw new System.ArgumentNullException(StringTable.ejy(2004220519));
		}
		// Returns null for an unknown name instead of throwing; only a null name is an error.
		if (this.filterColumns.Contains(propertyName))
		{
			return this.filterColumns[propertyName];
		}
		return null;
	}
	
	/// <summary>
	/// Creates a group node
	/// </summary
	public IGroupNode Create(GroupType groupType, ICollection<INode> subNodes)
	{
		Fb2Library.FilterControl.GroupNode group = new Fb2Library.FilterControl.GroupNode(this);
		group.NodeType = groupType;
		foreach (INode node in subNodes)
		{
			// The parent is set before the node is added, so each node's Level is already correct
			// when it joins the group.
			node.SetParentNode(group);
			group.SubNodes.Add(node);
		}
		return group;
	}
	
	/// <summary>
	/// Creates a clause node
	/// </summary
	public IClauseNode Create(ClauseType clauseType, OperandProperty firstOperand, ICollection<DevExpress.Data.Filtering.CriteriaOperator> additionalOperands)
	{
		DevExpress.Data.Filtering.CriteriaOperator op;
		ColumnClauseNode clause = new ColumnClauseNode(this);
		clause.Operation = clauseType;
		clause.FirstOperand = firstOperand;
		foreach (DevExpress.Data.Filtering.CriteriaOperator tmp in additionalOperands)
		{
			op = tmp;
			// Constant values are wrapped so each keeps a link to its clause; other operands are
			// stored unchanged.
			if (op is OperandValue)
			{
				clause.AdditionalOperands.Add(new ClauseOperandValue(clause, ((OperandValue)(op))));
			}
			else
			{
				clause.AdditionalOperands.Add(op);
			}
		}
		return clause;
	}
	
	#endregion
	
	#region Nested type: ColumnClauseNode
	
	/// <summary>
	/// Represents filter clause
	/// </summary>
	sealed partial class ColumnClauseNode : Fb2Library.FilterControl.ClauseNode
	{
		/// <summary>
		/// ColumnsView property storage
		/// </summary
		private readonly System.Lazy<System.Windows.Data.ListCollectionView> columnsView;
		
		public ColumnClauseNode(FilterControlAdapter owner)
			: base(owner)
		{
			// The view is built on first use, over the adapter's columns.
			this.columnsView = new System.Lazy<System.Windows.Data.ListCollectionView>(() => new System.Windows.Data.ListCollectionView(owner.FilterColumns));
		}
		
		/// <summary>
		/// Gets collection view of available FilterColumn
		/// </summary
		public System.Windows.Data.CollectionView ColumnsView
		{
			get
			{
				return this.columnsView.Value;
			}
		}
	}
	#endregion
}
