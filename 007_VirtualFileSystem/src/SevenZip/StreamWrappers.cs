/*
 * Adapts .NET streams to the archive stream interfaces: the wrappers forward reads, writes, seeks
 * and size changes to one base stream and report results in the form the interfaces expect, with 0
 * as success. StreamExtractCallback hands the archive a new OutStreamWrapper over its single
 * stream for each item it is asked to extract, so extracted items land in that stream one after
 * another. Progress and operation results reach the callback but are ignored.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
namespace VirtualFileSystem.SevenZip
{
    /// <summary> Common code of the wrappers that give a .NET stream to an archive; disposing closes the stream.
    /// </summary>
    public class StreamWrapper : IDisposable
    {
        protected readonly Stream BaseStream;

        protected StreamWrapper(Stream baseStream)
        {
            BaseStream = baseStream;
        }

        /// <summary> The stream this wrapper gives to an archive.</summary>
        internal Stream Stream
        {
            get
            {
                return BaseStream;
            }
        }

        /// <summary>
        /// Closes the base stream itself, not just the wrapper, so disposing one wrapper ends the
        /// stream for every other wrapper over the same stream.
        /// </summary>
        public void Dispose()
        {
            BaseStream.Close();
        }

        /// <summary>
        /// seekOrigin is cast straight to SeekOrigin, so 0, 1 and 2 mean begin, current and end.
        /// newPosition is an unmanaged pointer that receives the new position as 64 bits, and a
        /// zero pointer means the caller does not want it.
        /// </summary>
        public virtual void Seek(long offset, UInt32 seekOrigin, IntPtr newPosition)
        {
            long position = BaseStream.Seek(offset, (SeekOrigin) seekOrigin);
            if (newPosition != IntPtr.Zero)
            {
                Marshal.WriteInt64(newPosition, position);
            }
        }
    }

    /// <summary> A stream an archive reads from.</summary>
    public class InStreamWrapper : StreamWrapper, ISequentialInStream, IInStream
    {
        public InStreamWrapper(Stream baseStream)
            : base(baseStream)
        {
        }

        /// <summary>
        /// Returns the count the base stream actually read, which may be less than size and is 0 at
        /// the end of the stream.
        /// </summary>
        public UInt32 Read(byte[] data, UInt32 size)
        {
            return (UInt32) BaseStream.Read(data, 0, (int) size);
        }
    }

    /// <summary> A stream an archive writes to.</summary>
    public class OutStreamWrapper : StreamWrapper, ISequentialOutStream, IOutStream
    {
        public OutStreamWrapper(Stream baseStream)
            : base(baseStream)
        {
        }

        /// <summary>
        /// Always reports 0 for success; a failure surfaces as the base stream's exception instead
        /// of a result code.
        /// </summary>
        public int SetSize(long newSize)
        {
            BaseStream.SetLength(newSize);
            return 0;
        }

        /// <summary>
        /// Writes all size bytes from the start of data and reports size as processed, since
        /// Stream.Write either writes everything or throws.
        /// </summary>
        public int Write(byte[] data, UInt32 size, IntPtr processedSize)
        {
            BaseStream.Write(data, 0, (int) size);
            if (processedSize != IntPtr.Zero)
            {
                Marshal.WriteInt32(processedSize, (int) size);
            }
            return 0;
        }
    }

    /// <summary> Extraction callback that writes every extracted item into one stream.</summary>
    public class StreamExtractCallback : IProgress, IArchiveExtractCallback
    {
        private readonly Stream stream;

        public StreamExtractCallback(Stream stream)
        {
            this.stream = stream;
        }

        public void SetTotal(UInt64 total)
        {
        }

        public void SetCompleted(ref UInt64 completeValue)
        {
        }

        /// <summary>
        /// Only an Extract request gets a stream. Any other mode gets null, so nothing is written
        /// for that item.
        /// </summary>
        public int GetStream(UInt32 index, out ISequentialOutStream outStream, AskMode askExtractMode)
        {
            outStream = askExtractMode == AskMode.Extract ? new OutStreamWrapper(stream) : null;
            return 0;
        }

        public void PrepareOperation(AskMode askExtractMode)
        {
        }

        public void SetOperationResult(OperationResult resultEOperationResult)
        {
        }
    }
}
