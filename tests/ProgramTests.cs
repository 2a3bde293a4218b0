using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    static class Programs
    {
        /// <summary>
        /// Starts the built program as a user does, with every method fully optimized from its first
        /// call as a long run would reach, presses Enter 3 s after its first output,
        /// requires that it then ends by itself with exit code 0, and returns the numbers of
        /// the critical-section sentences it printed, in order, after checking that each is whole.
        /// </summary>
        public static int[] RunUntilEnter(string dll)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, dll))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                // Lets the JIT keep a plain field in a register across a spin loop at once.
                Environment = { ["DOTNET_TieredCompilation"] = "0" },
            };
            using var process = Process.Start(start)!;
            try
            {
                var first = new char[1];
                Assert.True(process.StandardOutput.ReadAsync(first, 0, 1).Wait(TimeSpan.FromSeconds(30)), "no output");
                Thread.Sleep(3000);
                var rest = process.StandardOutput.ReadToEndAsync();
                process.StandardInput.WriteLine();
                Assert.True(process.WaitForExit(60000), "did not end after Enter");
                Assert.Equal(0, process.ExitCode);

                // A local-section line is printed outside the critical section, so it may land anywhere.
                var output = Regex.Replace(first[0] + rest.Result, @"P\d is in local section now\n", "");
                return output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line =>
                {
                    var sentence = Regex.Match(line, @"^I am P(\d) and this is my critical section$");
                    Assert.True(sentence.Success, $"mixed sentence: \"{line}\"");
                    return int.Parse(sentence.Groups[1].Value);
                }).ToArray();
            }
            finally
            {
                if (!process.HasExited)
                {
                    process.Kill(true);
                }
            }
        }
    }

    public class CriticalSectionSemNTests
    {
        [Fact]
        public void FiveThreadsPrintWholeSentencesAndEndOnEnter()
        {
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, Programs.RunUntilEnter("CriticalSectionSemN.dll").Distinct().OrderBy(k => k));
        }
    }

    public class CriticalSectionSemTests
    {
        [Fact]
        public void TwoThreadsPrintWholeSentencesAndEndOnEnter()
        {
            Assert.Equal(new[] { 1, 2 }, Programs.RunUntilEnter("CriticalSectionSem.dll").Distinct().OrderBy(k => k));
        }
    }

    public class DekkerTests
    {
        [Fact]
        public void TwoThreadsPrintWholeSentencesAndEndOnEnter()
        {
            Assert.Equal(new[] { 1, 2 }, Programs.RunUntilEnter("Dekker.dll").Distinct().OrderBy(k => k));
        }
    }

    public class CriticalSection1Tests
    {
        [Fact]
        public void TwoThreadsAlternateStrictlyFromP1AndEndOnEnter()
        {
            var order = Programs.RunUntilEnter("CriticalSection1.dll");
            Assert.Contains(2, order);
            Assert.Equal(order.Select((_, i) => i % 2 + 1), order);
        }
    }
}
