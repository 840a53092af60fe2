/*
 * Internal Func and Action delegates. Inside this namespace, the names Func and Action resolve to
 * these types before System's.
 */
using System;
using System.Reflection.Emit;

namespace HttpServer.Tools.Properties
{
    internal delegate TResult Func<TResult>();
    internal delegate TResult Func<T1, TResult>(T1 value1);
    internal delegate void Action<T1, T2>(T1 value1, T2 value2);
}
