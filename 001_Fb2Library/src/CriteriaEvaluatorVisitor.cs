/*
 * Evaluates a DevExpress CriteriaOperator against a row object and returns a bool. It wraps an
 * ExpressionEvaluatorCore and uses reflection to reach two of its non-public fields. The context
 * stack is swapped in for each evaluation, and the Like-pattern cache is reused by the Like
 * branch. Between, Equal, NotEqual, Like, In and Not are evaluated here with this class's own
 * loose comparison rules. Every other node kind is handed to the wrapped evaluator.
 */
using System;
using System.Collections;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using FieldInfo = System.Reflection.FieldInfo;

internal sealed class CriteriaEvaluatorVisitor : IClientCriteriaVisitor, ICriteriaVisitor
{
	private readonly IClientCriteriaVisitor visitor;
	private readonly EvaluatorContextDescriptor descriptor;
	private readonly CriteriaOperator criteria;
	/// <summary>
	/// Handle to the wrapped evaluator's private context stack; EvaluateInContext writes a
	/// one-element array into it before processing and null afterwards.
	/// </summary>
	private readonly FieldInfo currentContextStackField;
	private readonly LikeDataCache _likeDataCache;

	public CriteriaEvaluatorVisitor(EvaluatorContextDescriptor descriptor, CriteriaOperator criteria)
	{
		visitor=new ExpressionEvaluatorCore(true);
		this.descriptor = descriptor;
		this.criteria = criteria;
		currentContextStackField = typeof(ExpressionEvaluatorCore).GetField("contextStack", BindingFlags.Instance | BindingFlags.NonPublic);
		FieldInfo _likeDataCacheField = typeof(ExpressionEvaluatorCoreBase).GetField("likeDataCache", BindingFlags.Instance | BindingFlags.NonPublic);
		// Read once, so the Like branch looks up patterns in the same cache that the wrapped
		// evaluator owns.
		_likeDataCache = (LikeDataCache)_likeDataCacheField.GetValue(visitor);
	}

	public bool Evaluate(object row)
	{
		return Evaluate(new EvaluatorContext(descriptor, row));
	}

	private bool Evaluate(EvaluatorContext context)
	{
		// The result is cast straight to bool, so a criteria that yields null or a non-bool value
		// throws here.
		return (bool)EvaluateInContext(context);
	}

	public object EvaluateInContext(EvaluatorContext context)
	{
		try
		{
			// Delegated Visit calls run while this stack holds the row context. The finally clears
			// it even when evaluation throws, so no row stays attached to the evaluator after the
			// call.
			currentContextStackField.SetValue(visitor, new[] { context });
			return Process(criteria);
		}
		finally
		{
			currentContextStackField.SetValue(visitor, null);
		}
	}

	private object Process(CriteriaOperator operand)
	{
		if(ReferenceEquals(operand, null))
			return null;
		object result = operand.Accept(this);
		// DBNull from any node is turned into null, so Compare and the Not and Like branches only
		// have to test for null.
		if(result == System.DBNull.Value)
			return null;
		return result;
	}

	/// <summary>
	/// Orders two values: two nulls are equal and null sorts before any non-null value. A
	/// non-string enumerable on the left matches when any element equals the right side, otherwise
	/// it gives 1. A string right side turns the left into its ToString text; otherwise the right
	/// is converted to the left's type. Example: Compare(5, "5", true) makes 5 into "5", but type0
	/// was read as int before that, so the Equals path runs and returns 0.
	/// </summary>
	private static int Compare(object obj0, object obj1, bool exactMatchForString)
	{
		if(obj0 == null)
		{
			if(obj1 == null)
				return 0;
			else
				return -1;
		}
		if(obj1 == null)
			return 1;
		var obj0_ = obj0 as System.Collections.IEnumerable;
		if(obj0_ != null && !(obj0_ is string))
		{
			foreach(var item0 in obj0_)
			{
				if(Compare(item0, obj1, exactMatchForString) == 0)
					return 0;
			}
			return 1;
		}
		var type1 = obj1.GetType();
		var type0 = obj0.GetType();
		if(type1 == typeof(string))
		{
			obj0 = obj0.ToString();
		}
		else
		{
			obj1 = CorrectOperand(obj1, type1, type0);
		}
		if(type0 == typeof(string))
		{
			// Case-sensitive comparison using the invariant culture.
			return string.Compare((string)obj0, (string) obj1, false, System.Globalization.CultureInfo.InvariantCulture);
		}
		else
		if(exactMatchForString)
		{
			// Exact mode only reports equal (0) or not equal (-1), so it serves equality tests but
			// not ordering.
			if(!(obj0.Equals(obj1)))
				return -1;
			return 0;
		}
		return Comparer.Default.Compare(obj0, obj1);
	}

	/// <summary>
	/// Converts obj to type0. Enums are built by name from strings or by Enum.ToObject from
	/// numbers, and other IConvertible values go through Convert.ChangeType with the invariant
	/// culture (int 3 against a long becomes 3L). Anything else comes back unchanged, and failed
	/// conversions throw from Enum or Convert.
	/// </summary>
	private static object CorrectOperand(object obj, Type obj1Type,Type type0)
	{
		Type type1 = obj1Type;
		if(type1 == type0)
			return obj;
		if(type0.IsEnum)
		{
			if(obj1Type == typeof(string))
			{
				return System.Enum.Parse(type0, (string)obj, false);
			}
			return System.Enum.ToObject(type0, obj);
		}
		else
		if(obj is IConvertible)
			return System.Convert.ChangeType(obj, type0, System.Globalization.CultureInfo.InvariantCulture);
		return obj;
	}

	#region IClientCriteriaVisitor Members

	/// <summary>
	/// True when Begin &lt;= Test &lt;= End under the non-exact Compare, with both ends inclusive;
	/// a null bound sorts below every value.
	/// </summary>
	public object Visit(BetweenOperator theOperator)
	{
		object testTo = Process(theOperator.TestExpression);
		if (Compare(testTo, Process(theOperator.BeginExpression), false) < 0)
		{
			return false;
		}
		if (Compare(testTo, Process(theOperator.EndExpression), false) > 0)
		{
			return false;
		}
		return true;
	}

	public object Visit(BinaryOperator theOperator)
	{
		switch (theOperator.OperatorType)
		{
			case BinaryOperatorType.Equal:
			case BinaryOperatorType.NotEqual:
			case BinaryOperatorType.Like:
				object lOp = Process(theOperator.LeftOperand);
				object rop = Process(theOperator.RightOperand);
				switch (theOperator.OperatorType)
				{
					case BinaryOperatorType.Equal:
						// Equal and NotEqual use exact matching, so mismatched non-string values
						// are simply unequal rather than ordered.
						return Compare(lOp, rop, true) == 0;
					case BinaryOperatorType.NotEqual:
						return !(Compare(lOp, rop, true) == 0);
					case BinaryOperatorType.Like:
						// Like is false when either side is null. For a list on the left, any item
						// whose text fits the pattern gives true; failing that, the whole value's
						// ToString is tested.
						if (lOp != null && rop != null)
						{
							var list = lOp as IList;
							if(list!=null)
							{
								foreach (var item in list)
								{
									if(_likeDataCache[rop.ToString()].Fit(item.ToString()))
										return true;
								}
							}

							return _likeDataCache[rop.ToString()].Fit(lOp.ToString());
						}
						return false;
				}
				return false;
		}
		// Binary operator types other than Equal, NotEqual and Like are evaluated by the wrapped
		// evaluator.
		return visitor.Visit(theOperator);
	}

	public object Visit(UnaryOperator theOperator)
	{
		switch(theOperator.OperatorType)
		{
			case UnaryOperatorType.Not:
				object operand = Process(theOperator.Operand);
				// Not keeps null as null, giving three-valued logic; a non-null operand that is
				// not a bool throws on the cast.
				if(operand != null)
					return !((bool)operand);
				return null;
		}
		return visitor.Visit(theOperator);
	}

	public object Visit(InOperator theOperator)
	{
		object lOp = Process(theOperator.LeftOperand);
		// Each listed operand is compared exactly, in order, stopping at the first match; an empty
		// list gives false.
		foreach(CriteriaOperator crit in theOperator.Operands)
		{
			if(Compare(lOp, Process(crit), true) == 0)
				return true;
		}
		return false;
	}

	/// <summary>
	/// This node kind and the ones below are evaluated entirely by the wrapped evaluator.
	/// </summary>
	public object Visit(GroupOperator theOperator)
	{
		return visitor.Visit(theOperator);
	}

	public object Visit(OperandValue theOperand)
	{
		return visitor.Visit(theOperand);
	}

	public object Visit(FunctionOperator theOperator)
	{
		return visitor.Visit(theOperator);
	}

	public object Visit(AggregateOperand operand)
	{
		return visitor.Visit(operand);
	}

	public object Visit(OperandProperty theOperand)
	{
		return visitor.Visit(theOperand);
	}

	public object Visit(JoinOperand theOperand)
	{
		return visitor.Visit(theOperand);
	}

	#endregion

}
