/*
 * xUnit cases that call the Dashboard's Nav methods as the page would, then match the recorded
 * script calls line by line. Most use the drive data PageCalls loads by default. Others pass their
 * own file built with DrivesFile, using lines such as drive, model, serial, lba, volume,
 * unallocated and usb. WaitFor returns the first recorded line that contains all of its fragments,
 * so each assertion works on that one call.
 */
using System.Reflection;
using Xunit;

namespace DorsaLia.Tests
{
    /// <summary>
    /// Home, tabs, menus, drive selection and drive details, from the page's calls.
    /// </summary>
    public class HomeAndMenuTests
    {
        [Fact]
        public void ATabShowsItsLayerAndMenuAndTheNavigationStateFollows()
        {
            using (PageCalls page = new PageCalls())
            {
                page.Dashboard.NavTools();
                // Opening Tools shows its layer and hides Home. The chosen panel is kept in the
                // code helper's m_panel_selected.
                page.WaitFor("toggleLayerJS(ToolsPanel, True");
                page.WaitFor("toggleLayerJS(HomePanel, False");
                Assert.Contains("window.external.NavcryptoErase()", page.WaitFor("PutInnerJS(ToolsMenu"));
                Assert.Equal(CCodeHelper.mPanelSelect.Tools, page.Dashboard.getCodeHelperInstance().m_panel_selected);

                page.Dashboard.Navtrim();
                // The Performance menu is redrawn with the other entries still linked, such as
                // perfMon.
                page.WaitFor("PutInnerJS(PerformanceMenu", "NavperfMon()");
                Assert.Equal(CCodeHelper.mPanelPerformance.Trim, page.Dashboard.getCodeHelperInstance().m_panel_performance);
            }
        }

        [Fact]
        public void AnEntryWithoutCodeSelectsItselfAndEmptiesTheSubPanel()
        {
            using (PageCalls page = new PageCalls())
            {
                page.Dashboard.NavsecureErase();
                string menu = page.WaitFor("PutInnerJS(ToolsMenu");
                // The selected entry loses its own link while its neighbours keep theirs. The sub
                // panel is set to an empty string.
                Assert.DoesNotContain("NavsecureErase()", menu);
                Assert.Contains("NavfirmwareUpdate()", menu);
                Assert.Contains("PutInnerJS(ToolsSubPanel, )", page.Lines);
            }
        }

        [Fact]
        public void ChoosingADriveRedrawsTheHomePageForIt()
        {
            using (PageCalls page = new PageCalls())
            {
                page.Dashboard.NavSelectDevice(1);
                Assert.Equal(1, page.Dashboard.m_selected_device);
                // The selected option and the total both come from the default drive data, with
                // sizes printed in GB to two decimals.
                page.WaitFor("PutInnerJS(DeviceList", "<option value='1' selected>NORVENOR SSD 860 EVO 500GB");
                page.WaitFor("PutInnerJS(TotalTitle, Total: 465.76GB");
                page.WaitFor("PutInnerJS(Volume3Legend, Data", "(J:)");
            }
        }

        [Fact]
        public void ARescanRebuildsTheDriveListFromTheEngine()
        {
            using (PageCalls page = new PageCalls())
            {
                page.Dashboard.NavSelectDevice(2);
                // The engine is reopened after DORSALIA_DRIVES changes, so the next scan sees only
                // the one drive in the new file.
                System.Environment.SetEnvironmentVariable("DORSALIA_DRIVES", PageCalls.DrivesFile(
                    "drive", "model ONLY DRIVE", "serial S1", "lba 1000000"));
                NativeMethods.OpenMiddelLayer(PageCalls.InstallDirectory + "/", "", "");
                page.Dashboard.NavScanDevices();
                Assert.Single(page.Dashboard.m_device_list);
                // The earlier selection, index 2, no longer exists after the rescan, so selection
                // returns to 0.
                Assert.Equal(0, page.Dashboard.m_selected_device);
                page.WaitFor("PutInnerJS(DeviceList", "ONLY DRIVE");
            }
        }

        [Fact]
        public void TheHomePageDrawsTheCapacityAndVolumeChartsAndPagesThroughSixVolumes()
        {
            using (PageCalls page = new PageCalls())
            {
                page.Dashboard.NavHome();
                page.WaitFor("drawCapacityPieJS(");
                page.WaitFor("PutInnerJS(Volume1Legend, Windows", "(C:)");
                page.WaitFor("PutInnerJS(Volume-control-next, <a href='javascript:external.NavVolumeControlNext();'");
                // Refreshing is hidden as the last step of a home redraw. Later cases wait for it
                // before clearing the recorded lines.
                page.WaitFor("toggleLayerJS(Refreshing, False");

                page.Clear();
                page.Dashboard.NavVolumeControlNext();
                page.WaitFor("PutInnerJS(Volume1Legend, Recovery");
                // On the second page a previous link appears. The next link is shown as long as
                // later volumes remain.
                page.WaitFor("PutInnerJS(Volume-control-prev, <a href='javascript:external.NavVolumeControlPrev();'");
            }
        }

        [Fact]
        public void VolumeLabelsAreShownAsTheTextTheyAre()
        {
            string drives = PageCalls.DrivesFile("drive", "model LABELS", "serial L1", "lba 1000000",
                "volume C: | <b>x</b> | NTFS | simple | 1000000 | 500000",
                "volume - | <i>y</i> | NTFS | simple | 1000000 | 500000");
            using (PageCalls page = new PageCalls(drives))
            {
                page.Dashboard.NavHome();
                // Labels are HTML-escaped. A drive letter follows in a black span, and a volume
                // whose letter is - gets no suffix.
                page.WaitFor("PutInnerJS(Volume3Legend, &lt;b&gt;x&lt;/b&gt; <span style='color:#000;'>(C:)</span>)");
                page.WaitFor("PutInnerJS(Volume4Legend, &lt;i&gt;y&lt;/i&gt;)");
            }
        }

        [Fact]
        public void VolumePagingStopsAtTheFirstAndTheLastPage()
        {
            using (PageCalls page = new PageCalls())
            {
                page.Dashboard.NavHome();
                page.WaitFor("toggleLayerJS(Refreshing, False");
                page.Clear();
                page.Dashboard.NavVolumeControlPrev();
                // Prev on the first page leaves the first page shown.
                page.WaitFor("PutInnerJS(Volume1Legend, Windows");
                page.WaitFor("toggleLayerJS(Refreshing, False");

                page.Dashboard.NavVolumeControlNext();
                page.WaitFor("toggleLayerJS(Refreshing, False");
                page.Clear();
                page.Dashboard.NavVolumeControlNext();
                page.WaitFor("PutInnerJS(Volume1Legend, Recovery");
                // On the last page the next-link slot is written empty.
                page.WaitFor("PutInnerJS(Volume-control-next, )");
            }
        }

        [Fact]
        public void CapacityPercentagesRaiseASmallOtherSliceToOnePercent()
        {
            // 100 GiB: a simple volume of 69.5 GiB with 20 GiB free, a 0.5 GiB mirror, 30 GiB
            // unallocated.
            string drives = PageCalls.DrivesFile("drive", "model PIE", "serial P1", "lba 209715200",
                "volume C: | Sys | NTFS | simple | 74625056768 | 21474836480",
                "volume D: | Mir | NTFS | mirror | 536870912 | 0",
                "unallocated 32212254720");
            using (PageCalls page = new PageCalls(drives))
            {
                page.Dashboard.NavHome();
                // Used is 74625056768 − 21474836480 bytes, which is 49.5 GiB or 49.5% and shows as
                // 49. Free is 20 and unallocated 30. The 0.5 GiB mirror, 0.5%, is raised to 1, so
                // the four slices still add up to 100.
                page.WaitFor("drawCapacityPieJS(49, 20, 30, 1)");
            }
        }

        [Fact]
        public void TheDriveDetailsShowAndHideTheIdentifyTable()
        {
            using (PageCalls page = new PageCalls())
            {
                page.Dashboard.NavdriveDetails();
                // The summary without the option shows the model number and the link speed but not
                // the identify table.
                string summary = page.WaitFor("PutInnerJS(ToolsSubPanel", "NV870P1T0001", "SATA 6.0Gb/s", "6.0 Gb/s");
                Assert.DoesNotContain("Ultra-DMA Mode Supported", summary);

                page.Dashboard.NavDriveDetailsShowOption();
                page.WaitFor("PutInnerJS(ToolsSubPanel", "Ultra-DMA Mode Supported", "NavDriveDetailsHideOption");
                page.Clear();
                page.Dashboard.NavDriveDetailsHideOption();
                Assert.DoesNotContain("Ultra-DMA Mode Supported", page.WaitFor("PutInnerJS(ToolsSubPanel", "NavDriveDetailsShowOption"));
            }
        }

        [Fact]
        public void ThePagesCallsRestartTheMinimizeTimerButNotOnThePerformanceCharts()
        {
            using (PageCalls page = new PageCalls())
            {
                // Reflection reads private fields by name, so renaming m_minimize_window or
                // m_minimize_timer breaks this case.
                object minimize = typeof(Dashboard).GetField("m_minimize_window", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page.Dashboard);
                System.Timers.Timer timer = (System.Timers.Timer)typeof(CMinimizeWindow).GetField("m_minimize_timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(minimize);
                page.Dashboard.NavaboutDashboard();
                Assert.True(timer.Enabled);
                page.Dashboard.NavperfMon();
                // Opening the performance charts stops the timer, and the next page call starts it
                // again.
                Assert.False(timer.Enabled);
                page.Dashboard.NavHome();
                Assert.True(timer.Enabled);
            }
        }

        [Fact]
        public void AFailingEngineCallShowsItsMappedText()
        {
            // USB entry 3 points at a folder that does not exist, so the proceed step fails.
            string drives = PageCalls.DrivesFile("drive", "model ANY", "serial A1", "lba 1000000", "usb 3 | G: GONE | no-such-folder");
            using (PageCalls page = new PageCalls(drives))
            {
                page.Dashboard.NavCryptoEraseUsbDrive(3);
                page.Dashboard.NavCryptoEraseProceedUsbDrive();
                // The lightbox must show the failed title together with the text mapped for that
                // failure.
                page.WaitFor("showLightBox(" + page.Dashboard.getText("text_failed"), page.Dashboard.getText("error_load_usb_drive"));
            }
        }
    }

    /// <summary>
    /// Which menu entries CPanelMenu enables for the selected drive.
    /// </summary>
    public class MenuEnableTests
    {
        [Fact]
        public void WithoutADriveTheFirstToolsColumnIsDisabled()
        {
            // The drive file holds only a system line, so no drive is selected. Sanitize stays
            // linked while drive details and firmware update are not.
            using (PageCalls page = new PageCalls(PageCalls.DrivesFile("system 64bit=0")))
            {
                page.Dashboard.NavTools();
                string menu = page.WaitFor("PutInnerJS(ToolsMenu");
                Assert.DoesNotContain("NavfirmwareUpdate()", menu);
                Assert.DoesNotContain("NavdriveDetails()", menu);
                Assert.Contains("Navsanitize()", menu);
            }
        }

        [Fact]
        public void AnActivatedSelfEncryptingDriveDisablesTrim()
        {
            using (PageCalls page = new PageCalls())
            {
                page.Dashboard.NavSelectDevice(1);
                page.Dashboard.NavperfMon();
                Assert.DoesNotContain("Navtrim()", page.WaitFor("PutInnerJS(PerformanceMenu"));
                // Beyond dropping the trim link, the page is told to show its disabled state with
                // showDisable(1).
                page.WaitFor("showDisable(1)");
            }
        }

        [Fact]
        public void ADuplicateDriveLosesTheFirstToolsRow()
        {
            // Both drives share model and serial, so the second entry is flagged as a duplicate.
            string drives = PageCalls.DrivesFile("drive", "model TWIN", "serial T1", "lba 1000000",
                "drive", "model TWIN", "serial T1", "lba 1000000");
            using (PageCalls page = new PageCalls(drives))
            {
                Assert.True(page.Dashboard.m_device_list[1].isDuplicate);
                page.Dashboard.NavSelectDevice(1);
                page.Dashboard.NavdriveDetails();
                string menu = page.WaitFor("PutInnerJS(ToolsMenu");
                // Secure and crypto erase are dropped for a duplicate drive, while SMART stays
                // available.
                Assert.DoesNotContain("NavsecureErase()", menu);
                Assert.DoesNotContain("NavcryptoErase()", menu);
                Assert.Contains("Navsmart()", menu);
            }
        }
    }
}
