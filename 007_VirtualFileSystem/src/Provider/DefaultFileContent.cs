/*
 * Exposes the content of a file object, asking the file for size, time and streams and wrapping
 * each stream so the number still open can be reported. Each wrapper adds one to openStreams when
 * it is made and takes one away the first time it is disposed, and IsOpen is true while that count
 * is above zero.
 */
using System;
using System.IO;
using System.Threading;
using VirtualFileSystem.impl;
namespace VirtualFileSystem.Provider
{
    /// <summary> The content of an AbstractFileObject; counts the streams it hands out that are
    /// not closed yet.
    /// </summary>
    internal sealed class DefaultFileContent : IFileContent
    {
        private readonly AbstractFileObject file;
        /// <summary>
        /// Changed only through Interlocked by the wrappers, so streams opened and closed on
        /// different threads do not lose updates to the count.
        /// </summary>
        private int openStreams;

        public DefaultFileContent(AbstractFileObject file)
        {
            this.file = file;
        }

        public IFileObject File
        {
            get
            {
                return file;
            }
        }

        public long Size
        {
            get
            {
                // Folders and other types without content throw rather than returning a size.
                if (!file.Type.HasContent)
                {
                    throw new FileSystemException(String.Format("Could not determine the size of \"{0}\" because it is not a file.", file.Name));
                }
                return file.getContentSize();
            }
        }

        public long LastModifiedTime
        {
            get
            {
                // Needs a type with attributes; the value comes back from the provider as DateTime
                // ticks.
                if (!file.Type.HasAttributes)
                {
                    throw new FileSystemException(String.Format("Could not determine the last modified timestamp of \"{0}\" because it does not exist.", file.Name));
                }
                return file.getLastModifiedTime();
            }
        }

        /// <summary> No provider here knows the type of a content.</summary>
        public IFileContentInfo ContentInfo
        {
            get
            {
                return new DefaultFileContentInfo(null, null);
            }
        }

        public bool IsOpen
        {
            get
            {
                return openStreams > 0;
            }
        }

        public Stream InputStream
        {
            get
            {
                // The provider stream is wrapped only after it opens, so a failure in
                // getInputStream leaves the count unchanged.
                return new MonitorStream(file.getInputStream(), this);
            }
        }

        public Stream getOutputStream()
        {
            // Opening goes through the file, which creates missing parent folders and relists the
            // parent before the wrapper is made.
            return new MonitorStream(file.getOutputStream(), this);
        }

        /// <summary> Passes every call to the provider's stream and counts it closed once.</summary>
        private sealed class MonitorStream : Stream
        {
            private readonly Stream stream;
            private DefaultFileContent content;

            public MonitorStream(Stream stream, DefaultFileContent content)
            {
                this.stream = stream;
                this.content = content;
                // Counted on construction, so the stream stays in the count until its wrapper is
                // disposed.
                Interlocked.Increment(ref content.openStreams);
            }

            public override bool CanRead { get { return stream.CanRead; } }
            public override bool CanSeek { get { return stream.CanSeek; } }
            public override bool CanWrite { get { return stream.CanWrite; } }
            public override long Length { get { return stream.Length; } }
            public override long Position { get { return stream.Position; } set { stream.Position = value; } }
            public override void Flush() { stream.Flush(); }
            public override int Read(byte[] buffer, int offset, int count) { return stream.Read(buffer, offset, count); }
            public override long Seek(long offset, SeekOrigin origin) { return stream.Seek(offset, origin); }
            public override void SetLength(long value) { stream.SetLength(value); }
            public override void Write(byte[] buffer, int offset, int count) { stream.Write(buffer, offset, count); }

            protected override void Dispose(bool disposing)
            {
                // Setting content to null makes any later Dispose skip this block, so each wrapper
                // disposes the inner stream and decrements the count once; base.Dispose still runs
                // every time.
                if (disposing && content != null)
                {
                    stream.Dispose();
                    Interlocked.Decrement(ref content.openStreams);
                    content = null;
                }
                base.Dispose(disposing);
            }
        }
    }
}
