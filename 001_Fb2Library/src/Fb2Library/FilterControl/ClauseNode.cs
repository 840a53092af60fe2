/*
 * Represents one filter clause: a property operand, a comparison operation and a list of further
 * operands. The FirstOperand and FirstOperandColumn dependency properties are kept in step through
 * their change callbacks, so setting either one updates the other. Each change to either of them,
 * to the operation or to an additional operand's Value raises "RootNode.RawValue" so that
 * listeners rebuild the criteria. Operations offers only the clause types that fit the chosen
 * column's data type, each paired with display text from resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;

using Fb2Library.Properties;

namespace Fb2Library.FilterControl
{
  partial class ClauseNode : FilterNodeBase, IClauseNode
  {
    /// <summary>
    /// Holds the values after the property operand; for Between they hold the two bounds. The node
    /// subscribes to its own CollectionChanged so that nested operands can be tracked.
    /// </summary>
    readonly ObservableCollection<CriteriaOperator> _additionalOperands = new ObservableCollection<CriteriaOperator>();

    public ClauseNode(FilterContext owner)
      : base(owner)
    {
      _additionalOperands.CollectionChanged += OnAdditionalOperandsChanged;
    }

    /// <summary>
    /// Fixes the candidate clause types and the order in which Operations offers them.
    /// </summary>
    static readonly List<ClauseType> s_allClauses = new List<ClauseType>()
    {
      ClauseType.BeginsWith,
      ClauseType.Between,
      ClauseType.Contains,
      ClauseType.EndsWith,
      ClauseType.Equals,
      ClauseType.Greater,
      ClauseType.GreaterOrEqual,
      ClauseType.IsNotNull,
      ClauseType.IsNull,
      ClauseType.Less,
      ClauseType.LessOrEqual,
      ClauseType.Like,
      ClauseType.NotBetween,
      ClauseType.DoesNotContain,
      ClauseType.DoesNotEqual,
      ClauseType.NotLike
    };
    /// <summary>
    /// Setting this resolves FirstOperandColumn by property name through the owner's column lookup.
    /// </summary>
    public static readonly DependencyProperty FirstOperandProperty =
      DependencyProperty.Register("FirstOperand", typeof(OperandProperty), typeof(ClauseNode),
                                  new UIPropertyMetadata(null, OnFirstOperandPropertyChanged));

    /// <summary>
    /// Setting this to a column writes that column's property name back into FirstOperand; setting
    /// it to null leaves FirstOperand as it is.
    /// </summary>
    public static readonly DependencyProperty FirstOperandColumnProperty =
      DependencyProperty.Register("FirstOperandColumn", typeof(FilterColumn), typeof (ClauseNode),
                                  new UIPropertyMetadata(null, OnFirstOperandColumnChanged));

    public static readonly DependencyProperty OperationProperty =
      DependencyProperty.Register("Operation", typeof(ClauseType), typeof(ClauseNode),
                                  new UIPropertyMetadata(ClauseType.Equals, OnOperationChanged));

    public OperandProperty FirstOperand
    {
      get { return (OperandProperty) GetValue(FirstOperandProperty); }
      set { SetValue(FirstOperandProperty, value); }
    }

    public FilterColumn FirstOperandColumn
    {
      get { return (FilterColumn) GetValue(FirstOperandColumnProperty); }
      set { SetValue(FirstOperandColumnProperty, value); }
    }

    public ClauseType Operation
    {
      get { return (ClauseType) GetValue(OperationProperty); }
      set { SetValue(OperationProperty, value); }
    }

    #region Public semantics

    public IEnumerable<FilterColumn> Columns
    {
      get { return Owner.FilterColumns; }
    }

    /// <summary>
    /// Maps a clause type to its localized caption; any value without a case falls back to the enum
    /// member's name.
    /// </summary>
    static string GetOperationText(ClauseType operation)
    {
      switch (operation)
      {
        case ClauseType.BeginsWith:
          return FilterControlResources.BeginsWith;
        case ClauseType.Between:
          return FilterControlResources.Between;
        case ClauseType.Contains:
          return FilterControlResources.Contains;
        case ClauseType.EndsWith:
          return FilterControlResources.EndsWith;
        case ClauseType.Equals:
          return FilterControlResources.Equals;
        case ClauseType.Greater:
          return FilterControlResources.Greater;
        case ClauseType.GreaterOrEqual:
          return FilterControlResources.GreaterOrEqual;
        case ClauseType.IsNotNull:
          return FilterControlResources.IsNotNull;
        case ClauseType.IsNull:
          return FilterControlResources.IsNull;
        case ClauseType.Less:
          return FilterControlResources.Less;
        case ClauseType.LessOrEqual:
          return FilterControlResources.LessOrEqual;
        case ClauseType.Like:
          return FilterControlResources.Like;
        case ClauseType.NotBetween:
          return FilterControlResources.NotBetween;
        case ClauseType.DoesNotContain:
          return FilterControlResources.DoesNotContain;
        case ClauseType.DoesNotEqual:
          return FilterControlResources.DoesNotEqual;
        case ClauseType.NotLike:
          return FilterControlResources.NotLike;
        default:
          return Enum.GetName(typeof (ClauseType), operation);
      }
    }

    /// <summary>
    /// Returns anonymous objects with Text and Type properties, suitable for binding a list of
    /// choices. The query is deferred, so FirstOperandColumn is read when the sequence is
    /// enumerated, not when the getter runs. With no column selected the sequence is empty.
    /// </summary>
    public IEnumerable Operations
    {
      get
      {
        var operations = from clauseType in s_allClauses

                         where FirstOperandColumn != null && IsSuitableOperation(clauseType, FirstOperandColumn.DataType)

                         select new
                                  {
                                    Text = GetOperationText(clauseType),
                                    Type = clauseType
                                  };
        return operations;
      }
    }

    public IList<CriteriaOperator> AdditionalOperands
    {
      get { return _additionalOperands; }
    }

    #endregion

    #region Implementation of IClauseNode & INode

    /// <summary>
    /// Reading this can add an element: on an empty list an empty OperandValue is created first, so
    /// the getter never throws on an empty list.
    /// </summary>
    public CriteriaOperator SecondOperand
    {
      get
      {
        if (_additionalOperands.Count == 0)
          _additionalOperands.Add(new OperandValue());

        return _additionalOperands.First();
      }
    }

    /// <summary>
    /// Pads the list to at least two elements before returning the second one. For example, with a
    /// count of 1 a single OperandValue is added, and Skip(1).First() returns that new element;
    /// with a count of 0 two are added.
    /// </summary>
    public CriteriaOperator ThirdOperand
    {
      get
      {
        // Counts of 2 or more match no case, so the existing second element is used.
        switch (_additionalOperands.Count)
        {
          case 0:
            _additionalOperands.Add(new OperandValue());
            _additionalOperands.Add(new OperandValue());
            break;

          case 1:
            _additionalOperands.Add(new OperandValue()); 
            break;
        }

        return _additionalOperands.Skip(1).First();
      }
    }

    /// <summary>
    /// Double dispatch, so a visitor handles this node through its ClauseNode overload.
    /// </summary>
    public override object Accept(INodeVisitor visitor)
    {
      return visitor.Visit(this);
    }

    #endregion

    #region Dependency properties events

    [System.ComponentModel.Localizable(false)]
    public string FirstOperandText
    {
      get
      {
        // Returns the column caption in brackets when the owner knows the property, otherwise the
        // raw property name in brackets. For example, property "Title" with caption "Book title"
        // gives "[Book title]", and an unknown "Title" gives "[Title]". Null or an empty name
        // gives null.
        if (!ReferenceEquals(FirstOperand, null))
        {
          string operandPropertyName = FirstOperand.PropertyName;
          if (!string.IsNullOrEmpty(operandPropertyName))
          {
            var foundedField = Owner.FindColumnByPropertyName(operandPropertyName);

            if (foundedField != null)
              return "[" + foundedField.Caption + "]";

            return "[" + operandPropertyName + "]";
          }
        }

        return null;
      }
    }

    /// <summary>
    /// Keeps the column in step with the operand. Setting FirstOperandColumn here triggers
    /// OnFirstOperandColumnChanged. That callback only assigns PropertyName on the existing operand
    /// and does not call SetValue again, so the two callbacks do not loop.
    /// </summary>
    static void OnFirstOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var node = d as ClauseNode;
      if (node == null) return;

      var firstOperand = e.NewValue as OperandProperty;

      // A missing operand or an empty name clears the column, which in turn empties Operations.
      if (ReferenceEquals(firstOperand, null) || string.IsNullOrEmpty(firstOperand.PropertyName))      
        node.FirstOperandColumn = null;
      else
        node.FirstOperandColumn = node.Owner.FindColumnByPropertyName(node.FirstOperand.PropertyName);

      // Raised for the whole tree so that the root node rebuilds its raw criteria and its display
      // text.
      node.RaisePropertyChanged("RootNode.RawValue");
      node.RaisePropertyChanged("RootNode.Text");
    }

    static void OnFirstOperandColumnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var node = d as ClauseNode;
      if (node == null) return;

      var firstOperandColumn = e.NewValue as FilterColumn;

      // A null column is ignored, so clearing the column never removes the operand.
      if (firstOperandColumn == null) return;

      var firstOperand = node.FirstOperand;

      // The existing operand object is changed in place, which does not raise the FirstOperand
      // change callback.
      if (ReferenceEquals(firstOperand, null))
        node.FirstOperand = new OperandProperty(firstOperandColumn.PropertyName);
      else
        node.FirstOperand.PropertyName = firstOperandColumn.PropertyName;

      node.RaisePropertyChanged("RootNode.RawValue");
      node.RaisePropertyChanged("FirstOperand.Value");
    }

    /// <summary>
    /// A new operation only changes the root's raw criteria; operands are not added or dropped
    /// here.
    /// </summary>
    static void OnOperationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var node = d as ClauseNode;

      if (node == null) return;
      node.RaisePropertyChanged("RootNode.RawValue");
    }

    #endregion

    #region Column & operation appropriateness

    /// <summary>
    /// Decides whether a clause type fits a column data type. For example, Numeric with Between
    /// gives true and Numeric with Contains gives false. IsNull, IsNotNull and NotLike are in no
    /// case list, so Operations never offers them.
    /// </summary>
    static bool IsSuitableOperation(ClauseType clauseType, FilterColumnDataType targetColumnDataType)
    {
      switch (targetColumnDataType)
      {
        case FilterColumnDataType.Boolean:
          switch (clauseType)
          {
            case ClauseType.Equals:
            case ClauseType.DoesNotEqual:
              return true;
            default:
              return false;
          }

        case FilterColumnDataType.Collection:
          switch (clauseType)
          {
            case ClauseType.Equals:
            case ClauseType.DoesNotEqual:
              return true;
            default:
              return false;
          }

        case FilterColumnDataType.Numeric:
          switch (clauseType)
          {
            case ClauseType.Equals:
            case ClauseType.DoesNotEqual:
            case ClauseType.Less:
            case ClauseType.LessOrEqual:
            case ClauseType.Greater:
            case ClauseType.GreaterOrEqual:
            case ClauseType.Between:
            case ClauseType.NotBetween:
              return true;
            default:
              return false;
          }

        case FilterColumnDataType.String:
          switch (clauseType)
          {
            case ClauseType.Equals:
            case ClauseType.DoesNotEqual:
            case ClauseType.Contains:
            case ClauseType.DoesNotContain:
            case ClauseType.BeginsWith:
            case ClauseType.EndsWith:
            case ClauseType.Like:
              return true;
            default:
              return false;
          }

        case FilterColumnDataType.DateTime:
          switch (clauseType)
          {
            case ClauseType.Equals:
            case ClauseType.DoesNotEqual:
            case ClauseType.Less:
            case ClauseType.LessOrEqual:
            case ClauseType.Greater:
            case ClauseType.GreaterOrEqual:
            case ClauseType.Between:
            case ClauseType.NotBetween:
              return true;
            default:
              return false;
          }
      }

      // Reached for data types that have no case above, making every operation unsuitable for
      // them.
      return false;
    }

    #endregion

    /// <summary>
    /// Attaches OnNestedChanged to each ClauseOperandValue that enters the list and detaches it
    /// from each one that leaves. Other operand types are only counted, not watched. Every action,
    /// including Move, ends by raising RawValue.
    /// </summary>
    void OnAdditionalOperandsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:

          foreach (var op in e.NewItems.OfType<CriteriaOperator>())
          {
            var nested = op as ClauseOperandValue;

            if (ReferenceEquals(nested, null)) continue;

            nested.PropertyChanged += OnNestedChanged;
          }

          break;

        case NotifyCollectionChangedAction.Remove:
        case NotifyCollectionChangedAction.Reset:

          // OldItems can be null, for example on a Reset raised by Clear, in which case no
          // handlers are detached.
          if (e.OldItems == null) break;

          foreach (var op in e.OldItems.OfType<CriteriaOperator>())
          {
            var nested = op as ClauseOperandValue;

            if (ReferenceEquals(nested, null)) continue;

            nested.PropertyChanged -= OnNestedChanged;
          }

          break;

        // A replace both adds and removes, so new items are subscribed and the replaced ones are
        // unsubscribed.
        case NotifyCollectionChangedAction.Replace:

          foreach (var nested in from op in e.NewItems.OfType<CriteriaOperator>()

                                 let nested = op as ClauseOperandValue

                                 where !ReferenceEquals(nested, null)

                                 select nested)
          {
            nested.PropertyChanged += OnNestedChanged;
          }

          foreach (var nested in from op in e.OldItems.OfType<CriteriaOperator>()

                                 let nested = op as ClauseOperandValue

                                 where !ReferenceEquals(nested, null)

                                 select nested)
          {
            nested.PropertyChanged -= OnNestedChanged;
          }

          break;
      }

      RaisePropertyChanged("RootNode.RawValue");
    }

    /// <summary>
    /// Only a change to a nested operand's Value alters the criteria; changes to other properties
    /// are ignored.
    /// </summary>
    void OnNestedChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName != "Value") return;
      RaisePropertyChanged("RootNode.RawValue");
    }
  }
}
