using System;
using System.Runtime.Serialization;

namespace VirtualFileSystem
{
    /// <summary> An exception thrown when a file system operation fails.
    /// </summary>
    [Serializable]
    public class FileSystemException : System.IO.IOException
    {
        /// <summary> Constructs a new exception with the default detail message.
        /// </summary>
        public FileSystemException()
        {
        }
        
        /// <summary> Constructs a new exception with the specified detail message.
        /// </summary>
        /// <param name="message">the detail message.
        /// </param>
        public FileSystemException(System.String message):base(message)
        {
        }
        
        /// <summary> Constructs a new exception with the specified detail message and
        /// cause.
        /// </summary>
        /// <param name="message">the detail message.
        /// </param>
        /// <param name="cause">the cause. A <c>null</c> value is
        /// permitted, and indicates that the cause is nonexistent or
        /// unknown.
        /// </param>
        public FileSystemException(System.String message, Exception cause):base(message, cause)
        {
        }

        /// <summary> Constructs a new exception with the specified detail message and
        /// error code.
        /// </summary>
        /// <param name="message">the detail message.
        /// </param>
        /// <param name="hresult">The corresponding error code from the HRESULT value.</param>
        public FileSystemException(System.String message, int hresult) : base(message, hresult)
        {
        }

        protected FileSystemException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
