using System;
namespace VirtualFileSystem
{
    /// <summary> Builds configuration for a file system.
    /// </summary>
    public abstract class FileSystemConfigBuilder
    {
        /// <summary>
        /// Options are stored under this type, so builders for different types never see each
        /// other's parameters.
        /// </summary>
        protected internal abstract System.Type ConfigClass {  get; }

        /// <summary> Sets a configuration parameter.</summary>
        protected internal virtual void setParam(FileSystemOptions opts, System.String name, System.Object value)
        {
            opts.setOption(ConfigClass, name, value);
        }
        
        /// <summary> Gets a configuration parameter.</summary>
        protected internal virtual System.Object getParam(FileSystemOptions opts, System.String name)
        {
            // A null options object reads as "not set" instead of throwing.
            if (opts == null)
            {
                return null;
            }
            return opts.getOption(ConfigClass, name);
        }
        
        /// <summary> Determines if a configuration parameter has be set.</summary>
        protected internal virtual bool hasParam(FileSystemOptions opts, System.String name)
        {
            if (opts == null)
            {
                return false;
            }
            return opts.hasOption(ConfigClass, name);
        }
     }
}
