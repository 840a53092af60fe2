// A working replacement for the unserved DevExpress.Data.Filtering library: the filter editor's node contracts and
// the two processors that turn criteria into a node tree and back.
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Data.Filtering.Helpers
{
	/// <summary>
	/// CriteriaToTreeProcessor walks criteria recursively and passes a not flag down from each Not
	/// operator. A negated Like, Between, In, IsNull, IsNullOrEmpty or Contains becomes one
	/// negative clause, and a negated group becomes NotAnd or NotOr. NodeToCriteriaProcessor visits
	/// the tree back, writing each negative clause as Not around its positive operator. A negated
	/// comparison, StartsWith or EndsWith has no clause, so GetNode wraps it in a NotAnd group of
	/// one: Not(A = 1) becomes NotAnd[Equals A 1], which Visit turns back into Not(A = 1) because a
	/// group of one yields its only operand.
	/// </summary>
	public enum ClauseType { Equals, DoesNotEqual, Greater, GreaterOrEqual, Less, LessOrEqual, Between, NotBetween, Contains, DoesNotContain, BeginsWith, EndsWith, Like, NotLike, IsNull, IsNotNull, IsNullOrEmpty, IsNotNullOrEmpty, AnyOf, NoneOf }

	public enum GroupType { And, Or, NotAnd, NotOr }

	public interface INode
	{
		object Accept(INodeVisitor visitor);
		void SetParentNode(IGroupNode parent);
		IGroupNode ParentNode { get; }
	}

	public interface IGroupNode : INode
	{
		GroupType NodeType { get; }
		IList<INode> SubNodes { get; }
	}

	public interface IClauseNode : INode
	{
		ClauseType Operation { get; }
		OperandProperty FirstOperand { get; }
		IList<CriteriaOperator> AdditionalOperands { get; }
	}

	public interface INodeVisitor
	{
		object Visit(IGroupNode node);
		object Visit(IClauseNode node);
	}

	public interface INodesFactory
	{
		IGroupNode Create(GroupType type, ICollection<INode> subNodes);
		IClauseNode Create(ClauseType type, OperandProperty firstOperand, ICollection<CriteriaOperator> operands);
	}

	/// <summary>
	/// Turns criteria into nodes made by the factory. A part that has no node form (no property on the left, an
	/// aggregate, a bare value) is left out and added to skippedCriteria when a list is given.
	/// </summary>
	public static class CriteriaToTreeProcessor
	{
		public static INode GetTree(INodesFactory nodesFactory, CriteriaOperator criteria, IList<CriteriaOperator> skippedCriteria)
		{
			INode node = GetNode(nodesFactory, criteria, skippedCriteria, false);
			if (node == null && !ReferenceEquals(criteria, null) && skippedCriteria != null)
				skippedCriteria.Add(criteria);
			return node;
		}

		static INode GetNode(INodesFactory factory, CriteriaOperator criteria, IList<CriteriaOperator> skipped, bool not)
		{
			GroupOperator group = criteria as GroupOperator;
			if (!ReferenceEquals(group, null))
			{
				List<INode> subNodes = new List<INode>();
				foreach (CriteriaOperator operand in group.Operands)
				{
					INode subNode = GetTree(factory, operand, skipped);
					if (subNode != null)
						subNodes.Add(subNode);
				}
				GroupType type = group.OperatorType == GroupOperatorType.And ? (not ? GroupType.NotAnd : GroupType.And) : (not ? GroupType.NotOr : GroupType.Or);
				return factory.Create(type, subNodes);
			}
			UnaryOperator unary = criteria as UnaryOperator;
			if (!ReferenceEquals(unary, null) && unary.OperatorType == UnaryOperatorType.Not)
			{
				// Two negations cancel, so Not(Not(x)) is read as x.
				if (not)
					return GetNode(factory, unary.Operand, skipped, false);
				INode negated = GetNode(factory, unary.Operand, skipped, true);
				if (negated != null)
					return negated;
				// A negation with no clause form of its own becomes a NotAnd group around its operand.
				INode operand = GetTree(factory, unary.Operand, skipped);
				return operand == null ? null : factory.Create(GroupType.NotAnd, new INode[] { operand });
			}
			OperandProperty property;
			List<CriteriaOperator> operands;
			ClauseType? clause = GetClause(criteria, not, out property, out operands);
			if (clause == null || ReferenceEquals(property, null))
				return null;
			return factory.Create(clause.Value, property, operands);
		}

		static ClauseType? GetClause(CriteriaOperator criteria, bool not, out OperandProperty property, out List<CriteriaOperator> operands)
		{
			property = null;
			operands = new List<CriteriaOperator>();
			BinaryOperator binary = criteria as BinaryOperator;
			if (!ReferenceEquals(binary, null))
			{
				property = binary.LeftOperand as OperandProperty;
				operands.Add(binary.RightOperand);
				switch (binary.OperatorType)
				{
					case BinaryOperatorType.Equal:
						return not ? (ClauseType?)null : ClauseType.Equals;
					case BinaryOperatorType.NotEqual:
						return not ? (ClauseType?)null : ClauseType.DoesNotEqual;
					case BinaryOperatorType.Greater:
						return not ? (ClauseType?)null : ClauseType.Greater;
					case BinaryOperatorType.GreaterOrEqual:
						return not ? (ClauseType?)null : ClauseType.GreaterOrEqual;
					case BinaryOperatorType.Less:
						return not ? (ClauseType?)null : ClauseType.Less;
					case BinaryOperatorType.LessOrEqual:
						return not ? (ClauseType?)null : ClauseType.LessOrEqual;
					case BinaryOperatorType.Like:
						return not ? ClauseType.NotLike : ClauseType.Like;
				}
				return null;
			}
			BetweenOperator between = criteria as BetweenOperator;
			if (!ReferenceEquals(between, null))
			{
				property = between.TestExpression as OperandProperty;
				operands.Add(between.BeginExpression);
				operands.Add(between.EndExpression);
				return not ? ClauseType.NotBetween : ClauseType.Between;
			}
			InOperator inOperator = criteria as InOperator;
			if (!ReferenceEquals(inOperator, null))
			{
				property = inOperator.LeftOperand as OperandProperty;
				operands.AddRange(inOperator.Operands);
				return not ? ClauseType.NoneOf : ClauseType.AnyOf;
			}
			UnaryOperator unary = criteria as UnaryOperator;
			if (!ReferenceEquals(unary, null) && unary.OperatorType == UnaryOperatorType.IsNull)
			{
				property = unary.Operand as OperandProperty;
				return not ? ClauseType.IsNotNull : ClauseType.IsNull;
			}
			FunctionOperator function = criteria as FunctionOperator;
			if (!ReferenceEquals(function, null) && function.Operands.Count > 0)
			{
				property = function.Operands[0] as OperandProperty;
				operands.AddRange(function.Operands.Skip(1));
				switch (function.OperatorType)
				{
					case FunctionOperatorType.IsNull:
						return not ? ClauseType.IsNotNull : ClauseType.IsNull;
					case FunctionOperatorType.IsNullOrEmpty:
						return not ? ClauseType.IsNotNullOrEmpty : ClauseType.IsNullOrEmpty;
					case FunctionOperatorType.StartsWith:
						return not ? (ClauseType?)null : ClauseType.BeginsWith;
					case FunctionOperatorType.EndsWith:
						return not ? (ClauseType?)null : ClauseType.EndsWith;
					case FunctionOperatorType.Contains:
						return not ? ClauseType.DoesNotContain : ClauseType.Contains;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Turns a node tree back into criteria. Values are copied out of the nodes, so the criteria keep no link to the
	/// editor; an empty group gives null, a group of one gives its only operand.
	/// </summary>
	public class NodeToCriteriaProcessor : INodeVisitor
	{
		public CriteriaOperator Process(INode node)
		{
			if (node == null)
				return null;
			return (CriteriaOperator)node.Accept(this);
		}

		public object Visit(IGroupNode node)
		{
			List<CriteriaOperator> operands = new List<CriteriaOperator>();
			foreach (INode subNode in node.SubNodes)
			{
				CriteriaOperator operand = Process(subNode);
				if (!ReferenceEquals(operand, null))
					operands.Add(operand);
			}
			if (operands.Count == 0)
				return null;
			CriteriaOperator result = operands.Count == 1 ? operands[0] : new GroupOperator(node.NodeType == GroupType.And || node.NodeType == GroupType.NotAnd ? GroupOperatorType.And : GroupOperatorType.Or, operands);
			if (node.NodeType == GroupType.NotAnd || node.NodeType == GroupType.NotOr)
				return new UnaryOperator(UnaryOperatorType.Not, result);
			return result;
		}

		static CriteriaOperator Copy(CriteriaOperator operand)
		{
			OperandValue value = operand as OperandValue;
			if (!ReferenceEquals(value, null))
				return new OperandValue(value.Value);
			return operand;
		}

		public object Visit(IClauseNode node)
		{
			if (ReferenceEquals(node.FirstOperand, null))
				return null;
			CriteriaOperator property = new OperandProperty(node.FirstOperand.PropertyName);
			CriteriaOperator[] operands = node.AdditionalOperands.Select(Copy).ToArray();
			// A missing operand becomes an empty OperandValue, so a clause with too few operands
			// still builds instead of failing on the index.
			CriteriaOperator first = operands.Length > 0 ? operands[0] : new OperandValue();
			CriteriaOperator second = operands.Length > 1 ? operands[1] : new OperandValue();
			switch (node.Operation)
			{
				case ClauseType.Equals:
					return new BinaryOperator(property, first, BinaryOperatorType.Equal);
				case ClauseType.DoesNotEqual:
					return new BinaryOperator(property, first, BinaryOperatorType.NotEqual);
				case ClauseType.Greater:
					return new BinaryOperator(property, first, BinaryOperatorType.Greater);
				case ClauseType.GreaterOrEqual:
					return new BinaryOperator(property, first, BinaryOperatorType.GreaterOrEqual);
				case ClauseType.Less:
					return new BinaryOperator(property, first, BinaryOperatorType.Less);
				case ClauseType.LessOrEqual:
					return new BinaryOperator(property, first, BinaryOperatorType.LessOrEqual);
				case ClauseType.Like:
					return new BinaryOperator(property, first, BinaryOperatorType.Like);
				case ClauseType.NotLike:
					return new UnaryOperator(UnaryOperatorType.Not, new BinaryOperator(property, first, BinaryOperatorType.Like));
				case ClauseType.Between:
					return new BetweenOperator(property, first, second);
				case ClauseType.NotBetween:
					return new UnaryOperator(UnaryOperatorType.Not, new BetweenOperator(property, first, second));
				case ClauseType.Contains:
					return new FunctionOperator(FunctionOperatorType.Contains, property, first);
				case ClauseType.DoesNotContain:
					return new UnaryOperator(UnaryOperatorType.Not, new FunctionOperator(FunctionOperatorType.Contains, property, first));
				case ClauseType.BeginsWith:
					return new FunctionOperator(FunctionOperatorType.StartsWith, property, first);
				case ClauseType.EndsWith:
					return new FunctionOperator(FunctionOperatorType.EndsWith, property, first);
				case ClauseType.IsNull:
					return new UnaryOperator(UnaryOperatorType.IsNull, property);
				case ClauseType.IsNotNull:
					return new UnaryOperator(UnaryOperatorType.Not, new UnaryOperator(UnaryOperatorType.IsNull, property));
				case ClauseType.IsNullOrEmpty:
					return new FunctionOperator(FunctionOperatorType.IsNullOrEmpty, property);
				case ClauseType.IsNotNullOrEmpty:
					return new UnaryOperator(UnaryOperatorType.Not, new FunctionOperator(FunctionOperatorType.IsNullOrEmpty, property));
				case ClauseType.AnyOf:
					return new InOperator(property, operands);
				default:
					// Of the declared values, only NoneOf reaches this default.
					return new UnaryOperator(UnaryOperatorType.Not, new InOperator(property, operands));
			}
		}
	}
}
