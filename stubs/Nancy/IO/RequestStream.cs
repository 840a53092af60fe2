// A working replacement for Nancy's RequestStream: the request body as the host hands it over.
using System.IO;

namespace Nancy.IO
{
    public class RequestStream : Stream
    {
        private readonly Stream stream;

        private RequestStream(Stream stream)
        {
            this.stream = stream ?? new MemoryStream();
        }

        /// <summary>
        /// The body is read straight from the given stream; expectedLength and disableStreamSwitching
        /// are taken for the caller's form only.
        /// </summary>
        public static RequestStream FromStream(Stream stream, long expectedLength, bool disableStreamSwitching)
        {
            return new RequestStream(stream);
        }

        public override bool CanRead
        {
            get { return stream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return stream.CanSeek; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override long Length
        {
            get { return stream.Length; }
        }

        public override long Position
        {
            get { return stream.Position; }
            set { stream.Position = value; }
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return stream.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            throw new System.NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new System.NotSupportedException();
        }
    }
}
