/*
 * Wraps a DbCommand behind IDbCommand and passes every interface member straight through to it. It
 * also adds helpers that execute the command and turn the rows into values, tuples, lists or
 * entity objects. Value helpers get a converter from MapValueReaders for each column's reported
 * field type and the requested type. Entity helpers look up the type's EntityMetadata entry, match
 * result columns to its fields by name through a RoutingPropertyMap, and apply the mapper
 * EntryRegistry returns for the column type and property type. Each executing helper closes its
 * reader before returning, except OpenReader, which hands the open reader to an ObjectReader that
 * the caller must dispose.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using Fb2Library;
using Fb2Library.Mapping;

public sealed class DbCommandWrapper : IDbCommand
{
 #region Fields
 private readonly DbCommand _command;
 /// <summary>
 /// When false, Dispose leaves the wrapped command untouched so that whoever created it can keep
 /// using it; the one-argument constructor sets it to true.
 /// </summary>
 private readonly bool _disposeCommand;
 #endregion

 #region Constructors
 internal DbCommandWrapper(DbCommand command)
  : this(command, true)
 {
 }

 internal DbCommandWrapper(DbCommand command, bool disposeCommand)
 {
  // Every member below dereferences _command without its own check, so rejecting null here is what
  // lets them do that.
  if (command == null)
   throw new ArgumentNullException("command");

  _command = command;
  _disposeCommand = disposeCommand;
 }

 #endregion

 #region IDbCommand Members
 public void Cancel()
 {
  _command.Cancel();
 }

 [Localizable(false)]
 public string CommandText
 {
  get { return _command.CommandText; }
  set { _command.CommandText = value; }
 }

 public int CommandTimeout
 {
  get { return _command.CommandTimeout; }
  set { _command.CommandTimeout = value; }
 }

 public CommandType CommandType
 {
  get { return _command.CommandType; }
  set { _command.CommandType = value; }
 }

 public IDbConnection Connection
 {
  get { return _command.Connection; }
  // DbCommand's own Connection property is typed DbConnection, so assigning an IDbConnection goes
  // through the interface implementation, which accepts the wider type.
  set { ((IDbCommand)_command).Connection = value; }
 }

 public IDbDataParameter CreateParameter()
 {
  return _command.CreateParameter();
 }

 public int ExecuteNonQuery()
 {
  return _command.ExecuteNonQuery();
 }

 public IDataReader ExecuteReader(CommandBehavior behavior)
 {
  return _command.ExecuteReader(behavior);
 }

 public IDataReader ExecuteReader()
 {
  return _command.ExecuteReader();
 }

 public object ExecuteScalar()
 {
  return _command.ExecuteScalar();
 }

 /// <summary>
 /// The explicit interface version satisfies IDbCommand, while the public property below exposes
 /// the same collection as a DbParameterCollection so callers need no cast.
 /// </summary>
 IDataParameterCollection IDbCommand.Parameters
 {
  get { return _command.Parameters; }
 }

 public DbParameterCollection Parameters
 {
  get { return _command.Parameters; }
 }

 public void Prepare()
 {
  _command.Prepare();
 }

 public IDbTransaction Transaction
 {
  get { return _command.Transaction; }
  set { ((IDbCommand)_command).Transaction = value; }
 }

 public UpdateRowSource UpdatedRowSource
 {
  get { return _command.UpdatedRowSource; }
  set { _command.UpdatedRowSource = value; }
 }
 #endregion

 #region IDisposable Members
 public void Dispose()
 {
  if (_disposeCommand)
  {
   _command.Dispose();
  }
 }
 #endregion

 #region DapperSite Extensions
 /// <summary>
 /// The converter is chosen per call from the column's reported type and T; when none is registered
 /// for that pair the value silently becomes default(T) rather than throwing.
 /// </summary>
 private static T Read<T>(IDataReader reader, DataReaderMapSource context, int index)
 {
  var readerType = reader.GetFieldType(index);
  var converter = MapValueReaders.GetReader<T>(readerType, typeof(T));
  if (converter != null)
   return converter.Map(context, reader, index);
  return default(T);
 }

 /// <summary>
 /// Execute a query and map it's first result only to a single object.
 /// </summary>
 /// <typeparam name="T">The type to return.</typeparam>

 public T ReadFirstValue<T>()
 {
  DataReaderMapSource context = null;
  var val = default(T);
  using(var reader = _command.ExecuteReader(CommandBehavior.SingleRow))
  {
   // A command that produces no result set reports zero fields, and that case throws instead of
   // being confused with an empty result.
   if (reader.FieldCount <= 0)
    throw new InvalidOperationException(string.Empty);
   try
   {
    context = new DataReaderMapSource(reader);

    // An empty result gives default(T), so for value types a missing row and a stored zero look
    // the same to the caller.
    if (!reader.Read())
     return default(T);
    val = Read<T>(reader, context, 0);
   }
   finally
   {
    // Close runs even when mapping throws, and the using block then disposes the reader as well.
    reader.Close();
   }
  }
  return val;
 }

 /// <summary>
 /// Execute a query and map the first two columns of its first row to a tuple.
 /// </summary>
 /// <typeparam name="T1">The first type to return.</typeparam>
 /// <typeparam name="T2">The second type to return.</typeparam>
 public Tuple<T1, T2> ReadFirstTuple<T1, T2>()
 {
  DataReaderMapSource context = null;
  T1 v1;

  using (var reader = _command.ExecuteReader(CommandBehavior.SingleRow))
  {
   if (reader.FieldCount <= 0)
    throw new InvalidOperationException(string.Empty);

   try
   {
    context = new DataReaderMapSource(reader);
    // With no row, both tuple items are defaults; the tuple itself is never null.
    if (!reader.Read())
     return System.Tuple.Create(default(T1), default(T2));
    v1 = Read<T1>(reader, context, 0);
    // T1 is read from column 0 before T2 from column 1, so both come from the same single row.
    return System.Tuple.Create(v1, Read<T2>(reader, context, 1));
   }
   finally
   {
    reader.Close();
   }
  }
 }

 /// <summary>
 /// Execute a query and map the first column of each row to a list.
 /// </summary>
 /// <typeparam name="T">The type to return.</typeparam>
 public System.Collections.Generic.List<T> ReadList<T>()
 {
  var list = new System.Collections.Generic.List<T>();
  DataReaderMapSource context = null;

  using (var reader = _command.ExecuteReader(CommandBehavior.SingleResult))
  {
   if (reader.FieldCount <= 0)
    throw new InvalidOperationException(string.Empty);

   try
   {
    context = new DataReaderMapSource(reader);
    // The converter is resolved once from column 0's type and reused for every row, since a single
    // result set keeps one type per column.
    var readerType = reader.GetFieldType(0);
    var converter = MapValueReaders.GetReader<T>(readerType, typeof(T));
    while (reader.Read())
    {
     // A row without a converter still adds default(T), so the list always has one entry per row
     // read.
     T item = default(T);
     if (converter != null)
      item = converter.Map(context, reader, 0);
     list.Add(item);
    }
   }
   finally
   {
    reader.Close();
   }
  }
  return list;
 }

 /// <summary>
 /// Execute a query and map it's result rows to a single object.
 /// </summary>
 /// <typeparam name="T">The type to return.</typeparam>
 public T ReadFirstEntity<T>() where T : class, new()
 {
  var entityInfo = EntityMetadata.Metadata.TryGet(typeof (T));
  if(entityInfo == null)
  {
   throw new InvalidOperationException(string.Empty);
  }

  var val = default(T);
  DataReaderMapSource context;

  using(var reader = _command.ExecuteReader(CommandBehavior.SingleRow))
  {
   try
   {
    context = new DataReaderMapSource(reader);
    var routing = new RoutingPropertyMap(entityInfo);

    // Each row read replaces val with a fresh object, so the result is the last row mapped, or
    // null when the query returns no rows.
    while (reader.Read())
    {
     val = new T();
     for (int i=0; i < reader.FieldCount; i++)
     {

      var readerType = reader.GetFieldType(i);
      // A negative ordinal means no entity field matches this column name, and the column is
      // skipped.
      var index = routing.GetOrdinal(reader.GetName(i));
      if(index < 0)
       continue;

      var mapper = EntryRegistry.GetDapperMapper(readerType, entityInfo.Fields[index].PropertyType);
      if (mapper != null)
       mapper.Map(context, reader, i, routing, val, index);
     }
    }
   }
   finally
   {
    reader.Close();
   }


  }

  return val;
 }

 /// <summary>
 /// Map the current row of the reader to a single object.
 /// </summary>
 /// <typeparam name="T">The type to return.</typeparam>
 public static T MapEntity<T>(IDataReader reader) where T : class, new()
 {
  if (reader == null)
   throw new ArgumentNullException("reader");


  var entityInfo = EntityMetadata.Metadata.TryGet(typeof (T));
  if (entityInfo == null)
  {
   throw new InvalidOperationException(string.Empty);
  }

  var val = default(T);
  var context = new DataReaderMapSource(reader);
  var routing = new RoutingPropertyMap(entityInfo);

  // The reader is not advanced or closed here; the caller must already have called Read and still
  // owns the reader afterwards.
  val = new T();
  for (int i = 0; i < reader.FieldCount; i++)
  {
   var readerType = reader.GetFieldType(i);
   var index = routing.GetOrdinal(reader.GetName(i));
   if (index < 0)
    continue;

   var mapper = EntryRegistry.GetDapperMapper(readerType, entityInfo.Fields[index].PropertyType);
   if (mapper != null)
    mapper.Map(context, reader, i, routing, val, index);
  }

  return val;
 }

 /// <summary>
 /// Execute a query and map the results to a typed array.
 /// </summary>
 /// <typeparam name="T">The type to return.</typeparam>
 public System.Collections.Generic.List<T> ReadEntities<T>() where T : class, new()
 {
  var list = new System.Collections.Generic.List<T>();
  FillCollection(list);
  return list;
 }

 /// <summary>
 /// Execute a query and map the results to a typed array using the given function.
 /// </summary>
 /// <typeparam name="T">The type to return.</typeparam>
 public System.Collections.Generic.List<T> ReadEntitiesWith<T>(Func<T> func) where T : class
 {
  var list = new System.Collections.Generic.List<T>();
  FillCollectionWith(list, func);
  return list;
 }


 /// <summary>
 /// Execute a query and map the results to a typed array.
 /// </summary>
 /// <typeparam name="T">The type to return.</typeparam>
 public System.Collections.Generic.ICollection<T> ReadEntityCollection<T>() where T : class, new()
 {
  // The same fill logic works for any ICollection, so only the container differs from
  // ReadEntities.
  var list = new System.Collections.Generic.LinkedList<T>();
  FillCollection(list);
  return list;
 }

 /// <summary>
 /// Execute a query and map the results to a typed array.
 /// </summary>
 /// <typeparam name="T">The type to return.</typeparam>
 public void FillCollection<T>(System.Collections.Generic.ICollection<T> result) where T : class, new()
 {
  if (result == null)
   throw new ArgumentNullException("result");

  var entityInfo = EntityMetadata.Metadata.TryGet(typeof (T));
  if (entityInfo == null)
  {
   throw new InvalidOperationException(string.Empty);
  }


  using (var reader = _command.ExecuteReader(CommandBehavior.SingleResult))
  {
   try
   {
    var context = new DataReaderMapSource(reader);
    var schemaMap = new RoutingPropertyMap(entityInfo);

    // Column-to-field ordinals and mappers are worked out once per result set, not per row. For
    // example, if the entity has fields Id and Name and the query returns Name, Id, Extra, indexes
    // becomes [1, 0, -1], and mappers gets entries at slots 0 and 1 only.
    int[] indexes = new int[reader.FieldCount];
    LookupValue[] mappers = new LookupValue[entityInfo.Fields.Count];
    for (int i = 0; i < reader.FieldCount; i++)
    {
     int index = schemaMap.GetOrdinal(reader.GetName(i));
     indexes[i] = index;
     if (index >= 0)
      mappers[index] = EntryRegistry.GetDapperMapper(reader.GetFieldType(i), entityInfo.Fields[index].PropertyType);
    }

    int fieldCount = reader.FieldCount;

    // fieldCount was captured before the loop, so the per-row work is only array lookups and
    // mapper calls.
    while (reader.Read())
    {
     var item = new T();

     for (int i = 0; i < fieldCount; i++)
     {
      int index = indexes[i];
      if (index < 0)
       continue;
      var converter = mappers[index];
      if (converter != null)
       converter.Map(context, reader, i, schemaMap, item, index);
     }

     result.Add(item);
    }
   }
   finally
   {
    reader.Close();
   }
  }
 }


 /// <summary>
 /// Execute a query and map the results to a typed array using the given function.
 /// </summary>
 /// <typeparam name="T">The type to return.</typeparam>
 public void FillCollectionWith<T>(System.Collections.Generic.ICollection<T> result, Func<T> func) where T : class
 {
  if (result == null)
   throw new ArgumentNullException("result");
  if (func == null)
   throw new ArgumentNullException("func");

  var entityInfo = EntityMetadata.Metadata.TryGet(typeof (T));
  if (entityInfo == null)
  {
   throw new InvalidOperationException(string.Empty);
  }

  using (var reader = _command.ExecuteReader(CommandBehavior.SingleResult))
  {
   try
   {
    var context = new DataReaderMapSource(reader);
    var schemaMap = new RoutingPropertyMap(entityInfo);

    int[] indexes = new int[reader.FieldCount];
    LookupValue[] mappers = new LookupValue[entityInfo.Fields.Count];
    for (int i = 0; i < reader.FieldCount; i++)
    {
     int index = schemaMap.GetOrdinal(reader.GetName(i));
     indexes[i] = index;
     if (index >= 0)
      mappers[index] = EntryRegistry.GetDapperMapper(reader.GetFieldType(i), entityInfo.Fields[index].PropertyType);
    }

    int fieldCount = reader.FieldCount;

    while (reader.Read())
    {
     // func is called once per row, so it must return a new instance each time or every entry will
     // refer to the same object.
     var item = func();

     for (int i = 0; i < fieldCount; i++)
     {
      int index = indexes[i];
      if (index < 0)
       continue;
      var converter = mappers[index];
      if (converter != null)
       converter.Map(context, reader, i, schemaMap, item, index);
     }

     result.Add(item);
    }
   }
   finally
   {
    reader.Close();
   }
  }
 }

 public IObjectReader<T> OpenReader<T>() where T : class, new()
 {
  // The open reader and this wrapper both pass to the ObjectReader; disposing it disposes this
  // wrapper, which disposes the command only if _disposeCommand is set.
  var reader = _command.ExecuteReader(CommandBehavior.SingleResult);
  return new ObjectReader<T>(this, reader);
 }

 private sealed class ObjectReader<T> : IObjectReader<T> where T : class, new()
 {
  /// <summary>
  /// Not readonly because Dispose sets it to null once it has been disposed.
  /// </summary>
  private DbCommandWrapper _command;
  private IDataReader _reader;
  private readonly DataReaderMapSource _context;
  private readonly RoutingPropertyMap _schemaMap;
  private readonly int[] _indexes;
  /// <summary>
  /// Indexed by entity field ordinal, not by column position; _indexes translates one into the
  /// other.
  /// </summary>
  private readonly LookupValue[] _mappers;
  private readonly int _fieldCount;

  public ObjectReader(DbCommandWrapper command, IDataReader reader)
  {
   if (command == null)
    throw new ArgumentNullException("command");
   if (reader == null)
    throw new ArgumentNullException("reader");

   _command = command;
   _reader = reader;

   var entityInfo = EntityMetadata.Metadata.TryGet(typeof (T));
   if (entityInfo == null)
   {
    throw new InvalidOperationException(string.Empty);
   }

   _context = new DataReaderMapSource(reader);
   _schemaMap = new RoutingPropertyMap(entityInfo);

   _indexes = new int[reader.FieldCount];
   _mappers = new LookupValue[entityInfo.Fields.Count];
   for (int i = 0; i < reader.FieldCount; i++)
   {
    int index = _schemaMap.GetOrdinal(reader.GetName(i));
    _indexes[i] = index;
    if (index >= 0)
     _mappers[index] = EntryRegistry.GetDapperMapper(reader.GetFieldType(i), entityInfo.Fields[index].PropertyType);
   }

   _fieldCount = reader.FieldCount;
  }

  #region IObjectReader<T> Members

  public T Read()
  {
   // Returns default(T), which is null for this class constraint, once the rows run out, so
   // callers loop until they get null.
   if (_reader.Read())
   {
    var item = new T();

    for (int i = 0; i < _fieldCount; i++)
    {
     int index = _indexes[i];
     if (index < 0)
      continue;
     var converter = _mappers[index];
     if (converter != null)
      converter.Map(_context, _reader, i, _schemaMap, item, index);
    }

    return item;
   }

   return default(T);
  }
  #endregion

  #region IDisposable Members
  /// <summary>
  /// The nested finally blocks let the reader and the command each be disposed even if closing or
  /// disposing the one before throws.
  /// </summary>
  public void Dispose()
  {
   try
   {
    Close();
   }
   finally
   {
    try
    {
     // Setting each field to null after disposing makes a second Dispose call do nothing.
     if (_reader != null)
     {
      _reader.Dispose();
      _reader = null;
     }
    }
    finally
    {
     if (_command != null)
     {
      _command.Dispose();
      _command = null;
     }
    }
   }
  }
  #endregion

  #region IObjectReader<T> Members
  public void Close()
  {
   if (_reader != null)
   {
    // The IsClosed check keeps the Close call from running on a reader that is already closed, so
    // Close can be called before Dispose.
    if (!_reader.IsClosed)
    {
     _reader.Close();
    }
   }
  }
  #endregion
 }
 #endregion
}
