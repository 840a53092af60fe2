/*
 * Describes the command-line options as public fields whose attributes set each option's long
 * name, how often it may appear and the value stored when it is absent; values given without an
 * option name go to File.
 */
using ProductUpdater.CommandLine;

namespace ProductUpdater
{
    internal class ProductUpdaterArgs
    {
        [Argument(ArgumentType.Required, LongName = "handle")]
        public string Handle = null;

        [Argument(ArgumentType.Required, LongName = "workdir")]
        public string WorkingDir = null;

        [Argument(ArgumentType.AtMostOnce, LongName = "view", ShortName="", DefaultValue = Fb2LibraryView.Default)]
        public Fb2LibraryView View = Fb2LibraryView.Default;

        [Argument(ArgumentType.AtMostOnce, LongName = "trace", ShortName="", DefaultValue = false)]
        public bool Trace = false;

        /// <summary>
        /// Marked Multiple so plugin may repeat; with no initializer, the empty array in
        /// DefaultValue is what stands when the option is absent.
        /// </summary>
        [Argument(ArgumentType.Multiple, LongName = "plugin", ShortName = "", DefaultValue = new string[] {})]
        public string[] Plugins;

        [Argument(ArgumentType.AtMostOnce, LongName = "force", ShortName = "", DefaultValue = false)]
        public bool ForceInstall;

        [Argument(ArgumentType.AtMostOnce, LongName = "safe", ShortName = "", DefaultValue = false)]
        public bool SafeMode;

        [Argument(ArgumentType.AtMostOnce, LongName = "nosplash", ShortName = "", DefaultValue = false)]
        public bool NoSplashScreen;

        [DefaultArgument(ArgumentType.AtMostOnce)]
        public string File = null;
    }
}
