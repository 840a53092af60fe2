// A working replacement for the unserved DevExpress.Data.Filtering library: evaluates criteria in memory against
// objects whose properties are read through property descriptors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace DevExpress.Data.Filtering.Helpers
{
	public abstract class EvaluatorContextDescriptor
	{
		public abstract object GetPropertyValue(object source, string propertyName);
	}

	/// <summary>
	/// Reads the first name of a dotted path through the given descriptors and the rest through the values' own ones.
	/// </summary>
	public class EvaluatorContextDescriptorDefault : EvaluatorContextDescriptor
	{
		readonly PropertyDescriptorCollection properties;

		public EvaluatorContextDescriptorDefault(PropertyDescriptorCollection properties)
		{
			this.properties = properties;
		}

		public override object GetPropertyValue(object source, string propertyName)
		{
			string[] path = propertyName.Split('.');
			PropertyDescriptorCollection current = properties;
			object value = source;
			foreach (string name in path)
			{
				if (value == null)
					return null;
				PropertyDescriptor property = (current ?? TypeDescriptor.GetProperties(value)).Find(name, false);
				if (property == null)
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Property '{0}' not found.", propertyName));
				value = property.GetValue(value);
				current = null;
			}
			return value;
		}
	}

	public class EvaluatorContext
	{
		readonly EvaluatorContextDescriptor descriptor;
		readonly object source;

		public EvaluatorContext(EvaluatorContextDescriptor descriptor, object source)
		{
			this.descriptor = descriptor;
			this.source = source;
		}

		public object GetPropertyValue(string propertyName)
		{
			return descriptor.GetPropertyValue(source, propertyName);
		}
	}

	/// <summary>
	/// A Like pattern: '%' and '#' stand for any run of characters, '_' for one character, and brackets for one of
	/// the characters they hold, so "[#]" is a plain '#' (the filter box writes "#text#" for "holds text").
	/// </summary>
	public class LikeData
	{
		readonly Regex regex;

		public LikeData(string pattern, bool caseSensitive)
		{
			StringBuilder builder = new StringBuilder("^");
			for (int i = 0; i < pattern.Length; i++)
			{
				char c = pattern[i];
				int close = c == '[' ? pattern.IndexOf(']', i + 1) : -1;
				if (close > i + 1)
				{
					builder.Append('[');
					foreach (char member in pattern.Substring(i + 1, close - i - 1))
						builder.Append(member == '\\' || member == '^' || member == '-' ? "\\" + member : member.ToString());
					builder.Append(']');
					i = close;
				}
				else if (c == '%' || c == '#')
					builder.Append(".*");
				else if (c == '_')
					builder.Append('.');
				else
					builder.Append(Regex.Escape(c.ToString()));
			}
			builder.Append('$');
			regex = new Regex(builder.ToString(), RegexOptions.Singleline | (caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase | RegexOptions.CultureInvariant));
		}

		public bool Fit(string value)
		{
			return value != null && regex.IsMatch(value);
		}
	}

	public class LikeDataCache
	{
		readonly Dictionary<string, LikeData> cache = new Dictionary<string, LikeData>();
		readonly bool caseSensitive;

		public LikeDataCache(bool caseSensitive)
		{
			this.caseSensitive = caseSensitive;
		}

		public LikeData this[string pattern]
		{
			get
			{
				LikeData data;
				if (!cache.TryGetValue(pattern, out data))
				{
					data = new LikeData(pattern, caseSensitive);
					cache.Add(pattern, data);
				}
				return data;
			}
		}
	}

	/// <summary>
	/// Computes every node; comparisons and groups give bool, a null operand never fits an ordering comparison.
	/// </summary>
	public abstract class ExpressionEvaluatorCoreBase : IClientCriteriaVisitor
	{
		readonly bool caseSensitive;
		readonly LikeDataCache likeDataCache;

		protected ExpressionEvaluatorCoreBase(bool caseSensitive)
		{
			this.caseSensitive = caseSensitive;
			likeDataCache = new LikeDataCache(caseSensitive);
		}

		protected abstract EvaluatorContext GetCurrentContext();

		protected object Process(CriteriaOperator operand)
		{
			if (ReferenceEquals(operand, null))
				return null;
			return operand.Accept(this);
		}

		static bool IsTrue(object value)
		{
			return value is bool && (bool)value;
		}

		static bool IsNumeric(object value)
		{
			switch (Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return true;
			}
			return false;
		}

		int? Compare(object left, object right)
		{
			if (left == null || right == null)
				return null;
			if (left is string || right is string || left is char || right is char)
				return string.Compare(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture), !caseSensitive, CultureInfo.InvariantCulture);
			if (IsNumeric(left) && IsNumeric(right))
				return Convert.ToDouble(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(right, CultureInfo.InvariantCulture));
			if (left.GetType() != right.GetType() && right is IConvertible)
				right = left.GetType().IsEnum ? Enum.ToObject(left.GetType(), right) : Convert.ChangeType(right, left.GetType(), CultureInfo.InvariantCulture);
			return Comparer.Default.Compare(left, right);
		}

		bool AreEqual(object left, object right)
		{
			if (left == null || right == null)
				return left == null && right == null;
			return Compare(left, right) == 0;
		}

		public virtual object Visit(BetweenOperator theOperator)
		{
			object test = Process(theOperator.TestExpression);
			return Compare(test, Process(theOperator.BeginExpression)) >= 0 && Compare(test, Process(theOperator.EndExpression)) <= 0;
		}

		public virtual object Visit(BinaryOperator theOperator)
		{
			object left = Process(theOperator.LeftOperand);
			object right = Process(theOperator.RightOperand);
			switch (theOperator.OperatorType)
			{
				case BinaryOperatorType.Equal:
					return AreEqual(left, right);
				case BinaryOperatorType.NotEqual:
					return !AreEqual(left, right);
				case BinaryOperatorType.Greater:
					return Compare(left, right) > 0;
				case BinaryOperatorType.Less:
					return Compare(left, right) < 0;
				case BinaryOperatorType.LessOrEqual:
					return Compare(left, right) <= 0;
				case BinaryOperatorType.GreaterOrEqual:
					return Compare(left, right) >= 0;
				case BinaryOperatorType.Like:
					return left != null && right != null && likeDataCache[right.ToString()].Fit(left.ToString());
			}
			// The bitwise operator types land here and throw, where DevExpress computes them.
			throw new NotSupportedException(theOperator.OperatorType.ToString());
		}

		public virtual object Visit(UnaryOperator theOperator)
		{
			object operand = Process(theOperator.Operand);
			switch (theOperator.OperatorType)
			{
				case UnaryOperatorType.Not:
					return !IsTrue(operand);
				case UnaryOperatorType.IsNull:
					return operand == null;
				case UnaryOperatorType.Minus:
					return operand == null ? null : (object)(-Convert.ToDouble(operand, CultureInfo.InvariantCulture));
			}
			throw new NotSupportedException(theOperator.OperatorType.ToString());
		}

		public virtual object Visit(InOperator theOperator)
		{
			object left = Process(theOperator.LeftOperand);
			foreach (CriteriaOperator operand in theOperator.Operands)
			{
				if (AreEqual(left, Process(operand)))
					return true;
			}
			return false;
		}

		public virtual object Visit(GroupOperator theOperator)
		{
			bool isAnd = theOperator.OperatorType == GroupOperatorType.And;
			foreach (CriteriaOperator operand in theOperator.Operands)
			{
				if (IsTrue(Process(operand)) != isAnd)
					return !isAnd;
			}
			return isAnd;
		}

		public virtual object Visit(OperandValue theOperand)
		{
			return theOperand.Value;
		}

		public virtual object Visit(FunctionOperator theOperator)
		{
			object[] args = new object[theOperator.Operands.Count];
			for (int i = 0; i < args.Length; i++)
				args[i] = Process(theOperator.Operands[i]);
			string text = args.Length > 0 ? args[0] as string : null;
			StringComparison comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			switch (theOperator.OperatorType)
			{
				case FunctionOperatorType.IsNull:
					return args[0] == null;
				case FunctionOperatorType.IsNullOrEmpty:
					return args[0] == null || args[0].ToString().Length == 0;
				case FunctionOperatorType.Trim:
					return text == null ? null : text.Trim();
				case FunctionOperatorType.Len:
					return text == null ? null : (object)text.Length;
				case FunctionOperatorType.Upper:
					return text == null ? null : text.ToUpperInvariant();
				case FunctionOperatorType.Lower:
					return text == null ? null : text.ToLowerInvariant();
			}
			if (args[0] == null || args[1] == null)
				return false;
			string value = args[0].ToString();
			string part = args[1].ToString();
			switch (theOperator.OperatorType)
			{
				case FunctionOperatorType.StartsWith:
					return value.StartsWith(part, comparison);
				case FunctionOperatorType.EndsWith:
					return value.EndsWith(part, comparison);
				default:
					return value.IndexOf(part, comparison) >= 0;
			}
		}

		public virtual object Visit(OperandProperty theOperand)
		{
			return GetCurrentContext().GetPropertyValue(theOperand.PropertyName);
		}

		public virtual object Visit(AggregateOperand theOperand)
		{
			// DevExpress evaluates aggregates over collection properties, and joins; this stub
			// throws for both.
			throw new NotSupportedException();
		}

		public virtual object Visit(JoinOperand theOperand)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Properties are read from the last context on the stack; ExpressionEvaluator sets the stack for each row.
	/// </summary>
	public class ExpressionEvaluatorCore : ExpressionEvaluatorCoreBase
	{
		IList<EvaluatorContext> contextStack;

		public ExpressionEvaluatorCore(bool caseSensitive)
			: base(caseSensitive)
		{
		}

		protected override EvaluatorContext GetCurrentContext()
		{
			return contextStack[contextStack.Count - 1];
		}

		internal object Evaluate(EvaluatorContext context, CriteriaOperator criteria)
		{
			contextStack = new EvaluatorContext[] { context };
			try
			{
				return Process(criteria);
			}
			finally
			{
				contextStack = null;
			}
		}
	}

	public class ExpressionEvaluator
	{
		readonly EvaluatorContextDescriptor descriptor;
		readonly CriteriaOperator criteria;
		readonly ExpressionEvaluatorCore evaluatorCore;

		public ExpressionEvaluator(PropertyDescriptorCollection properties, CriteriaOperator criteria, bool caseSensitive)
		{
			descriptor = new EvaluatorContextDescriptorDefault(properties);
			this.criteria = criteria;
			evaluatorCore = new ExpressionEvaluatorCore(caseSensitive);
		}

		public object Evaluate(object theObject)
		{
			return evaluatorCore.Evaluate(new EvaluatorContext(descriptor, theObject), criteria);
		}

		public bool Fit(object theObject)
		{
			object result = Evaluate(theObject);
			return result is bool && (bool)result;
		}
	}
}
