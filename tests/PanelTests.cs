/*
 * Tests of the dashboard's panels and dialogs. Each test builds a PageCalls and calls Nav methods
 * on its Dashboard, either directly or on the window thread through Window and Nav. It then waits
 * for the page calls the dashboard prints through Trace, matching text taken from getText, so the
 * checks follow the language resources. TemplateTests check that no panel is sent with a template
 * tag left unfilled. CryptoEraseTests cover crypto erase by PSID or by USB boot file, disable
 * eDrive, the zipped report and the about panel, using drives files and folders under the record
 * directory. Output from an earlier step is cleared whenever it could satisfy a later WaitFor,
 * since WaitFor returns the first matching line.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Ionic.Zip;
using Xunit;

namespace DorsaLia.Tests
{
    /// <summary>
    /// Each panel, called through the Dashboard, sends the page its template filled in.
    /// </summary>
    public class TemplateTests
    {
        /// <summary>
        /// Each row gives a Dashboard method, the panel id its PutInnerJS call targets and,
        /// optionally, a method to call first. Methods are looked up by name, so a rename fails at
        /// run time rather than at compile time.
        /// </summary>
        [Theory]
        [InlineData("NavcryptoErase", "ToolsSubPanel")]
        [InlineData("NavDriveDetailsShowOption", "ToolsSubPanel", "NavdriveDetails")]
        [InlineData("NavonlineSupport", "HelpSubPanel")]
        [InlineData("NavgenerateReport", "HelpSubPanel")]
        [InlineData("NavaboutDashboard", "HelpSubPanel")]
        [InlineData("NavAboutEula", "HelpSubPanel")]
        [InlineData("NavdisableEdrive", "HelpSubPanel")]
        [InlineData("NavapplicationUpdate", "SettingsSubPanel")]
        [InlineData("Navoptions", "SettingsSubPanel")]
        [InlineData("NavemailAlerts", "SettingsSubPanel")]
        [InlineData("CallEmailEULA", "SettingsSubPanel")]
        public void APanelSendsItsTemplateWithEveryTagFilled(string nav, string panel, string opened = null)
        {
            using (PageCalls page = new PageCalls())
            {
                if (opened != null)
                {
                    // The page makes the call nav only on the panel that opened draws.
                    typeof(Dashboard).GetMethod(opened).Invoke(page.Dashboard, null);
                    // Clearing keeps the panel drawn by the opening call from satisfying the wait
                    // below.
                    page.Clear();
                }
                typeof(Dashboard).GetMethod(nav).Invoke(page.Dashboard, null);
                // The ", <" suffix keeps only calls whose content starts with markup.
                string html = page.WaitFor("PutInnerJS(" + panel + ", <");
                // An unfilled tag looks like <name/>. The pattern finds self-closing bare names
                // other than <br/>: "<drive_model/>" matches, while "<br/>" and "<a href=x/>" do
                // not. Asserting on the matched values makes a failure list the leftover tags.
                Assert.Empty(Regex.Matches(html, "<(?!br/>)[A-Za-z_][A-Za-z0-9_]*/>").Cast<Match>().Select(m => m.Value));
            }
        }
    }

    /// <summary>
    /// Crypto erase, disable eDrive, report and about, on the engine stand-in.
    /// </summary>
    public class CryptoEraseTests
    {
        /// <summary>
        /// The PSID that the erase accepts in these tests; AWrongPsidShowsThePsidError uses another
        /// value of the same 32-character length, which is refused.
        /// </summary>
        private const string m_psid = "A1B2C3D4E5F6G7H8J9K0L1M2N3P4Q5R6";

        [Fact]
        public void TheCryptoErasePanelFollowsTheDriveKind()
        {
            using (PageCalls page = new PageCalls())
            {
                Dashboard dashboard = page.Dashboard;
                // Before any selection the panel shows drive NV870P1T0001 as not erasable from
                // within the system and offers the USB path.
                dashboard.NavcryptoErase();
                string system = page.WaitFor("PutInnerJS(ToolsSubPanel", "NV870P1T0001");
                Assert.Contains(dashboard.getText("crypto_erase_na"), system);
                Assert.Contains(dashboard.getText("crypto_erase_create_usb"), system);

                page.Clear();
                dashboard.NavSelectDevice(1);
                dashboard.NavcryptoErase();
                // Device 1 gets the button that starts the erase here.
                Assert.Contains("external.NavCryptoEraseNow()", page.WaitFor("PutInnerJS(ToolsSubPanel", dashboard.getText("crypto_erase_title")));

                page.Clear();
                dashboard.NavSelectDevice(2);
                dashboard.NavcryptoErase();
                string raid = page.WaitFor("PutInnerJS(ToolsSubPanel", dashboard.getText("crypto_erase_na_raid_system"));
                // Device 2 is a RAID system drive, which gets its own not-available text and no
                // USB path.
                Assert.DoesNotContain(dashboard.getText("crypto_erase_create_usb"), raid);
            }
        }

        [Fact]
        public void ASelfEncryptingDriveNotActivatedIsToldSo()
        {
            // The sed=1 flag marks a self-encrypting drive that reports no activation.
            using (PageCalls page = new PageCalls(PageCalls.DrivesFile("drive", "model SED", "serial S1", "lba 1000000", "flags sed=1")))
            {
                page.Dashboard.NavcryptoErase();
                page.WaitFor("PutInnerJS(ToolsSubPanel", page.Dashboard.getText("crypto_erase_na_SED_not_activated"));
            }
        }

        [Fact]
        public void WithoutASupportedDriveOnlyTheUsbPathIsOffered()
        {
            // Only USB drives are listed. The second label carries markup, which must reach the
            // page HTML-escaped, and placeholder option 99 is the one selected.
            using (PageCalls page = new PageCalls(PageCalls.DrivesFile("usb 1 | E: NVUSB | E:", "usb 2 | F: <b>BACKUP</b> | F:")))
            {
                page.Dashboard.NavcryptoErase();
                page.WaitFor("PutInnerJS(ToolsSubPanel", page.Dashboard.getText("crypto_erase_create_usb"), "<option value=\"1\">E: NVUSB</option>", "<option value=\"99\" selected>",
                    "<option value=\"2\">F: &lt;b&gt;BACKUP&lt;/b&gt;</option>");
            }
        }

        [Fact]
        public void TheRightPsidErasesTheDriveAndShowsTheDoneBox()
        {
            using (PageCalls page = new PageCalls())
            {
                Dashboard dashboard = page.Dashboard;
                dashboard.NavSelectDevice(1);
                dashboard.NavcryptoErase();
                dashboard.NavCryptoEraseNow();
                // The sequence is: erase now opens the PSID box, enabling gives Proceed its
                // cryptoEraseProceed action, and the right PSID leads to the done box, which
                // offers a rescan. The erase gets 25 seconds.
                page.WaitFor("showLightBox(", "psidValue1", "ResetPSIDErrorSize");
                dashboard.NavCryptoEraseEnableProceed();
                page.WaitFor("setLightBoxButtons(True, Proceed, javascript:cryptoEraseProceed();, False");
                dashboard.NavCryptoEraseProceed(m_psid);
                page.WaitFor(25, "showLightBox(", dashboard.getText("crypto_erase_done_message"), "NavScanDevices");

                // After a rescan the same drive reports no volumes, which shows the erase took
                // effect.
                dashboard.NavScanDevices();
                dashboard.NavSelectDevice(1);
                NativeMethods.DiskInfo disk = new NativeMethods.DiskInfo();
                Assert.True(dashboard.getCurrentDiskInfo(ref disk));
                Assert.Equal(0, disk.VolumeCount);
            }
        }

        [Fact]
        public void AWrongPsidShowsThePsidError()
        {
            using (PageCalls page = new PageCalls())
            {
                page.Dashboard.NavSelectDevice(1);
                page.Dashboard.NavCryptoEraseNow();
                page.Dashboard.NavCryptoEraseProceed("00000000111111112222222233333333");
                page.WaitFor(25, "showLightBox(" + page.Dashboard.getText("text_failed"), page.Dashboard.getText("error_crypto_erase_psid"));
            }
        }

        [Fact]
        public void AChosenUsbDriveGetsTheBootFile()
        {
            // Drive E: resolves to a folder named "E:" in the record directory, which PageCalls
            // makes the current directory.
            string boot = Path.Combine(PageCalls.Record, "E:", "PSID_REVERT_BOOT.TXT");
            File.Delete(boot);
            using (PageCalls page = new PageCalls())
            {
                page.Dashboard.NavcryptoErase();
                page.Dashboard.NavCryptoEraseUsbDrive(1);
                page.WaitFor("showLightBox(", "javascript:external.NavCryptoEraseProceedUsbDrive();");
                page.Dashboard.NavCryptoEraseProceedUsbDrive();
                page.WaitFor("showLightBox(", page.Dashboard.getText("text_usb_done_message"));
                Assert.True(File.Exists(boot));

                page.Clear();
                // A refresh redraws the list from the drives the program reads.
                page.Dashboard.NavCryptoEraseRefreshUsbDrives();
                page.WaitFor("PutInnerJS(ToolsSubPanel", "F: BACKUP");
            }
        }

        [Fact]
        public void TheUsbProceedIsActiveAfterTheInWindowsDisclaimerWasCancelled()
        {
            using (PageCalls page = new PageCalls())
            {
                page.Dashboard.NavSelectDevice(1);
                page.Dashboard.NavCryptoEraseNow();
                // The PSID box leaves Proceed without an action and True in the last place; the
                // USB box must bring its own action with False there.
                page.WaitFor("setLightBoxButtons(True, Proceed, , True");
                page.Clear();
                page.Dashboard.NavCryptoEraseUsbDrive(1);
                page.WaitFor("showLightBox(", "javascript:external.NavCryptoEraseProceedUsbDrive();, False");
            }
        }

        [Fact]
        public void TheUsbPlaceholderAsksForADrive()
        {
            using (PageCalls page = new PageCalls())
            {
                // 99 is the placeholder option value, and both USB commands answer it by asking
                // for a drive.
                page.Dashboard.NavCryptoEraseUsbDrive(99);
                page.WaitFor("showLightBox(", page.Dashboard.getText("tooltip_select_usb_drive"));
                page.Clear();
                page.Dashboard.NavDisableEdriveUsbDrive(99);
                page.WaitFor("showLightBox(", page.Dashboard.getText("tooltip_select_usb_drive"));
            }
        }

        [Fact]
        public void DisableEdriveWritesTheFilesIntoTheChosenDrive()
        {
            string folder = Path.Combine(PageCalls.Record, "E:", "DorsaLia");
            if (Directory.Exists(folder))
            {
                // Removing the folder ensures that the files checked below come from this run.
                Directory.Delete(folder, true);
            }
            using (PageCalls page = new PageCalls())
            {
                page.Dashboard.NavdisableEdrive();
                page.WaitFor("PutInnerJS(HelpSubPanel", "E: NVUSB");
                page.Dashboard.NavDisableEdriveUsbDrive(1);
                page.WaitFor("showLightBox(", page.Dashboard.getText("disable_edrive_succeeded"));
                // The written .reg file targets HKEY_LOCAL_MACHINE.
                Assert.Contains("HKEY_LOCAL_MACHINE", File.ReadAllText(Path.Combine(folder, "block_eDrive_auto_enable.reg")));
                Assert.True(File.Exists(Path.Combine(folder, "README.txt")));

                // 7 matches no listed USB drive, so the command ends in the failure box.
                page.Dashboard.NavDisableEdriveUsbDrive(7);
                page.WaitFor("showLightBox(", page.Dashboard.getText("disable_edrive_failed"));
            }
        }

        /// <summary>
        /// A full drive (its README.txt is /dev/full) and a write-protected one (a link to the
        /// read-only /sys) each end in the failure box.
        /// </summary>
        [Fact]
        public void DisableEdriveOnADriveThatCannotBeWrittenFails()
        {
            using (PageCalls page = new PageCalls(PageCalls.DrivesFile("usb 1 | R: FULL | R:", "usb 2 | S: <b>LOCKED</b> | S:")))
            {
                page.Dashboard.NavdisableEdrive();
                page.WaitFor("PutInnerJS(HelpSubPanel", "<option value=\"2\">S: &lt;b&gt;LOCKED&lt;/b&gt;</option>");
                // This runs after the panel has listed the drives. It links R:'s README.txt to
                // /dev/full, where every write fails, and replaces S: with a link to read-only
                // /sys. Both paths are relative to the record directory.
                Process.Start("sh", "-c 'mkdir -p R:/DorsaLia && ln -sfn /dev/full R:/DorsaLia/README.txt && ln -sfn /sys S:'").WaitForExit();
                page.Dashboard.NavDisableEdriveUsbDrive(1);
                page.WaitFor("showLightBox(" + page.Dashboard.getText("text_failed"), page.Dashboard.getText("disable_edrive_failed"));
                page.Clear();
                page.Dashboard.NavDisableEdriveUsbDrive(2);
                page.WaitFor("showLightBox(" + page.Dashboard.getText("text_failed"), page.Dashboard.getText("disable_edrive_failed"));
            }
        }

        /// <summary>
        /// The copy's threads outlive the window: what they send once it is closed goes nowhere,
        /// and an unhandled exception there would end the test run.
        /// </summary>
        [Fact]
        public void ClosingTheWindowDuringADisableEdriveCopyEndsQuietly()
        {
            string readme = Path.Combine(PageCalls.Record, "E:", "DorsaLia", "README.txt");
            File.Delete(readme);
            // Window runs the dashboard under Application.Run, and Nav invokes each call on the
            // window thread, so the close comes right after the copy starts.
            using (PageCalls page = PageCalls.Window())
            {
                page.Nav(dashboard => dashboard.NavdisableEdrive());
                page.Nav(dashboard => dashboard.NavDisableEdriveUsbDrive(1));
                page.Nav(dashboard => dashboard.Close());
                // The success box and the final progress update still reach Trace after the close,
                // and the sleep gives the copy time to finish writing README.txt.
                page.WaitFor("showLightBox(", page.Dashboard.getText("disable_edrive_succeeded"));
                page.WaitFor("updateProgressBarJS(ProgressSoFar, 100");
                Thread.Sleep(1000);
                Assert.True(File.Exists(readme));
            }
        }

        /// <summary>
        /// The save dialog of NavSelectReportFile needs a person; the test sets the file it gives.
        /// </summary>
        private static void generateReport(Dashboard dashboard, string file)
        {
            // Reflection reads the private report object and sets its target file, so the test
            // skips the save dialog and calls generateReport directly.
            object report = typeof(Dashboard).GetField("m_help_generate_report", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dashboard);
            typeof(CHelpGenerateReport).GetField("m_report_file", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(report, file);
            ((CHelpGenerateReport)report).generateReport();
        }

        [Fact]
        public void TheReportIsWrittenAndZippedWithAPassword()
        {
            string csv = Path.Combine(PageCalls.Record, "report.csv");
            using (PageCalls page = new PageCalls())
            {
                generateReport(page.Dashboard, csv);
                page.WaitFor("showLightBox(", page.Dashboard.getText("help_generate_report_done"));
                Assert.Contains("NV860E500002", File.ReadAllText(csv));
                using (ZipFile zip = ZipFile.Read(Path.Combine(PageCalls.Record, "report.zip")))
                {
                    // The zip, named after the report file, holds the CSV and the msinfo text, and
                    // every entry must be encrypted.
                    Assert.Equal(new[] { "report.csv", "report_msinfo.txt" }, zip.Entries.Select(e => Path.GetFileName(e.FileName)).OrderBy(n => n));
                    Assert.All(zip.Entries, e => Assert.True(e.UsesEncryption));
                }
            }
        }

        [Fact]
        public void WithoutASupportedDriveTheSystemReportIsWrittenAndZipped()
        {
            string msinfo = Path.Combine(PageCalls.Record, "system_msinfo.txt");
            File.Delete(msinfo);
            File.Delete(Path.Combine(PageCalls.Record, "system_msinfo.zip"));
            // A drives file with only a system line leaves no supported drive, so the msinfo text
            // is the whole report.
            using (PageCalls page = new PageCalls(PageCalls.DrivesFile("system 64bit=1")))
            {
                generateReport(page.Dashboard, msinfo);
                page.WaitFor("showLightBox(", page.Dashboard.getText("help_generate_report_done"));
                Assert.True(File.Exists(msinfo));
                using (ZipFile zip = ZipFile.Read(Path.Combine(PageCalls.Record, "system_msinfo.zip")))
                {
                    Assert.Equal(new[] { "system_msinfo.txt" }, zip.Entries.Select(e => Path.GetFileName(e.FileName)));
                }
            }
        }

        [Fact]
        public void AReportWhoseZipCannotBeSavedShowsAnError()
        {
            // A directory named blocked.zip stands where the zip would be saved, so saving fails
            // with the generic error. CreateDirectory does nothing if the directory already
            // exists.
            Directory.CreateDirectory(Path.Combine(PageCalls.Record, "blocked.zip"));
            using (PageCalls page = new PageCalls())
            {
                generateReport(page.Dashboard, Path.Combine(PageCalls.Record, "blocked.csv"));
                page.WaitFor("showLightBox(" + page.Dashboard.getText("text_failed"), page.Dashboard.getText("error_generic"));
            }
        }

        [Fact]
        public void AboutShowsTheVersionAndTheLicenceFromTheProgramsFolder()
        {
            using (PageCalls page = new PageCalls())
            {
                page.Dashboard.NavaboutDashboard();
                page.WaitFor("PutInnerJS(HelpSubPanel", "1.0.0.0", "external.NavAboutEula()");
                page.Dashboard.NavAboutEula();
                page.WaitFor("PutInnerJS(HelpSubPanel", "End User Licence Agreement", "external.NavaboutDashboard()");
            }
        }
    }
}
