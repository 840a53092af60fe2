using System;

namespace Fb2Library.ObjectModel
{
    /// <summary>
    /// The document is not a well-formed FictionBook.
    /// </summary>
    [Serializable]
    public class InvalidFictionBookFormatException : Exception
    {
        public InvalidFictionBookFormatException(string message)
            : base(message)
        {
        }
    }
}
