/*
 * Calls the SQL Server LocalDB instance functions in native code. TryGetLocalDbApiPath finds the
 * DLL through the registry, the constructor loads it and binds three exported functions to
 * delegates, and the instance methods call through those delegates. The delegates point into the
 * loaded library, so every call must come before Dispose frees it. Buffers handed to native code
 * are managed here: fixed-size slots for instance names and a StringBuilder for the connection
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace Fb2Library.SqlServer.ConnectionProvider
{
    /// <summary>
    /// The LocalDB instance API (SqlUserInstance.dll), loaded from the path the LocalDB setup
    /// records in the registry. Windows only; elsewhere no path is found.
    /// </summary>
    internal sealed class SqlLocalDbApi : IDisposable
    {
        private const string InstalledVersionsKey = @"SOFTWARE\Microsoft\Microsoft SQL Server Local DB\Installed Versions";
        /// <summary>
        /// Size in characters of each name slot in the array that LocalDBGetInstances fills;
        /// GetInstances steps through the buffer by this many UTF-16 characters.
        /// </summary>
        private const int MaxInstanceNameLength = 129;
        /// <summary>
        /// Capacity in characters given to LocalDBStartInstance for the connection string it writes
        /// back.
        /// </summary>
        private const int MaxSqlConnectionLength = 260;

        /// <summary>
        /// Takes a raw pointer rather than strings, because the names come back as one block of
        /// fixed-size slots.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int LocalDBGetInstances(IntPtr instanceNames, ref int count);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private delegate int LocalDBGetInstanceInfo(string instanceName, ref SqlLocalDbInstanceInfoStruct info, int size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private delegate int LocalDBStartInstance(string instanceName, int flags, StringBuilder connection, ref int length);

        /// <summary>
        /// Not readonly, because Dispose clears it so that a second Dispose does nothing.
        /// </summary>
        private IntPtr library;
        private readonly LocalDBGetInstances getInstances;
        private readonly LocalDBGetInstanceInfo getInstanceInfo;
        private readonly LocalDBStartInstance startInstance;

        public SqlLocalDbApi(string libraryPath)
        {
            // Given a full path, this flag makes Windows look for the DLL's own dependencies in
            // the DLL's folder rather than the program's.
            library = LoadLibraryEx(libraryPath, IntPtr.Zero, LOAD_WITH_ALTERED_SEARCH_PATH);
            if (library == IntPtr.Zero)
            {
                throw new DllNotFoundException(libraryPath);
            }

            // All three functions are bound now, so a DLL missing any of them fails the
            // constructor instead of a later call.
            getInstances = GetFunction<LocalDBGetInstances>("LocalDBGetInstances");
            getInstanceInfo = GetFunction<LocalDBGetInstanceInfo>("LocalDBGetInstanceInfo");
            startInstance = GetFunction<LocalDBStartInstance>("LocalDBStartInstance");
        }

        /// <summary>
        /// The API path of the given LocalDB version, or of the newest installed one when version
        /// is null.
        /// </summary>
        public static bool TryGetLocalDbApiPath(string version, out string path)
        {
            path = null;
            using (var key = Registry.LocalMachine.OpenSubKey(InstalledVersionsKey))
            {
                if (key == null)
                {
                    return false;
                }

                if (version == null)
                {
                    Version parsed;
                    // Subkeys whose names don't parse as a version are skipped, and the rest are
                    // ordered as versions, not as text. So 11.0 ranks above 2.0, which a
                    // descending string sort would put first.
                    version = key.GetSubKeyNames()
                                 .Where(x => Version.TryParse(x, out parsed))
                                 .OrderByDescending(x => Version.Parse(x))
                                 .FirstOrDefault();
                    if (version == null)
                    {
                        return false;
                    }
                }

                // A requested version with no subkey leaves path null, and the method returns
                // false.
                using (var versionKey = key.OpenSubKey(version))
                {
                    if (versionKey != null)
                    {
                        path = versionKey.GetValue("InstanceAPIPath") as string;
                    }
                }
            }
            return !string.IsNullOrEmpty(path);
        }

        public IEnumerable<string> GetInstances()
        {
            // The first call only reports how many names there are.
            var count = 0;
            getInstances(IntPtr.Zero, ref count);
            if (count == 0)
            {
                return Enumerable.Empty<string>();
            }

            // Each slot is 129 characters of two bytes, so 258 bytes, and the buffer for 3
            // instances is 774 bytes.
            var size = MaxInstanceNameLength * sizeof(char);
            var buffer = Marshal.AllocHGlobal(size * count);
            try
            {
                // This call fills the buffer; a failure HRESULT is thrown as an exception.
                Marshal.ThrowExceptionForHR(getInstances(buffer, ref count));
                var names = new List<string>(count);
                for (var i = 0; i < count; i++)
                {
                    // Name i starts at byte i times 258 and is read up to its terminating NUL.
                    names.Add(Marshal.PtrToStringUni(buffer + i * size));
                }
                return names;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Null when the API fails for the name.
        /// </summary>
        public SqlLocalDbInstanceInfo GetInstanceInfo(string instanceName)
        {
            var info = new SqlLocalDbInstanceInfoStruct();
            // The struct's size is passed so the API knows how much it may write; a negative
            // return is a failure HRESULT.
            if (getInstanceInfo(instanceName, ref info, Marshal.SizeOf(typeof(SqlLocalDbInstanceInfoStruct))) < 0)
            {
                return null;
            }
            return new SqlLocalDbInstanceInfo(info);
        }

        /// <summary>
        /// Only an instance that exists counts.
        /// </summary>
        public bool TryGetInstanceInfo(string instanceName, out SqlLocalDbInstanceInfo info)
        {
            info = GetInstanceInfo(instanceName);
            return info != null && info.Exists;
        }

        /// <summary>
        /// Starts the instance and returns its named pipe.
        /// </summary>
        public string StartIntance(string instanceName)
        {
            // length is the capacity passed in and, through ref, what the API reports back; only
            // the text in connection is used.
            var length = MaxSqlConnectionLength;
            var connection = new StringBuilder(length);
            Marshal.ThrowExceptionForHR(startInstance(instanceName, 0, connection, ref length));
            return connection.ToString();
        }

        /// <summary>
        /// A fixed-size UTF-16 field of a LocalDB struct, up to its first NUL.
        /// </summary>
        public static string MarshalString(byte[] value)
        {
            if (value == null)
            {
                return null;
            }

            // The whole array is decoded, then cut at the first NUL, so the bytes of "ab" followed
            // by zero padding give "ab".
            var text = Encoding.Unicode.GetString(value);
            var end = text.IndexOf('\0');
            return end < 0 ? text : text.Substring(0, end);
        }

        public void Dispose()
        {
            if (library != IntPtr.Zero)
            {
                FreeLibrary(library);
                library = IntPtr.Zero;
            }
        }

        private T GetFunction<T>(string name) where T : class
        {
            var address = GetProcAddress(library, name);
            if (address == IntPtr.Zero)
            {
                throw new EntryPointNotFoundException(name);
            }
            // The cast goes through object because T is only constrained to class, so the Delegate
            // can't be cast to it directly.
            return (T)(object)Marshal.GetDelegateForFunctionPointer(address, typeof(T));
        }

        private const int LOAD_WITH_ALTERED_SEARCH_PATH = 8;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryEx(string fileName, IntPtr file, int flags);

        /// <summary>
        /// GetProcAddress takes an ANSI function name, so the name is marshalled as ANSI.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr module, string procName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr module);
    }
}
