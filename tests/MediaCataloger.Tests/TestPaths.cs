/*
 * Resolves paths under the test build output and creates a unique temporary folder for each
 * caller.
 */
using System;
using System.IO;

namespace MediaCataloger.Tests
{
    static class TestPaths
    {
        public static string Output { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        public static string Data { get { return Path.Combine(Output, "Data"); } }

        /// <summary>
        /// Another project's build output, in the same configuration as the tests.
        /// </summary>
        public static string OutputOf(string project)
        {
            // Swaps the tests/MediaCataloger.Tests part of the path for the project name, keeping
            // what follows it.
            return Output.Replace(Path.Combine("tests", "MediaCataloger.Tests"), project);
        }

        public static string NewFolder(string name)
        {
            // The GUID in N form makes each call's folder new.
            string folder = Path.Combine(Path.GetTempPath(), "mediacataloger-tests", name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
