/*
 * Parses the command line into a ProductUpdaterArgs object; if parsing fails it prints usage and
 * exits with 1, otherwise it exits with 0.
 */
using System;
using ProductUpdater.CommandLine;

namespace ProductUpdater
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            ProductUpdaterArgs arguments = new ProductUpdaterArgs();
            if (!CommandLineParser.ParseArguments(args, arguments, Console.Error.WriteLine))
            {
                Console.Error.WriteLine(CommandLineParser.ArgumentsUsage(typeof(ProductUpdaterArgs)));
                return 1;
            }
            return 0;
        }
    }
}
