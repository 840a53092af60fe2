using System.Collections.Generic;

namespace HttpServer
{
    /// <summary>
    /// Collection of parameters.
    /// </summary>
    /// <remarks>
    /// Uses the query string notation for nested objects.
    /// </remarks>
    public class ArrayParameterCollection : Parameter, IParameterCollection
    {
        /// <summary>
        /// Names compare case-insensitively, so "Id" and "id" share one entry.
        /// </summary>
        private readonly Dictionary<string, IParameter> _items = new Dictionary<string, IParameter>(System.StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ArrayParameterCollection"/> class.
        /// </summary>
        public ArrayParameterCollection()
            : base("root", string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArrayParameterCollection"/> class.
        /// </summary>
        protected ArrayParameterCollection(string name, string value)
            : base(name, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArrayParameterCollection"/> class.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public ArrayParameterCollection(IEnumerable<IParameter> collection)
            : base("root", string.Empty)
        {
            // Each value is added on its own, so repeated names gather several values and
            // bracketed names build nested collections.
            foreach (IParameter parameter in collection)
            {
                foreach (string value in parameter)
                    Add(parameter.Name, value);
            }
        }

        #region IParameterCollection Members

        /// <summary>
        /// Retrieves the specified property or subcollection
        /// </summary>
        public ArrayParameterCollection this[string name]
        {
            get
            {
                return GetItem(name);
            }
        }

        /// <summary>
        /// Returns null for unknown names. The cast holds because Add only ever stores
        /// ArrayParameterCollection items.
        /// </summary>
        private ArrayParameterCollection GetItem(string name)
        {
            IParameter value;
            if (_items.TryGetValue(name, out value))
            {
                return (ArrayParameterCollection)value;
            }

            return null;
        }

        /// <summary>
        /// Retrieves the specified property or subcollection
        /// </summary>
        public IParameter Get(string name)
        {
            return GetItem(name);
        }

        /// <summary>
        /// Adds the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public void Add(string name, string value)
        {
            // Bracket notation nests one level per call. "a[b][c]" becomes part "a" and then the
            // name "b[c]", which recurses to a → b → c. "a[]" stores its values under an empty
            // name inside "a". A '[' with no following ']' makes Remove throw
            // ArgumentOutOfRangeException.
            int index = name.IndexOf('[');
            if (index != -1)
            {
                // nested
                string part = name.Substring(0, index);
                name = name.Remove(0, index + 1);
                index = name.IndexOf(']');
                name = name.Remove(index, 1); // remove ]
                ArrayParameterCollection col = GetItem(part);
                if (col == null)
                {
                    col = new ArrayParameterCollection(part, string.Empty);
                    _items.Add(part, col);
                }
                col.Add(name, value);
            }
            else
            {
                // A repeated plain name appends to the existing entry. After "x"="1" and then
                // "x"="2", the values are "1" and "2".
                ArrayParameterCollection param = GetItem(name);
                if (param == null)
                {
                    param = new ArrayParameterCollection(name, value);
                    _items.Add(name, param);
                }
                else
                    param.Values.Add(value);
            }
        }

        /// <summary>
        /// returns true if the specified name exists.
        /// </summary>
        public bool Exists(string name)
        {
            return _items.ContainsKey(name);
        }

        /// <summary>
        /// Gets number of items in the collection.
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// Returns the last value added for the name, or null when the name is absent.
        /// </summary>
        string IParameterCollection.this[string name]
        {
            get
            {
                ArrayParameterCollection item = GetItem(name);
                return item == null ? null : item.Value;
            }
        }

        #endregion

        #region IEnumerable<IParameter> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.Generic.IEnumerator`1"></see> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<IParameter> GetEnumerator()
        {
            // The dictionary's value enumerator is a struct, and the cast boxes it. Items come
            // back in dictionary order, which is not guaranteed to be insertion order.
            return (IEnumerator<IParameter>)_items.Values.GetEnumerator();
        }

        #endregion
    }
}
