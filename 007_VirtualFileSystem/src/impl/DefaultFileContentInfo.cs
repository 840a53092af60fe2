/*
 * Immutable pair of a content type and a content encoding, fixed at construction and returned
 * unchanged by the two properties; null values are stored and returned as given.
 */
using System;
namespace VirtualFileSystem.impl
{
    /// <summary>
    /// Default content information.
    /// </summary>
    public class DefaultFileContentInfo : IFileContentInfo
    {
        private readonly String contentEncoding;
        private readonly String contentType;

        public DefaultFileContentInfo(String contentType, String contentEncoding)
        {
            this.contentType = contentType;
            this.contentEncoding = contentEncoding;
        }

        public virtual String ContentType
        {
            get
            {
                return contentType;
            }
        }
        
        public virtual String ContentEncoding
        {
            get
            {
                return contentEncoding;
            }
        }
    }
}
