using System;
using System.Linq.Expressions;
using System.Reflection;

/// <summary>
/// Builds the member bindings of an "i => new T { ... }" update expression from property
/// selectors, each bound to a constant value.
/// </summary>
internal static class MemberBindingBuilder<T>
{
	/// <summary>
	/// The selected property bound to its value in source.
	/// </summary>
	public static MemberBinding Bind<TValue>(T source, Expression<Func<T, TValue>> property)
	{
		return BindValue(property, property.Compile()(source));
	}

	public static MemberBinding BindValue<TValue>(Expression<Func<T, TValue>> property, TValue value)
	{
		MemberInfo member = ((MemberExpression)property.Body).Member;
		return Expression.Bind(member, Expression.Constant(value, typeof(TValue)));
	}
}
