/*
 * Entry points that turn an expression string, together with its values, into a LINQ expression
 * tree through DynamicParser, and that build property classes at run time through the shared
 * DynamicClassFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection.Emit;

namespace System.Linq.Dynamic
{
	public static class DynamicExpression
	{
		public static Expression Parse(Type resultType, string expression, params Object[] values)
		{
			DynamicParser expressionParser = new DynamicParser(null, expression, values);
			return expressionParser.Parse(resultType);
		}

		/// <summary>
		/// Wraps a single parameter of itType, with an empty name, and hands it to the array
		/// overload.
		/// </summary>
		public static LambdaExpression ParseLambda(Type itType, Type resultType, string expression, params Object[] values)
		{
			ParameterExpression[] array = new ParameterExpression[1];
			array[0] = Expression.Parameter(itType, string.Empty);
			return ParseLambda(array, resultType, expression, values);
		}

		/// <summary>
		/// The parsed body and the given parameters together become a LambdaExpression.
		/// </summary>
		public static LambdaExpression ParseLambda(ParameterExpression[] parameters, Type resultType, string expression, params Object[] values)
		{
			DynamicParser expressionParser = new DynamicParser(parameters, expression, values);
			return Expression.Lambda(expressionParser.Parse(resultType), parameters);
		}

		/// <summary>
		/// The cast requires the built lambda to have exactly the Func&lt;T, S&gt; shape.
		/// </summary>
		public static Expression<Func<T, S>> ParseLambda<T, S>(string expression, params Object[] values)
		{
			return (Expression<Func<T, S>>)ParseLambda(typeof(T), typeof(S), expression, values);
		}

		/// <summary>
		/// Both overloads go through the same factory instance.
		/// </summary>
		public static Type CreateClass(params DynamicProperty[] properties)
		{
			return DynamicClassFactory.Instance.GetDynamicClass(properties);
		}

		public static Type CreateClass(IEnumerable<DynamicProperty> properties)
		{
			DynamicClassFactory instance = DynamicClassFactory.Instance;
			return instance.GetDynamicClass(properties);
		}
	}

}
