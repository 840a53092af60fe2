/*
 * Exercises CommandLineParser.ParseArguments on two argument classes. It checks that the parser
 * fills the target object's properties from switches written as --name value, /name:value and
 * -name:value. It also checks that problems go to the callback and make it return false. The
 * updater cases cover required, repeated, enum, flag and positional options and the defaults of
 * absent ones, and the last case covers the main program's view switches.
 */
using System.Collections.Generic;
using ProductUpdater;
using ProductUpdater.CommandLine;
using Xunit;

namespace Fb2Library.Tests
{
    public class CommandLineTests
    {
        [Fact]
        public void UpdaterArgumentsFillRequiredRepeatedEnumAndPositionalOptions()
        {
            var args = new ProductUpdaterArgs();
            var errors = new List<string>();

            // All three switch spellings are mixed here; plugin appears twice so both values must
            // collect into Plugins in order, and the bare book.fb2 is the positional File.
            bool ok = CommandLineParser.ParseArguments(
                new[] { "--handle", "12", "/workdir:work", "-view:Genres", "--plugin", "a", "-plugin:b", "-trace", "book.fb2" },
                args, errors.Add);

            // The joined errors become the failure message, so a parse problem names the option
            // that broke.
            Assert.True(ok, string.Join("; ", errors));
            Assert.Equal("12", args.Handle);
            Assert.Equal("work", args.WorkingDir);
            Assert.Equal(Fb2LibraryView.Genres, args.View);
            Assert.Equal(new[] { "a", "b" }, args.Plugins);
            Assert.True(args.Trace);
            Assert.Equal("book.fb2", args.File);
            // ForceInstall is absent from this command line, so it must stay false.
            Assert.False(args.ForceInstall);
        }

        [Fact]
        public void AbsentOptionsTakeTheirDefaults()
        {
            var args = new ProductUpdaterArgs();

            Assert.True(CommandLineParser.ParseArguments(new[] { "-handle:1", "-workdir:w" }, args, m => { }));

            // An unset repeated option is expected as an empty collection, not null.
            Assert.Empty(args.Plugins);
            Assert.Equal(Fb2LibraryView.Default, args.View);
            Assert.Null(args.File);
        }

        [Fact]
        public void MissingRequiredOptionIsReported()
        {
            var errors = new List<string>();

            Assert.False(CommandLineParser.ParseArguments(new[] { "--workdir", "w" }, new ProductUpdaterArgs(), errors.Add));

            Assert.Contains(errors, e => e.Contains("handle"));
        }

        [Fact]
        public void SecondValueOfAnAtMostOnceOptionIsAnError()
        {
            var errors = new List<string>();

            // Two positional values both target File, which the parser must reject with exactly
            // one error.
            Assert.False(CommandLineParser.ParseArguments(new[] { "-handle:1", "-workdir:w", "a.fb2", "b.fb2" }, new ProductUpdaterArgs(), errors.Add));

            Assert.Single(errors);
        }

        [Fact]
        public void ProgramArgumentsSelectTheViewAndTheFile()
        {
            var args = new Fb2LibraryArgs();

            Assert.True(CommandLineParser.ParseArguments(new[] { "/authors", "library.fdb" }, args, m => { }));

            Assert.True(args.AuthorsView);
            Assert.False(args.GenresView);
            Assert.Equal("library.fdb", args.File);
        }
    }
}
