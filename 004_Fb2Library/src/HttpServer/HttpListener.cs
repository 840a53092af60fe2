/*
 * Delegate that builds an object of a given Type from an array of arguments.
 */
using System;

namespace HttpServer
{
    public delegate object FactoryMethod(Type type, object[] arguments);
}
