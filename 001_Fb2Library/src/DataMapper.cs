/*
 * Maps database commands to results: a single value, a list of values, a single entity or a list
 * of entities, exported as one shared IDataMapper instance. Each method rejects a null command
 * with ArgumentNullException, then wraps the command and delegates the reading to the wrapper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.Common;
using Fb2Library.Services;

[PartCreationPolicy(CreationPolicy.Shared)]
[Export(typeof(IDataMapper))]
internal sealed class DataMapper : IDataMapper
{
    public T ExecuteScalar<T>(DbCommand command)
    {
        if (command == null)
        {
            throw new ArgumentNullException(StringTable.GetString(2004196570));
        }

        return new DbCommandWrapper(command, false).ReadFirstValue<T>();
    }

    public List<T> ExecuteScalarList<T>(DbCommand command)
    {
        if (command == null)
        {
            throw new ArgumentNullException(StringTable.GetString(2004196570));
        }

        return new DbCommandWrapper(command, false).ReadList<T>();
    }

    /// <summary>
    /// Entity types need a public parameterless constructor and must be classes, as the constraint
    /// requires.
    /// </summary>
    public T ExecuteObject<T>(DbCommand command) where T : class, new()
    {
        if (command == null)
        {
            throw new ArgumentNullException(StringTable.GetString(2004196570));
        }

        return new DbCommandWrapper(command, false).ReadFirstEntity<T>();
    }

    public List<T> ExecuteList<T>(DbCommand command) where T : class, new()
    {
        if (command == null)
        {
            throw new ArgumentNullException(StringTable.GetString(2004196570));
        }

        return new DbCommandWrapper(command, false).ReadEntities<T>();
    }
}
