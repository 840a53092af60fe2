// BLToolkit: a working replacement over linq2db. The BLToolkit.Data.Linq insert/update/delete extensions the
// project calls, each handed on to linq2db's LinqExtensions / DataExtensions.
using System;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Linq;

namespace BLToolkit.Data.Linq
{
	public static class Extensions
	{
		public static int Insert<T>(this ITable<T> target, Expression<Func<T>> setter) where T : notnull
		{
			return LinqExtensions.Insert(target, setter);
		}

		public static object InsertWithIdentity<T>(this ITable<T> target, Expression<Func<T>> setter) where T : notnull
		{
			return LinqExtensions.InsertWithIdentity(target, setter);
		}

		public static IValueInsertable<T> Into<T>(this IDataContext dataContext, ITable<T> target) where T : notnull
		{
			return LinqExtensions.Into(dataContext, target);
		}

		public static IValueInsertable<T> Into<T>(this ITable<T> target) where T : notnull
		{
			return LinqExtensions.Into(target.DataContext, target);
		}

		public static IValueInsertable<T> Value<T, TV>(this IValueInsertable<T> source, Expression<Func<T, TV>> field, TV value)
		{
			return LinqExtensions.Value(source, field, value);
		}

		public static IValueInsertable<T> Value<T, TV>(this IValueInsertable<T> source, Expression<Func<T, TV>> field, Expression<Func<TV>> value)
		{
			return LinqExtensions.Value(source, field, value);
		}

		public static int Insert<T>(this IValueInsertable<T> source)
		{
			return LinqExtensions.Insert(source);
		}

		public static IUpdatable<T> Set<T, TV>(this IQueryable<T> source, Expression<Func<T, TV>> extract, TV value)
		{
			return LinqExtensions.Set(source, extract, value);
		}

		public static IUpdatable<T> Set<T, TV>(this IQueryable<T> source, Expression<Func<T, TV>> extract, Expression<Func<T, TV>> update)
		{
			return LinqExtensions.Set(source, extract, update);
		}

		public static IUpdatable<T> Set<T, TV>(this IQueryable<T> source, Expression<Func<T, TV>> extract, Expression<Func<TV>> update)
		{
			return LinqExtensions.Set(source, extract, update);
		}

		public static IUpdatable<T> Set<T, TV>(this IUpdatable<T> source, Expression<Func<T, TV>> extract, TV value)
		{
			return LinqExtensions.Set(source, extract, value);
		}

		public static IUpdatable<T> Set<T, TV>(this IUpdatable<T> source, Expression<Func<T, TV>> extract, Expression<Func<T, TV>> update)
		{
			return LinqExtensions.Set(source, extract, update);
		}

		public static IUpdatable<T> Set<T, TV>(this IUpdatable<T> source, Expression<Func<T, TV>> extract, Expression<Func<TV>> update)
		{
			return LinqExtensions.Set(source, extract, update);
		}

		public static int Update<T>(this IUpdatable<T> source)
		{
			return LinqExtensions.Update(source);
		}

		public static int Update<T>(this IQueryable<T> source, Expression<Func<T, T>> setter)
		{
			return LinqExtensions.Update(source, setter);
		}

		public static int Delete<T>(this IQueryable<T> source)
		{
			return LinqExtensions.Delete(source);
		}
	}
}
