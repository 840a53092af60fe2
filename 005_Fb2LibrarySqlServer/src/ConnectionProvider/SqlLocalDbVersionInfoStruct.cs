/*
 * Managed layout of a native version record; Name is a fixed byte buffer of 44 two-byte chars, 88
 * bytes.
 */
using System.Runtime.InteropServices;

namespace Fb2Library.SqlServer.ConnectionProvider
{
    internal struct SqlLocalDbVersionInfoStruct
    {
        #region Public Properties
        public uint Size;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 44 * sizeof(char))]
        public byte[] Name;
        public bool Exists;
        public uint Major;
        public uint Minor;
        public uint Build;
        public uint Revision;
        #endregion Public Properties
    }
}
