/*
 * Tests of the settings panel and of the TRIM command line. OptionsTests drive a Dashboard through
 * PageCalls, which clears the program's registry key before each dashboard and collects the page
 * calls it prints. They then check registry values and the collected lines. TrimTests do not use
 * PageCalls: they start the executable under mono as a separate process, pass a drives file
 * through an environment variable and read the log that process leaves in the install directory.
 * Tests run one at a time because PageCalls disables parallelization for the assembly, and these
 * tests share registry keys and files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace DorsaLia.Tests
{
    /// <summary>
    /// Settings: start with the system, start minimized, language and cache policy.
    /// </summary>
    public class OptionsTests
    {
        /// <summary>
        /// RunOnce holds the command line the system runs at the next sign-in, stored under the
        /// program's value name; each toggle is checked by reading it back.
        /// </summary>
        private const string m_run_once = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\RunOnce";
        /// <summary>
        /// The program's own settings key; PageCalls deletes it first, so every value starts
        /// absent.
        /// </summary>
        private const string m_key = @"HKEY_CURRENT_USER\Software\NORVENOR\DorsaLia";

        [Fact]
        public void StartWithTheSystemWritesTheRunOnceCommandAndMinimizedAddsToIt()
        {
            using (PageCalls page = new PageCalls())
            {
                // The expected command is the assembly path in double quotes; start-minimized
                // appends " MINIMIZED" after the closing quote.
                string exe = "\"" + typeof(Dashboard).Assembly.Location + "\"";
                page.Dashboard.Navoptions();
                page.Dashboard.NavStartWithWindows();
                Assert.Equal(exe, Registry.GetValue(m_run_once, "DorsaLia", null));
                Assert.Equal(1, Registry.GetValue(m_key, "StartWithWindows", null));

                page.Dashboard.NavStartMinimized();
                Assert.Equal(exe + " MINIMIZED", Registry.GetValue(m_run_once, "DorsaLia", null));

                // A second toggle turns the option off: the RunOnce value is removed, so GetValue
                // returns the null default, and StartMinimized is reset to 0 with it.
                page.Dashboard.NavStartWithWindows();
                Assert.Null(Registry.GetValue(m_run_once, "DorsaLia", null));
                Assert.Equal(0, Registry.GetValue(m_key, "StartMinimized", null));
            }
        }

        [Fact]
        public void StartMinimizedCanBeChosenOnlyWhileStartWithTheSystemIsOn()
        {
            using (PageCalls page = new PageCalls())
            {
                page.Dashboard.Navoptions();
                // The exact spacing of the rendered template is matched: while the option is off
                // the checkbox carries "disabled", and once it is on that slot is left empty
                // before onclick.
                Assert.Contains("id=\"OptionStartMinimized\"  disabled", page.WaitFor("PutInnerJS(SettingsSubPanel"));
                // WaitFor returns the first matching line, so the first render is cleared before
                // the option changes.
                page.Clear();
                page.Dashboard.NavStartWithWindows();
                Assert.Contains("id=\"OptionStartMinimized\"   onclick", page.WaitFor("PutInnerJS(SettingsSubPanel"));
            }
        }

        [Fact]
        public void AStartWithMinimizedOpensTheWindowMinimized()
        {
            // The third argument reaches the Dashboard after DEBUG as a command-line argument, the
            // same way the RunOnce command passes MINIMIZED.
            using (PageCalls page = new PageCalls(null, null, "MINIMIZED"))
            {
                Assert.Equal(FormWindowState.Minimized, page.Dashboard.WindowState);
            }
        }

        [Fact]
        public void ALanguageIsStoredAndThePageRedrawnInItWithEnglishStandingIn()
        {
            using (PageCalls page = new PageCalls())
            {
                page.Dashboard.NavLanguage("de-DE");
                Assert.Equal("de-DE", Registry.GetValue(m_key, "Culture", null));
                page.WaitFor("PutInnerJS(SettingsSubPanel", "<option value=\"de-DE\" selected >", "Language");
                // The server log in the record directory shows the feature carousel requested from
                // the folder named by the full culture.
                PageCalls.WaitForFile(Path.Combine(PageCalls.Record, "server.log"), "/dashboard/features/de-DE/featurecarrousel.html");
                page.Dashboard.NavManual();
                // The manual URL uses only the language part, so de-DE opens um-de.html.
                page.WaitFor("Open " + PageCalls.Server + "dashboard/um/um-de.html");
            }
        }

        [Fact]
        public void TheCachePolicyFailsUnderMonoWhereTheCodeHandlesIt()
        {
            using (PageCalls page = new PageCalls())
            {
                page.Dashboard.Navoptions();
                // Clearing drops the panel drawn by Navoptions, so the assertion below sees only
                // what follows the policy change: an exception line and no redraw.
                page.Clear();
                page.Dashboard.NavCachePolicy(1);
                page.WaitFor("setWriteCaching exception:");
                Assert.DoesNotContain(page.Lines, l => l.StartsWith("PutInnerJS(SettingsSubPanel"));
            }
        }
    }

    /// <summary>
    /// The TRIM command line, run as its own process.
    /// </summary>
    public class TrimTests
    {
        /// <summary>
        /// The TRIM process writes this log in the install directory, not in the working directory.
        /// </summary>
        private static readonly string m_log = Path.Combine(PageCalls.InstallDirectory, "trimLog.txt");

        /// <summary>
        /// Starts the executable under mono with args joined by spaces, so an argument containing
        /// spaces must carry its own quotes. It deletes the old log first, so a leftover can't pass
        /// a test. It then waits up to 20 seconds and returns the log text, or "" when the run
        /// wrote none.
        /// </summary>
        private static string trim(string drives, params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(PageCalls.InstallDirectory, "DorsaLia.exe") + "\" " + string.Join(" ", args));
            start.UseShellExecute = false;
            // Relative paths used by the run resolve against the record directory, which is where
            // Defrag.log and SetDllDirectory.log are read from.
            start.WorkingDirectory = PageCalls.Record;
            // A null drives argument becomes an empty variable, not an absent one.
            start.EnvironmentVariables["DORSALIA_DRIVES"] = drives ?? "";
            File.Delete(m_log);
            using (Process process = Process.Start(start))
            {
                Assert.True(process.WaitForExit(20000), "the TRIM process did not end");
            }
            return File.Exists(m_log) ? File.ReadAllText(m_log) : "";
        }

        [Fact]
        public void TrimDefragsTheDrivesVolumesAndRecordsTheRun()
        {
            string defrag = Path.Combine(PageCalls.Record, "Defrag.log");
            string dllDirectory = Path.Combine(PageCalls.Record, "SetDllDirectory.log");
            // The logs and the settings key are removed so that every check below reflects only
            // this run.
            File.Delete(defrag);
            File.Delete(dllDirectory);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\NORVENOR\DorsaLia", false);
            string log = trim(null, "TRIM", "model=\"NORVENOR SSD 860 EVO 500GB\"", "SERIAL=NV860E500002");
            // Both of the drive's volumes are defragmented in one call with the -O -H options.
            Assert.Equal("J: K: -O -H", File.ReadAllText(defrag).Trim());
            Assert.Contains("trim completed successfuly.", log);
            // The DLL directory is set to the install directory with a trailing slash.
            Assert.Equal(PageCalls.InstallDirectory + "/", File.ReadAllText(dllDirectory).Trim());
            // The last-run time is stored as ATLR_ followed by the serial; if it is absent, the ""
            // default makes Parse throw and the test fails.
            DateTime last = DateTime.Parse((string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\NORVENOR\DorsaLia", "ATLR_NV860E500002", ""));
            Assert.True(DateTime.Now - last < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void TrimEndsWhenTheWorkerReturnsEarly()
        {
            // Without SERIAL the run ends before writing any log; with an unknown serial it logs
            // that the drive was not found.
            Assert.Equal("", trim(null, "TRIM", "MODEL=X"));
            Assert.Contains("drive was not found.", trim(null, "TRIM", "MODEL=X", "SERIAL=Y"));
            // A drive with model, serial and size but no volume lines, so there is nothing to
            // TRIM.
            string drives = PageCalls.DrivesFile("drive", "model EMPTY", "serial E1", "lba 1000000");
            Assert.Contains("Device found, but no drives to TRIM.", trim(drives, "TRIM", "MODEL=EMPTY", "SERIAL=E1"));
        }
    }
}
