using System.Collections.Generic;

namespace HttpServer
{
    /// <summary>
    /// Query string parameter.
    /// </summary>
    public class Parameter : IParameter
    {
        /// <summary>
        /// Values keep insertion order and may repeat. Values exposes this list itself, so callers
        /// adding to it also change what Value returns.
        /// </summary>
        private readonly List<string> _values = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Parameter"/> class.
        /// </summary>
        /// <param name="name">name of parameter</param>
        /// <param name="values">parameter values</param>
        public Parameter(string name, params string[] values)
        {
            // Passing no values leaves the list empty, and Value is then null. An explicit null
            // array makes AddRange throw ArgumentNullException.
            Name = name;
            _values.AddRange(values);
        }

        #region IParameter Members

        /// <summary>
        /// Gets the querystring parameter value.
        /// </summary>
        /// <value>Query string value.</value>
        public string Value
        {
            // The last value wins: values added as "1" and then "2" give "2".
            get { return _values.Count == 0 ? null : _values[_values.Count - 1]; }
        }

        /// <summary>
        /// Gets the query string parameter name.
        /// </summary>
        /// <value>The name of the parameter.</value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets values.
        /// </summary>
        /// <value>The values.</value>
        public List<string> Values
        {
            get { return _values; }
        }

        #endregion

        #region IEnumerable<string> Members

        /// <summary>
        /// Exposes the enumerator, which supports a simple iteration over a collection of a specified type.
        /// </summary>
        /// <returns>
        /// An <see cref = "T:System.Collections.IEnumerator"></see> object that can be used to iterate through the collection.
        /// </returns>
        /// <filterpriority>1</filterpriority>
        IEnumerator<string> IEnumerable<string>.GetEnumerator()
        {
            // Enumerating a parameter yields all of its values, not just Value.
            return _values.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref = "T:System.Collections.IEnumerator"></see> object that can be used to iterate through the collection.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        #endregion
    }
}
