/*
 * Wraps a native LocalDB version-info struct. The Exists flag and version are read straight from
 * it, while the name is marshaled lazily once through SqlLocalDbApi.MarshalString.
 */
using System;

namespace Fb2Library.SqlServer.ConnectionProvider
{
    internal sealed class SqlLocalDbVersionInfo
    {
        private readonly SqlLocalDbVersionInfoStruct info;
        private readonly Lazy<string> name;

        public SqlLocalDbVersionInfo(SqlLocalDbVersionInfoStruct info)
        {
            this.info = info;
            this.name = new Lazy<string>(() => SqlLocalDbApi.MarshalString(info.Name));
        }

        public bool Exists
        {
            get
            {
                return this.info.Exists;
            }
        }

        public string Name
        {
            get
            {
                return this.name.Value;
            }
        }

        public Version Version
        {
            get
            {
                // This builds a new Version on each read. The constructor throws if any cast
                // component is negative.
                return new Version((int)this.info.Major, (int)this.info.Minor, (int)this.info.Build, (int)this.info.Revision);
            }
        }
    }
}
