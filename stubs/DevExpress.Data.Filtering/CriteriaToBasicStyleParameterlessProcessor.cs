// A working replacement for the unserved DevExpress.Data.Filtering library: writes a criteria tree back in the
// language CriteriaOperator.Parse reads, values inline.
using System;
using System.Globalization;
using System.Linq;

namespace DevExpress.Data.Filtering.Helpers
{
	public class CriteriaToBasicStyleParameterlessProcessor : IClientCriteriaVisitor
	{
		public static string ToString(CriteriaOperator criteria)
		{
			if (ReferenceEquals(criteria, null))
				return string.Empty;
			return (string)criteria.Accept(new CriteriaToBasicStyleParameterlessProcessor());
		}

		/// <summary>
		/// Operands that are themselves conditions are put in parentheses, so the text parses back to the same tree.
		/// </summary>
		string Process(CriteriaOperator operand, bool wrap)
		{
			if (ReferenceEquals(operand, null))
				return "Null";
			string result = (string)operand.Accept(this);
			if (wrap && (operand is GroupOperator || operand is BinaryOperator || operand is UnaryOperator || operand is InOperator || operand is BetweenOperator))
				return "(" + result + ")";
			return result;
		}

		static string GetOperatorText(BinaryOperatorType type)
		{
			switch (type)
			{
				case BinaryOperatorType.Equal:
					return "=";
				case BinaryOperatorType.NotEqual:
					return "<>";
				case BinaryOperatorType.Greater:
					return ">";
				case BinaryOperatorType.Less:
					return "<";
				case BinaryOperatorType.LessOrEqual:
					return "<=";
				case BinaryOperatorType.GreaterOrEqual:
					return ">=";
				case BinaryOperatorType.Like:
					return "Like";
			}
			// BitwiseAnd, BitwiseOr and BitwiseXor reach this throw, whereas DevExpress writes
			// them as '&', '|' and '^'.
			throw new NotSupportedException(type.ToString());
		}

		public object Visit(BetweenOperator theOperator)
		{
			return Process(theOperator.TestExpression, true) + " Between(" + Process(theOperator.BeginExpression, false) + ", " + Process(theOperator.EndExpression, false) + ")";
		}

		public object Visit(BinaryOperator theOperator)
		{
			return Process(theOperator.LeftOperand, true) + " " + GetOperatorText(theOperator.OperatorType) + " " + Process(theOperator.RightOperand, true);
		}

		public object Visit(UnaryOperator theOperator)
		{
			switch (theOperator.OperatorType)
			{
				case UnaryOperatorType.Not:
					return "Not " + Process(theOperator.Operand, true);
				case UnaryOperatorType.IsNull:
					return Process(theOperator.Operand, true) + " Is Null";
				case UnaryOperatorType.Minus:
					return "-" + Process(theOperator.Operand, true);
			}
			throw new NotSupportedException(theOperator.OperatorType.ToString());
		}

		public object Visit(InOperator theOperator)
		{
			return Process(theOperator.LeftOperand, true) + " In (" + string.Join(", ", theOperator.Operands.Select(op => Process(op, false))) + ")";
		}

		public object Visit(GroupOperator theOperator)
		{
			return string.Join(" " + theOperator.OperatorType + " ", theOperator.Operands.Select(op => Process(op, op is GroupOperator)));
		}

		public object Visit(OperandValue theOperand)
		{
			object value = theOperand.Value;
			if (value == null)
				return "Null";
			if (value is string || value is char)
				return "'" + value.ToString().Replace("'", "''") + "'";
			if (value is bool)
				return (bool)value ? "True" : "False";
			if (value is DateTime)
			{
				DateTime date = (DateTime)value;
				return "#" + date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "#";
			}
			if (value is Enum)
				return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
			if (value is double)
				return ((double)value).ToString("R", CultureInfo.InvariantCulture);
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public object Visit(FunctionOperator theOperator)
		{
			return theOperator.OperatorType + "(" + string.Join(", ", theOperator.Operands.Select(op => Process(op, false))) + ")";
		}

		public object Visit(OperandProperty theOperand)
		{
			return "[" + theOperand.PropertyName + "]";
		}

		public object Visit(AggregateOperand theOperand)
		{
			// DevExpress writes aggregates and joins back as criteria text; this stub throws for
			// both.
			throw new NotSupportedException();
		}

		public object Visit(JoinOperand theOperand)
		{
			throw new NotSupportedException();
		}
	}
}
