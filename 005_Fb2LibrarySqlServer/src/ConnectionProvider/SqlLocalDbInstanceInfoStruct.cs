/*
 * Managed layout of a native record that describes one instance, filled by interop marshalling.
 */
using System.Runtime.InteropServices;

namespace Fb2Library.SqlServer.ConnectionProvider
{
    internal struct SqlLocalDbInstanceInfoStruct
    {
        #region Public Properties

        public uint Size;
        /// <summary>
        /// Each ByValArray string field is a fixed raw byte buffer sized for a count of two-byte
        /// chars; here 129 chars take 258 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129 * sizeof(char))]
        public byte[] InstanceName;
        public bool Exists;
        public bool ConfigurationCorrupted;
        public bool IsRunning;
        public uint Major;
        public uint Minor;
        public uint Build;
        public uint Revision;
        public System.Runtime.InteropServices.FILETIME LastStartUtc;
        /// <summary>
        /// Holds 260 two-byte chars, so 520 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260 * sizeof(char))]
        public byte[] Connection;

        public bool IsShared;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129 * sizeof(char))]
        public byte[] SharedInstanceName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 187 * sizeof(char))]
        public byte[] OwnerSID;

        public bool IsAutomatic;
        #endregion Public Properties
    }
}
