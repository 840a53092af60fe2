/*
 * Defines the command-line options, which the ProductUpdater.CommandLine attribute parser fills:
 * four view switches, a trace flag and one positional file argument, plus a static slot holding
 * the parsed instance.
 */
using ProductUpdater.CommandLine;
using CommandLine = ProductUpdater.CommandLine;

namespace Fb2Library
{
    internal class Fb2LibraryArgs
    {
        /// <summary>
        /// Every switch may appear at most once, defaults to false and has an empty short name, so
        /// it is given by its long name.
        /// </summary>
        [CommandLine.Argument(ArgumentType.AtMostOnce, DefaultValue = false, ShortName = "", LongName = "authors")]
        public bool AuthorsView;
        [CommandLine.Argument(ArgumentType.AtMostOnce, DefaultValue = false, ShortName = "", LongName = "genres")]
        public bool GenresView;
        [CommandLine.Argument(ArgumentType.AtMostOnce, DefaultValue = false, ShortName = "", LongName = "series")]
        public bool SeriesView;
        [CommandLine.Argument(ArgumentType.AtMostOnce, DefaultValue = false, ShortName = "", LongName = "library")]
        public bool LibraryBrowserView;
        [CommandLine.Argument(ArgumentType.AtMostOnce, DefaultValue = false, ShortName = "", LongName = "trace")]
        public bool Trace;

        /// <summary>
        /// The positional argument, taken at most once.
        /// </summary>
        [DefaultArgument(ArgumentType.AtMostOnce)]
        public string File;

        /// <summary>
        /// This field has no argument attribute and is read and written through FirstInstance.
        /// </summary>
        private bool firstInstance;

        /// <summary>
        /// The arguments App parsed at start; the main window reads them once the application is
        /// ready.
        /// </summary>
        public static Fb2LibraryArgs Args { get; set; }

        public bool FirstInstance
        {
            get { return firstInstance; }
            set { firstInstance = value; }
        }
    }
}
