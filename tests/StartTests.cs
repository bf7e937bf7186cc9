/*
 * Checks the device state a fresh PageCalls exposes through its Dashboard: the three sample drives
 * in the order given, the default selection, the RAID flag, the second drive's model and identify
 * data, its volumes once selected, and the USB drive names.
 */
using System;
using System.Linq;
using Xunit;

namespace DorsaLia.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStartHoldsTheSampleDrivesAsTheEngineGivesThem()
        {
            using (PageCalls page = new PageCalls())
            {
                Dashboard dashboard = page.Dashboard;
                Assert.Equal(new[] { "NV870P1T0001", "NV860E500002", "NV850R256003" }, dashboard.m_device_list.Select(d => d.dl.idInfo.Serial_Num));
                Assert.Equal(0, dashboard.m_selected_device);
                Assert.True(dashboard.m_device_list[2].isHWRaid);

                Dashboard.device_info sed = dashboard.m_device_list[1];
                Assert.Equal("NORVENOR SSD 860 EVO 500GB", sed.dl.idInfo.Model_Name);
                // Identify word 88 sits at byte offset 176, since each word takes two bytes, and
                // BitConverter reads it in machine order.
                Assert.Equal(0x207F, BitConverter.ToUInt16(sed.dl.idInfo.IdentifyBuf, 88 * 2));
                dashboard.NavSelectDevice(1);
                NativeMethods.DiskInfo disk = new NativeMethods.DiskInfo();
                Assert.True(dashboard.getCurrentDiskInfo(ref disk));
                // Only the first VolumeCount entries are compared, so any further slots in
                // VolumeInfos are ignored.
                Assert.Equal(new[] { "J:", "K:" }, disk.VolumeInfos.Take(disk.VolumeCount).Select(v => v.driveName));
                Assert.Equal(new[] { "E: NVUSB", "F: BACKUP" }, dashboard.m_usb_drives_list.Select(u => u.name));
            }
        }
    }
}
