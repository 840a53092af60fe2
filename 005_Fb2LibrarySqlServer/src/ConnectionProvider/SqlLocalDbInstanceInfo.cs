/*
 * Wraps a native LocalDB instance-info struct and exposes its fields as managed values. The struct
 * is stored once, and the flags, last start time and version are computed from it on each read.
 * The four string fields are converted through SqlLocalDbApi.MarshalString only on first access
 * and then cached by Lazy, so each conversion runs at most once per wrapper.
 */
using System;

namespace Fb2Library.SqlServer.ConnectionProvider
{
    internal sealed class SqlLocalDbInstanceInfo
    {
        private readonly SqlLocalDbInstanceInfoStruct info;
        private readonly Lazy<string> name;
        private readonly Lazy<string> namedPipe;
        private readonly Lazy<string> ownerSid;
        private readonly Lazy<string> sharedName;

        public SqlLocalDbInstanceInfo(SqlLocalDbInstanceInfoStruct info)
        {
            this.info = info;
            // The lambdas capture the constructor parameter, which is a copy of the same struct
            // value stored in the field.
            this.name = new Lazy<string>(() => SqlLocalDbApi.MarshalString(info.InstanceName));
            this.namedPipe = new Lazy<string>(() => SqlLocalDbApi.MarshalString(info.Connection));
            this.ownerSid = new Lazy<string>(() => SqlLocalDbApi.MarshalString(info.OwnerSID));
            this.sharedName = new Lazy<string>(() => SqlLocalDbApi.MarshalString(info.SharedInstanceName));
        }

        #region Properties

        public bool ConfigurationCorrupted
        {
            get
            {
                return this.info.ConfigurationCorrupted;
            }
        }

        public bool Exists
        {
            get
            {
                return this.info.Exists;
            }
        }

        public bool IsAutomatic
        {
            get
            {
                return this.info.IsAutomatic;
            }
        }

        public bool IsRunning
        {
            get
            {
                return this.info.IsRunning;
            }
        }

        public bool IsShared
        {
            get
            {
                return this.info.IsShared;
            }
        }

        public DateTime LastStartTimeUtc
        {
            get
            {
                // A zero FILETIME is mapped to tick 0 in UTC. Passing it to FromFileTimeUtc would
                // instead yield the FILETIME epoch.
                if (this.info.LastStartUtc.dwHighDateTime == 0 && this.info.LastStartUtc.dwLowDateTime == 0)
                {
                    return new DateTime(0, kind: DateTimeKind.Utc);
                }

                // The high half is shifted into the upper 32 bits. The low half is cast to uint so
                // it zero-extends instead of sign-extending. For example, high 1 and low -1 give
                // 0x1FFFFFFFF rather than -1.
                return DateTime.FromFileTimeUtc(
                    (long)this.info.LastStartUtc.dwHighDateTime << 32
                    | (uint)this.info.LastStartUtc.dwLowDateTime);
            }
        }

        public Version LocalDbVersion
        {
            get
            {
                // Version rejects negative components, so each cast value must fall within int's
                // non-negative range.
                return new Version(
                    (int)this.info.Major,
                    (int)this.info.Minor,
                    (int)this.info.Build,
                    (int)this.info.Revision);
            }
        }

        #region Strings

        /// <summary>
        /// The name is marshaled on the first read and the cached string is returned afterwards.
        /// </summary>
        public string InstanceName
        {
            get
            {
                return this.name.Value;
            }
        }

        public string NamedPipe
        {
            get
            {
                return this.namedPipe.Value;
            }
        }

        public string OwnerSid
        {
            get
            {
                return this.ownerSid.Value;
            }
        }

        public string SharedName
        {
            get
            {
                return this.sharedName.Value;
            }
        }

        #endregion

        #endregion
    }
}
