using System;

namespace Fb2Library
{
    /// <summary>
    /// A data-layer error, rethrown under one type so that callers catch one exception.
    /// </summary>
    [Serializable]
    public class DatabaseException : Exception
    {
        public DatabaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
