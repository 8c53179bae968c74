/*
 * Runs the console performance program twice in a folder that holds its build output but no
 * database file, types single keys at it and waits for the expected text after each key.
 * TypedProgram starts the program under script so that it has a terminal, and collects its output
 * on a background thread. Each expectation is matched only in text that comes after the previous
 * match. The second start checks that the items written during the first start are still read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace MediaCataloger.Tests
{
    /// <summary>
    /// The console program started as its user starts it: under a terminal (script), keys typed.
    /// </summary>
    public class ConsoleProgramTests
    {
        [Fact]
        public void WritesAndReadsKeepTheirItemsAcrossStarts()
        {
            string folder = TestPaths.NewFolder("console");
            string build = TestPaths.OutputOf("001_CE40PerformanceTest");
            // The .sdf file is skipped so that the first start creates a new database in the test
            // folder.
            foreach (string file in Directory.GetFiles(build))
                if (Path.GetExtension(file) != ".sdf")
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));

            using (var program = new TypedProgram(folder))
            {
                program.Type('w', "Save changes:");
                program.Type('r', "50 items read");
                program.Type('w', "Save changes:");
                program.Type('r', "100 items read");
                program.Exit('x');
            }
            Assert.True(File.Exists(Path.Combine(folder, "CE40PerformanceTest.ModelContext.sdf")));
            using (var program = new TypedProgram(folder))
            {
                program.Type('r', "100 items read");
                program.Exit('x');
            }
        }

        private sealed class TypedProgram : IDisposable
        {
            private readonly Process process;
            private readonly StringBuilder output = new StringBuilder();
            private int read;

            public TypedProgram(string folder)
            {
                // The options are -q for quiet, -e to pass the child's exit code through and -c to
                // run the command; /dev/null discards the typescript.
                var start = new ProcessStartInfo("script", "-qec \"mono CE40PerformanceTest.exe\" /dev/null")
                {
                    WorkingDirectory = folder,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                };
                process = Process.Start(start);
                new Thread(() =>
                {
                    int c;
                    // Reads one character at a time so that prompts ending without a newline are
                    // seen at once. The lock is shared with WaitFor.
                    while ((c = process.StandardOutput.Read()) >= 0)
                        lock (output) output.Append((char)c);
                }) { IsBackground = true }.Start();
                WaitFor("- X: Exit");
            }

            public void Type(char key, string expected)
            {
                process.StandardInput.Write(key);
                process.StandardInput.Flush();
                WaitFor(expected);
            }

            public void Exit(char key)
            {
                process.StandardInput.Write(key);
                process.StandardInput.Flush();
                Assert.True(process.WaitForExit(30000), "the program did not end");
            }

            private void WaitFor(string expected)
            {
                var clock = Stopwatch.StartNew();
                while (clock.Elapsed < TimeSpan.FromSeconds(60))
                {
                    lock (output)
                    {
                        // Searching from read means each expectation can only match new text. For
                        // example, once "Save changes:" has been found, the next w needs another
                        // "Save changes:" printed after it.
                        int at = output.ToString().IndexOf(expected, read, StringComparison.Ordinal);
                        if (at >= 0)
                        {
                            read = at + expected.Length;
                            return;
                        }
                    }
                    Thread.Sleep(100);
                }
                lock (output) Assert.Fail("no \"" + expected + "\" in: " + output);
            }

            /// <summary>
            /// Kills a program left running when a test fails before reaching Exit.
            /// </summary>
            public void Dispose()
            {
                if (!process.HasExited)
                    process.Kill();
            }
        }
    }
}
