using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Collections.ObjectModel;
using System.Linq;
using Fb2Library.Entities;

namespace Fb2Library.Compression
{
    /// <summary>
    /// Archive reader
    /// </summary>
    public sealed class CompressedFile : IBookFolder, IEquatable<CompressedFile>
    {
        private readonly Stream _stream;
        private readonly ReadOnlyCollection<IBookInfo> _files;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompressedFile"/> class.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <exception cref="CompressedFileException">Unsupported compression</exception>
        public CompressedFile(Stream stream)
        {
            // Scans zip records from the current position to the end; the stream must be seekable
            // and must have Length.
            var files = new List<IBookInfo>();
            _stream = stream;
            var reader = new BinaryReader(stream);

            // find key record
            while (stream.Position < stream.Length)
            {
                // Each ReadRecord call must leave the stream at the next record, or the loop will
                // not advance.
                ZipRecord zipRecord = ZipRecord.ReadRecord(reader, stream);
                // Records other than file records fall through the switch and are skipped.
                switch ((ZipRecord.SignatureConstants) zipRecord.Signature)
                {
                    case ZipRecord.SignatureConstants.FileRecord:
                        string filename = zipRecord.GetFilename(reader);
                        // Any compressed entry makes the whole archive fail, because entries are
                        // read as raw byte windows.
                        if (zipRecord.CompressionMethod != (ushort) CompressionMethod.Stored)
                        {
                            throw new CompressedFileException("Unsupported compression");
                        }
                        // Each entry keeps a reference to the shared stream; the archive must keep
                        // it open while entries are read.
                        files.Add(
                            new CompressedFileInfo(this,
                            new CompressedStreamProvider(stream, zipRecord.DataOffset, zipRecord.FileSize),
                            Utils.GuessEncodingFromFilename(filename),
                            Utils.GuessFileType(filename),
                            Utils.RemoveExtension(filename)));
                        break;
                }
            }

            _files = new ReadOnlyCollection<IBookInfo>(files);
        }

        /// <summary>
        /// Gets the files.
        /// </summary>
        /// <value>The files.</value>
        public ReadOnlyCollection<IBookInfo> Files
        {
            get { return _files; }
        }

        /// <summary>
        /// Gets the <see cref="Fb2Library.Compression.CompressedFileInfo"/> with the specified file name.
        /// </summary>
        public IBookInfo this[string fileName]
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification="This is exception")]
            get 
            {
                // Looks entries up by name without extension; the first match wins when names
                // repeat, and null comes back when none match.
                return this.FirstOrDefault(item => item.Abbreviation == fileName);
            }
        }

        #region IEquatable<CompressedFile> Members

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        public bool Equals(CompressedFile other)
        {
            // Two readers are equal only when they wrap the same stream instance.
            return other != null && ReferenceEquals(_stream, other._stream);
        }
        #endregion

        #region IEnumerable<IBookInfo> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<IBookInfo> GetEnumerator()
        {
            return _files.GetEnumerator();
        }
        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _files.GetEnumerator();
        }

        #endregion

        #region IBookFolder Members

        bool IBookFolder.IsMounted
        {
            get { return false; }
        }
        #endregion
    }

    public class CompressedFileException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CompressedFileException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public CompressedFileException(string message) : base(message)
        {
        }
    }
}
