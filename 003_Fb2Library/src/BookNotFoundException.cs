using System;

namespace Fb2Library
{
    /// <summary>
    /// A book's file or stored content is not where the library says it is.
    /// </summary>
    [Serializable]
    public class BookNotFoundException : Exception
    {
        private readonly string fileName;

        public BookNotFoundException()
        {
        }

        public BookNotFoundException(string fileName)
        {
            this.fileName = fileName;
        }

        public string FileName
        {
            get { return fileName; }
        }
    }
}
