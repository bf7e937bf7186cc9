/*
 * Fills the dashboard's capacity section. It reads the selected disk's volumes and regions, splits
 * the disk size into free, used, unallocated and other space in GB, and sends labels, legend
 * colors and a four-slice pie through the dashboard's script bridge. init must run first to store
 * the dashboard, and drawChart then does all of the work on a new thread. When no disk info can be
 * read or no device is selected, the section is reset to a not-available state.
 */
using System.Windows.Forms;
using System.Threading;

//!!!!!!!!!!For Raid
using System.Runtime.InteropServices;   //required for DLLImport

namespace DorsaLia
{
    public class CCapacityChart
    {
        /// <summary>
        /// Bytes per GB, taken as 1024^3; every byte count here is divided by it to get GB.
        /// </summary>
        private double dTogb = 1073741824.0;

        /// <summary>
        /// Supplies disk info, the selected device, localized text and the script bridge; it is
        /// null until init is called.
        /// </summary>
        private Dashboard m_dashboard;

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
        }

        /// <summary>
        /// Each call starts its own thread and returns without waiting for the chart to be drawn.
        /// </summary>
        public void drawChart()
        {
            Thread thread = new Thread(() => drawChartThread());
            thread.Start();
        }

        /// <summary>
        /// Everything shown comes from one DiskInfo read at the start.
        /// </summary>
        private void drawChartThread()
        {
            double dTotalFreeSpace = 0;
            double dTotalUsedSpace = 0;
            double dTotalUnallocated = 0;
            double dTotalCapacity;
            double dFreeToGB;
            double dUsedToGB;
            double dUnallocatedToGB;
            double dOtherToGB;
            int iIsFreePct;
            int iIsUsedPct;
            int iIsUnallocatedPct;
            int iIsOtherPct;
            //!!!!!For raid
            string sLabel = "Disk ";
            string lastLtr;
            NativeMethods.DiskInfo disk;
            disk = new NativeMethods.DiskInfo();

            // Needs both a successful disk read and a selected index of zero or more, because that
            // index is then used to look up the device entry for the title.
            if (m_dashboard.getCurrentDiskInfo(ref disk) && m_dashboard.m_selected_device >= 0)
            {
                if (m_dashboard.m_device_list[m_dashboard.m_selected_device].isHWRaid)
                {
                    m_dashboard.getJavascriptInstance().PutInnerJS("RaidTitle", m_dashboard.getText("text_hardware_raid")); //!!!!For Raid
                }
                else if (m_dashboard.m_device_list[m_dashboard.m_selected_device].isSWRaid)
                {
                    m_dashboard.getJavascriptInstance().PutInnerJS("RaidTitle", m_dashboard.getText("text_software_raid")); //!!!!For Raid
                }
                else
                {
                    // A non-RAID disk is titled "Disk " plus the last character of its device
                    // name, so a name ending in 2 gives "Disk 2".
                    lastLtr = (m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.name[m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.name.Length - 1]).ToString();
                    if (lastLtr != string.Empty)
                    {
                        sLabel += lastLtr;
                        m_dashboard.getJavascriptInstance().PutInnerJS("RaidTitle", sLabel);
                    }
                    else
                    {
                        m_dashboard.getJavascriptInstance().PutInnerJS("RaidTitle", "");
                    }
                }

                // Clears any not-available text left from an earlier draw before real values are
                // shown.
                m_dashboard.getJavascriptInstance().PutInnerJS("CapacityPieNA", "");

                // Legend dots take their slice colors here; the not-available branch below paints
                // them white.
                m_dashboard.getJavascriptInstance().changeBackgroundColorJS("FreeDot", "#00c89d");
                m_dashboard.getJavascriptInstance().changeBackgroundColorJS("UsedDot", "#526ae6");
                m_dashboard.getJavascriptInstance().changeBackgroundColorJS("UnallocatedDot", "#eaeaea");
                m_dashboard.getJavascriptInstance().changeBackgroundColorJS("OtherDot", "#7e4fd0");
                m_dashboard.getJavascriptInstance().changeBackgroundColorJS("FullDot", "#c44787");

                // Disk capacity in GB, the base that every percentage is taken against.
                dTotalCapacity = disk.size / dTogb;
                //read the disk info for compute the free space and the used space and unallocated space in GB
                for (int i = 0; i < disk.VolumeCount; i++)
                {
                    // Only simple volumes are counted. Their full size goes to used and their free
                    // bytes to free, so at this point used holds the total volume size.
                    if (NativeMethods.VDS_VOLUME_TYPE.VDS_VT_SIMPLE == disk.VolumeInfos[i].type)
                    {
                        dTotalUsedSpace += disk.VolumeInfos[i].TotalNumberOfBytes;
                        dTotalFreeSpace += disk.VolumeInfos[i].TotalNumberOfFreeBytes;
                    }
                }

                // With no volumes, the whole disk is unallocated. With fewer volumes than regions,
                // only regions whose volumeIndex is -1 are added. When the two counts match,
                // unallocated stays zero.
                if (0 == disk.VolumeCount)
                {
                    dTotalUnallocated = disk.size;
                }
                else if (disk.VolumeCount < disk.RegionCount)
                {
                    for (int i = 0; i < disk.RegionCount; i++)
                    {
                        if (-1 == disk.RegionInfos[i].volumeIndex)
                        {
                            dTotalUnallocated += disk.RegionInfos[i].ullSize;
                        }
                    }
                }

                dFreeToGB = dTotalFreeSpace / dTogb;
                dUsedToGB = dTotalUsedSpace / dTogb;
                dUnallocatedToGB = dTotalUnallocated / dTogb;
                // Other is whatever remains of the disk after volume size and unallocated space
                // are taken out.
                dOtherToGB = dTotalCapacity - dUsedToGB - dUnallocatedToGB;    //Other is always used

                //2011.1 change not to use dUsedToGB because other partitions usage is not counted
                dUsedToGB = dUsedToGB - dFreeToGB;   //v1.7.8300.0 change not to use disk.OccupyBytes/dTogb
                // Example: a 500 GB disk with one 400 GB simple volume (100 GB free) and one 50 GB
                // unallocated region gives other = 500 - 400 - 50 = 50 and used = 400 - 100 = 300,
                // so free 20, used 60, unallocated 10 and other 10 percent. When capacity is zero,
                // everything below is skipped and the labels and pie keep what they showed before.
                if (dTotalCapacity > 0)
                {
                    // The int casts truncate, so the slices can total less than 100; for example,
                    // 33.9 becomes 33.
                    iIsFreePct = (int)(100.0 * dFreeToGB / dTotalCapacity);
                    iIsUsedPct = (int)(100.0 * dUsedToGB / dTotalCapacity);
                    iIsUnallocatedPct = (int)(100.0 * dUnallocatedToGB / dTotalCapacity);
                    iIsOtherPct = (int)(100.0 * dOtherToGB / dTotalCapacity);

                    // A slice above 0.1 GB that truncates to 0 is raised to 1 so it stays visible.
                    // The clamps below then set any negative percentage to 0, which can happen to
                    // other when volume and unallocated sizes add up to more than the disk size.
                    if (dUnallocatedToGB > 0.1 && iIsUnallocatedPct < 1)
                    {
                        iIsUnallocatedPct = 1;  //don't show as zero
                    }
                    if (dOtherToGB > 0.1 && iIsOtherPct < 1)
                    {
                        iIsOtherPct = 1;        //don't show as zero
                    }
                    if (dUsedToGB > 0.1 && iIsUsedPct < 1)
                    {
                        iIsUsedPct = 1;         //don't show as zero
                    }
                    if (iIsOtherPct < 0)
                    {
                        iIsOtherPct = 0;        //to avoid a negative number
                    }
                    if (iIsFreePct < 0)
                    {
                        iIsFreePct = 0;        //to avoid a negative number
                    }
                    if (iIsUsedPct < 0)
                    {
                        iIsUsedPct = 0;        //to avoid a negative number
                    }
                    if (iIsUnallocatedPct < 0)
                    {
                        iIsUnallocatedPct = 0;        //to avoid a negative number
                    }
                    // Unlike the slices above, free has no 0.1 GB threshold: any free bytes at all
                    // keep it at 1 or more.
                    if (dTotalFreeSpace > 0 && iIsFreePct == 0)
                    {
                        iIsFreePct = 1;         //don't show as zero
                    }
                    if (0 == iIsOtherPct && 0 == iIsUsedPct && 0 == iIsUnallocatedPct)   //when all other parts are zero,
                    {                                                                    //show the whole pie as free
                        iIsFreePct = 100;
                    }

                    // Sizes use thousands separators and two decimals, so 1234.5 becomes
                    // "1,234.50GB".
                    m_dashboard.getJavascriptInstance().PutInnerJS("TotalTitle", m_dashboard.getText("title_total") + ": " + dTotalCapacity.ToString("#,0.00") + "GB");

                    m_dashboard.getJavascriptInstance().PutInnerJS("FreeValue", m_dashboard.getText("text_free") + ": <b>" + dFreeToGB.ToString("#,0.00") + "GB</b>");
                    m_dashboard.getJavascriptInstance().PutInnerJS("UsedValue", m_dashboard.getText("text_used") + ": <b>" + dUsedToGB.ToString("#,0.00") + "GB</b>");
                    m_dashboard.getJavascriptInstance().PutInnerJS("UnallocatedValue", m_dashboard.getText("text_unallocated") + ": <b>" + dUnallocatedToGB.ToString("#,0.00") + "GB</b>");
                    m_dashboard.getJavascriptInstance().PutInnerJS("OtherValue", m_dashboard.getText("text_other") + ": <b>" + dOtherToGB.ToString("#,0.00") + "GB</b>");
                    m_dashboard.getJavascriptInstance().PutInnerJS("FullValue", m_dashboard.getText("text_full"));

                    // The arguments are in the order used, free, unallocated, other.
                    m_dashboard.getJavascriptInstance().drawCapacityPieJS(iIsUsedPct, iIsFreePct, iIsUnallocatedPct, iIsOtherPct);
                }
            }
            else
            {
                // Not-available state: shows the message, draws an empty pie, clears the value
                // labels and paints four of the legend dots white.
                m_dashboard.getJavascriptInstance().PutInnerJS("CapacityPieNA", m_dashboard.getText("text_not_available"));
                m_dashboard.getJavascriptInstance().PutInnerJS("RaidTitle", "");
                m_dashboard.getJavascriptInstance().drawCapacityPieJS(0, 0, 0, 0);
                m_dashboard.getJavascriptInstance().PutInnerJS("TotalTitle", "");
                m_dashboard.getJavascriptInstance().PutInnerJS("FreeValue", "");
                m_dashboard.getJavascriptInstance().PutInnerJS("UsedValue", "");
                m_dashboard.getJavascriptInstance().PutInnerJS("UnallocatedValue", "");
                m_dashboard.getJavascriptInstance().PutInnerJS("OtherValue", "");

                m_dashboard.getJavascriptInstance().changeBackgroundColorJS("FreeDot", "#FFF");
                m_dashboard.getJavascriptInstance().changeBackgroundColorJS("UsedDot", "#FFF");
                m_dashboard.getJavascriptInstance().changeBackgroundColorJS("UnallocatedDot", "#FFF");
                m_dashboard.getJavascriptInstance().changeBackgroundColorJS("OtherDot", "#FFF");
            }
        }
    }
}
