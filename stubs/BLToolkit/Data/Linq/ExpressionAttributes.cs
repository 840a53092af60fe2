// BLToolkit: a working replacement over linq2db. The attributes that give a method its SQL inside a query; each is
// linq2db's own attribute under BLToolkit's name, so linq2db translates the call.
using System;

namespace BLToolkit.Data.Linq
{
	/// <summary>The call is replaced by the expression the named static method returns (for the named provider, if any).</summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
	public class MethodExpressionAttribute : LinqToDB.ExpressionMethodAttribute
	{
		public MethodExpressionAttribute(string methodName) : base(methodName)
		{
		}

		public MethodExpressionAttribute(string sqlProvider, string methodName) : base(sqlProvider, methodName)
		{
		}
	}

	/// <summary>Marks a method that returns an expression for MethodExpression; linq2db needs no mark.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ExpressionSourceAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
	public class SqlExpressionAttribute : LinqToDB.Sql.ExpressionAttribute
	{
		public SqlExpressionAttribute(string expression, params int[] argIndices) : base(expression, argIndices)
		{
		}

		public SqlExpressionAttribute(string sqlProvider, string expression, params int[] argIndices) : base(sqlProvider, expression, argIndices)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
	public class SqlFunctionAttribute : LinqToDB.Sql.FunctionAttribute
	{
		public SqlFunctionAttribute(string name) : base(name)
		{
		}
	}
}
