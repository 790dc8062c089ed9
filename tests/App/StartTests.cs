using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Tests.App
{
    /// <summary>
    /// The app's start, run through the host's runner (its own process, as the command line runs
    /// it) on a clean data folder, and a user's typed input to it.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public async Task TheStartReachesTheSignUpScreenWhoseTypedEmailIsAskedToBeConfirmedInADialog()
        {
            var data = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));
            var run = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            run.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            run.ArgumentList.Add(data);
            using (var host = Process.Start(run))
            {
                var error = host.StandardError.ReadToEndAsync();
                var read = host.StandardOutput.ReadToEndAsync();
                host.StandardInput.Write("tap Sign up with other account\ntype \"Enter your email\" tester@example.com\ntap Next\ntap Cancel\n");
                host.StandardInput.Close();
                var ended = host.WaitForExit(120000);
                if (!ended)
                    host.Kill(true);
                var output = await read;
                Assert.True(ended && host.ExitCode == 0, output + await error);

                // Each screen is printed as "== ActivityName" and the texts it shows; each input line as "> line".
                var screens = output.Split('\n').Where(l => l.StartsWith("== ")).Select(l => l.Substring(3).Trim()).ToArray();
                Assert.Equal("OmletLaunchActivity", screens.First());
                Assert.True(screens.Length > 1 && screens[1] != "OmletLaunchActivity", output);
                Assert.Contains("-- service NetworkService created", output);
                var next = output.IndexOf("> tap Next", StringComparison.Ordinal);
                var cancel = output.IndexOf("> tap Cancel", StringComparison.Ordinal);
                Assert.True(next > 0 && cancel > next, output);
                Assert.Contains("-- Dialog: Confirm your email\n   tester@example.com\n   [OK] [Cancel]", output.Substring(next, cancel - next).Replace("\r", ""));
                var answered = output.Substring(cancel);
                Assert.Contains("tester@example.com", answered);
                Assert.DoesNotContain("-- Dialog", answered);
            }
            // Core's database, made by the start-up, lies in the data folder.
            Assert.NotEmpty(Directory.GetFiles(data, "omlet.db3", SearchOption.AllDirectories));
            Directory.Delete(data, true);
        }
    }
}
