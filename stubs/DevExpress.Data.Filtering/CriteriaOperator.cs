// A working replacement for the unserved DevExpress.Data.Filtering library: the criteria tree and its visitors.
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Data.Filtering.Helpers;

namespace DevExpress.Data.Filtering
{
	public interface ICriteriaVisitor
	{
		object Visit(BetweenOperator theOperator);
		object Visit(BinaryOperator theOperator);
		object Visit(UnaryOperator theOperator);
		object Visit(InOperator theOperator);
		object Visit(GroupOperator theOperator);
		object Visit(OperandValue theOperand);
		object Visit(FunctionOperator theOperator);
	}

	public interface IClientCriteriaVisitor : ICriteriaVisitor
	{
		object Visit(AggregateOperand theOperand);
		object Visit(OperandProperty theOperand);
		object Visit(JoinOperand theOperand);
	}

	/// <summary>
	/// DevExpress also defines the arithmetic types Plus, Minus, Multiply, Divide and Modulo; this
	/// stub has none of them, so such criteria cannot be built here.
	/// </summary>
	public enum BinaryOperatorType { Equal, NotEqual, Greater, Less, LessOrEqual, GreaterOrEqual, Like, BitwiseAnd, BitwiseOr, BitwiseXor }

	/// <summary>
	/// DevExpress also has BitwiseNot and Plus; this stub has only these three types.
	/// </summary>
	public enum UnaryOperatorType { Not, IsNull, Minus }

	public enum GroupOperatorType { And, Or }

	/// <summary>
	/// DevExpress lists many more functions, such as Iif, Concat and Substring; only these nine
	/// exist here, and the parser rejects any other name as an unknown function.
	/// </summary>
	public enum FunctionOperatorType { IsNull, IsNullOrEmpty, Trim, Len, Upper, Lower, StartsWith, EndsWith, Contains }

	public abstract class CriteriaOperator
	{
		public abstract object Accept(ICriteriaVisitor visitor);

		public static CriteriaOperator Parse(string criteria, params object[] parameters)
		{
			return new CriteriaParser(criteria, parameters).Parse();
		}

		/// <summary>
		/// Null operands are dropped; a single remaining operand is returned as it is.
		/// </summary>
		public static CriteriaOperator And(params CriteriaOperator[] operands)
		{
			GroupOperator group = new GroupOperator(GroupOperatorType.And, operands);
			group.Operands.RemoveAll(op => ReferenceEquals(op, null));
			switch (group.Operands.Count)
			{
				case 0:
					return null;
				case 1:
					return group.Operands[0];
			}
			return group;
		}

		public override string ToString()
		{
			return CriteriaToBasicStyleParameterlessProcessor.ToString(this);
		}
	}

	public class CriteriaOperatorCollection : List<CriteriaOperator>
	{
	}

	public class OperandProperty : CriteriaOperator
	{
		public OperandProperty(string propertyName)
		{
			PropertyName = propertyName;
		}

		public string PropertyName { get; set; }

		public override object Accept(ICriteriaVisitor visitor)
		{
			return ((IClientCriteriaVisitor)visitor).Visit(this);
		}
	}

	public class OperandValue : CriteriaOperator
	{
		object value;

		public OperandValue()
		{
		}

		public OperandValue(object value)
		{
			this.value = value;
		}

		public virtual object Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object Accept(ICriteriaVisitor visitor)
		{
			return visitor.Visit(this);
		}
	}

	public class BinaryOperator : CriteriaOperator
	{
		public BinaryOperator(CriteriaOperator leftOperand, CriteriaOperator rightOperand, BinaryOperatorType type)
		{
			LeftOperand = leftOperand;
			RightOperand = rightOperand;
			OperatorType = type;
		}

		public BinaryOperator(string propertyName, object value, BinaryOperatorType type)
			: this(new OperandProperty(propertyName), new OperandValue(value), type)
		{
		}

		public BinaryOperator(string propertyName, object value)
			: this(propertyName, value, BinaryOperatorType.Equal)
		{
		}

		public CriteriaOperator LeftOperand { get; set; }
		public CriteriaOperator RightOperand { get; set; }
		public BinaryOperatorType OperatorType { get; set; }

		public override object Accept(ICriteriaVisitor visitor)
		{
			return visitor.Visit(this);
		}
	}

	public class UnaryOperator : CriteriaOperator
	{
		public UnaryOperator(UnaryOperatorType operatorType, CriteriaOperator operand)
		{
			OperatorType = operatorType;
			Operand = operand;
		}

		public CriteriaOperator Operand { get; set; }
		public UnaryOperatorType OperatorType { get; set; }

		public override object Accept(ICriteriaVisitor visitor)
		{
			return visitor.Visit(this);
		}
	}

	public class GroupOperator : CriteriaOperator
	{
		readonly CriteriaOperatorCollection operands = new CriteriaOperatorCollection();

		public GroupOperator(GroupOperatorType type, IEnumerable<CriteriaOperator> operands)
		{
			OperatorType = type;
			this.operands.AddRange(operands);
		}

		public GroupOperator(GroupOperatorType type, params CriteriaOperator[] operands)
			: this(type, (IEnumerable<CriteriaOperator>)operands)
		{
		}

		public GroupOperatorType OperatorType { get; set; }

		public CriteriaOperatorCollection Operands
		{
			get { return operands; }
		}

		public override object Accept(ICriteriaVisitor visitor)
		{
			return visitor.Visit(this);
		}
	}

	public class InOperator : CriteriaOperator
	{
		readonly CriteriaOperatorCollection operands = new CriteriaOperatorCollection();

		public InOperator(CriteriaOperator leftOperand, IEnumerable<CriteriaOperator> operands)
		{
			LeftOperand = leftOperand;
			this.operands.AddRange(operands);
		}

		public InOperator(string propertyName, ICollection values)
		{
			LeftOperand = new OperandProperty(propertyName);
			foreach (object value in values)
				operands.Add(new OperandValue(value));
		}

		public CriteriaOperator LeftOperand { get; set; }

		public CriteriaOperatorCollection Operands
		{
			get { return operands; }
		}

		public override object Accept(ICriteriaVisitor visitor)
		{
			return visitor.Visit(this);
		}
	}

	public class BetweenOperator : CriteriaOperator
	{
		public BetweenOperator(CriteriaOperator testExpression, CriteriaOperator beginExpression, CriteriaOperator endExpression)
		{
			TestExpression = testExpression;
			BeginExpression = beginExpression;
			EndExpression = endExpression;
		}

		public CriteriaOperator TestExpression { get; set; }
		public CriteriaOperator BeginExpression { get; set; }
		public CriteriaOperator EndExpression { get; set; }

		public override object Accept(ICriteriaVisitor visitor)
		{
			return visitor.Visit(this);
		}
	}

	public class FunctionOperator : CriteriaOperator
	{
		readonly CriteriaOperatorCollection operands = new CriteriaOperatorCollection();

		public FunctionOperator(FunctionOperatorType operatorType, params CriteriaOperator[] operands)
		{
			OperatorType = operatorType;
			this.operands.AddRange(operands);
		}

		public FunctionOperatorType OperatorType { get; set; }

		public CriteriaOperatorCollection Operands
		{
			get { return operands; }
		}

		public override object Accept(ICriteriaVisitor visitor)
		{
			return visitor.Visit(this);
		}
	}

	/// <summary>
	/// Named by the visitors only; the parser never builds one.
	/// </summary>
	public class AggregateOperand : CriteriaOperator
	{
		/// <summary>
		/// Unlike DevExpress, this class carries no collection property, condition or aggregate
		/// type, so it cannot describe an aggregate; both visitors in this stub throw on it.
		/// </summary>
		public override object Accept(ICriteriaVisitor visitor)
		{
			return ((IClientCriteriaVisitor)visitor).Visit(this);
		}
	}

	/// <summary>
	/// Named by the visitors only; the parser never builds one.
	/// </summary>
	public class JoinOperand : CriteriaOperator
	{
		/// <summary>
		/// As with AggregateOperand, this stub holds no join data, unlike DevExpress, and both
		/// visitors here throw on it.
		/// </summary>
		public override object Accept(ICriteriaVisitor visitor)
		{
			return ((IClientCriteriaVisitor)visitor).Visit(this);
		}
	}
}
