/*
 * Draws the dashboard's volume bar chart. It reads the current disk's volumes from the Dashboard
 * and pushes bar sizes, titles, legends, tooltips and paging links into the hosted page through
 * the Dashboard's JavaScript and tooltip helpers. drawChart runs the whole computation on a new
 * thread. init must run first, because every step goes through the stored Dashboard. The page has
 * five bar slots, so up to five volumes get fixed slots and larger sets show as a five-wide
 * window. showNextVolume and showPrevVolume only move that window's start, and the chart changes
 * when drawChart runs again.
 */
using System;
using System.Net;
using System.Windows.Forms;

namespace DorsaLia
{
    public class CVolumeChart
    {
        // 수정 시에는 Volume Health 에 대한 정보도 CNativeMethods.cs 를 통해 갱신되어야 함.
        public enum volume_health : int
        {
            /// <summary>
            /// Each member has an explicit int code, so reordering or inserting members leaves the
            /// existing codes unchanged.
            /// </summary>
            Unknown = 0,
            Healthy = 1,
            Rebuilding = 2,
            Stale = 3,
            Failing = 4,
            Failing_redundancy = 5,
            Failed_redundancy = 6,
            Failed_redundancy_failing = 7,
            Failed = 8,
            Replaced = 9,
            Pending_failure = 10,
            degraded = 11
        }

        /// <summary>
        /// Every disk query, localized string, page update and tooltip goes through this reference,
        /// so any call before init fails on a null reference.
        /// </summary>
        private Dashboard m_dashboard;
        /// <summary>
        /// Set only by a successful draw, so before the first draw it is 0 and both paging methods
        /// do nothing.
        /// </summary>
        private int m_current_volume_count;
        /// <summary>
        /// Index of the first volume in the five-wide window; it is written by the paging methods
        /// and read and clamped by the drawing thread.
        /// </summary>
        private int m_start_index;
        private bool m_drawing;
        /// <summary>
        /// Bytes per GB as 1024³, so 53,687,091,200 bytes become 50.00 GB in the tooltip.
        /// </summary>
        private double dTogb = 1024.0 * 1024 * 1024;
        /// <summary>
        /// The &lt;TEXT_PREV/&gt; placeholder is replaced with localized text before the link is
        /// inserted, and clicking it calls NavVolumeControlPrev on the page's external host object.
        /// </summary>
        private const string m_control_prev = "<a href='javascript:external.NavVolumeControlPrev();' class='volume-control-prev' title='<TEXT_PREV/>'></a>";
        private const string m_control_next = "<a href='javascript:external.NavVolumeControlNext();' class='volume-control-next' title='<TEXT_NEXT/>'></a>";

        /// <summary>
        /// Resets the window to the first volume, so a re-initialised chart starts paging from the
        /// beginning.
        /// </summary>
        public void init(Dashboard mainForm)
        {
            m_start_index = 0;
            m_dashboard = mainForm;
        }

        #region private sub method
        /// <summary>
        /// Uses the volume name plus the drive letter in black when a letter exists, the name alone
        /// when there is none, and an empty string when both are empty. The name is HTML-encoded,
        /// so the page shows a label as the text it is.
        /// </summary>
        private string getLegend(int index, NativeMethods.DiskInfo cur_di)
        {
            if (cur_di.VolumeInfos[index].driveName != string.Empty)
                return WebUtility.HtmlEncode(cur_di.VolumeInfos[index].VolumeName) + " <span style='color:#000;'>(" + cur_di.VolumeInfos[index].driveName + ")</span>";
            else if (cur_di.VolumeInfos[index].VolumeName != string.Empty)
                return WebUtility.HtmlEncode(cur_di.VolumeInfos[index].VolumeName);

            return "";
        }

        /// <summary>
        /// Builds the two-line tooltip from two localized templates by filling their placeholders
        /// with the file system type and the free, free-percent and total sizes in GB.
        /// </summary>
        private string getTooltipText(int index, NativeMethods.DiskInfo cur_di)
        {
            string strTooltipText = "";
            double dFreeSpace = cur_di.VolumeInfos[index].TotalNumberOfFreeBytes / dTogb;
            double dTotalSpace = cur_di.VolumeInfos[index].TotalNumberOfBytes / dTogb;
            // The free share of this volume's own size, for example 50 GB free of 200 GB gives
            // 25.0; a zero-byte volume has no free share.
            double dDangerPercentType2 = (dTotalSpace > 0) ? 100 * dFreeSpace / dTotalSpace : 0;

            //이 볼륨의 파일 시스템: <FILE_SYSTEM/><br />용량 <FREE_SIZE/>GB(<FREE_PERCENT/>%) / <TOTAL_SIZE/>GB
            string strText = m_dashboard.getText("volume_chart_file_system");
            strText = strText.Replace("<FILE_SYSTEM/>", cur_di.VolumeInfos[index].fileSystemType);
            strTooltipText = strText + "</br>";

            strText = m_dashboard.getText("volume_chart_capacity");
            // The "#,0.00" format gives group separators and two decimals, e.g. 1234.5 becomes
            // "1,234.50" under an English culture; the percent uses one decimal.
            strText = strText.Replace("<FREE_SIZE/>", dFreeSpace.ToString("#,0.00") + "GB");
            strText = strText.Replace("<FREE_PERCENT/>", dDangerPercentType2.ToString("#,0.0"));
            strText = strText.Replace("<TOTAL_SIZE/>", dTotalSpace.ToString("#,0.00") + "GB");
            strTooltipText += strText;

            return strTooltipText;
        }

        #endregion

        // public method
        public void drawChart()
        {
            // Each call starts a separate thread, so two quick calls can draw at the same time
            // against the same page and fields.
            System.Threading.Thread thread = new System.Threading.Thread(drawChartThread);
            thread.Start();
        }

        /// <summary>
        /// Moves the window one step right, stopping when its last slot reaches the last volume:
        /// with 8 volumes the start can go no higher than 3, showing volumes 4 to 8.
        /// </summary>
        public void showNextVolume()
        {
            if (m_current_volume_count > 5)
            {
                if (m_start_index < m_current_volume_count - 5)
                    m_start_index++;
            }
        }

        /// <summary>
        /// Moves the window one step left, never below 0. Like showNextVolume, it does nothing when
        /// five or fewer volumes fit without paging.
        /// </summary>
        public void showPrevVolume()
        {
            if (m_current_volume_count > 5)
            {
                if (m_start_index > 0)
                    m_start_index--;
            }
        }

        /// <summary>
        /// Computes per-volume bar data in two passes, first titles and the largest size and then
        /// bar lengths. It then clears the five slots and fills them according to the volume count.
        /// Both the failure path and the success path end by reporting status done to the
        /// dashboard.
        /// </summary>
        private void drawChartThread()
        {
            // 드로잉 중
            ulong largestVolume = 0;
            double[] unusedPercent;
            double[] usedPercent;
            string[] VolumeTitles;
            int[] bLegend;
            int[] bPercentType2;

            m_drawing = true;

            NativeMethods.DiskInfo cur_di = new NativeMethods.DiskInfo();

            // 연결된 디스크가 없습니다.
            // 볼륨 정보가 없다면 볼륨 차트를 그리지 않음.
            if (m_dashboard.getCurrentDiskInfo(ref cur_di) == false)
            {
                // With no disk info, only the "not available" text is shown. The chart's slots are
                // left as they were, and m_current_volume_count keeps its previous value.
                m_dashboard.getJavascriptInstance().PutInnerJS("VolumeChartNA", m_dashboard.getText("volume_chart_na"));
            }
            else
            {
                // Stored for the paging methods, which use it to bound the window start.
                m_current_volume_count = cur_di.VolumeCount;
                if (cur_di.VolumeCount < 1)
                {
                    m_dashboard.getJavascriptInstance().PutInnerJS("VolumeChartNA", m_dashboard.getText("volume_chart_na"));
                }
                else
                {
                    m_dashboard.getJavascriptInstance().PutInnerJS("VolumeChartNA", "");
                }

                // Volumes skipped below keep a null title and zero flags, because new arrays start
                // zeroed.
                VolumeTitles = new string[cur_di.VolumeCount];
                bLegend = new int[cur_di.VolumeCount];
                bPercentType2 = new int[cur_di.VolumeCount];

                for (int i = 0; i < cur_di.VolumeCount; i++)
                {
                    // Volumes of unknown type get no title and do not count toward the largest
                    // size that scales every bar.
                    if (cur_di.VolumeInfos[i].type != NativeMethods.VDS_VOLUME_TYPE.VDS_VT_UNKNOWN)
                    {
                        if (cur_di.VolumeInfos[i].TotalNumberOfBytes > largestVolume)
                            largestVolume = cur_di.VolumeInfos[i].TotalNumberOfBytes;
                        if (cur_di.VolumeInfos[i].type == NativeMethods.VDS_VOLUME_TYPE.VDS_VT_SIMPLE)
                        {
                            // The numbers appear only when there are more than five volumes and
                            // paging is possible. The number is the 1-based position in the full
                            // list, e.g. the seventh volume shows "7".
                            if (cur_di.VolumeCount > 5)
                                VolumeTitles[i] = (i + 1).ToString();
                            else
                                VolumeTitles[i] = "";
                            bLegend[i] = 0;
                        }
                        else
                        {
                            // A bLegend of 1 marks multi-disk layouts for the page. A type not
                            // listed here keeps a null title and 0.
                            switch (cur_di.VolumeInfos[i].type)
                            {
                                case NativeMethods.VDS_VOLUME_TYPE.VDS_VT_MIRROR:
                                    VolumeTitles[i] = "Mirrored";
                                    bLegend[i] = 1;
                                    break;
                                case NativeMethods.VDS_VOLUME_TYPE.VDS_VT_PARITY:
                                    VolumeTitles[i] = "Parity";
                                    bLegend[i] = 1;
                                    break;
                                case NativeMethods.VDS_VOLUME_TYPE.VDS_VT_SPAN:
                                    VolumeTitles[i] = "Spanned";
                                    bLegend[i] = 1;
                                    break;
                                case NativeMethods.VDS_VOLUME_TYPE.VDS_VT_STRIPE:
                                    VolumeTitles[i] = "Striped";
                                    bLegend[i] = 1;
                                    break;
                            }

                        }

                    }
                }

                // For each volume, unusedPercent holds the bar's full length as a percent of the
                // largest volume, and usedPercent holds the used part of that length on the same
                // scale.
                unusedPercent = new double[cur_di.VolumeCount];
                usedPercent = new double[cur_di.VolumeCount];
                for (int i = 0; i < cur_di.VolumeCount; i++)
                {
                    if (cur_di.VolumeInfos[i].TotalNumberOfBytes != 0 &&
                        largestVolume != 0)
                    {
                        // The largest volume, and any volume of the same size, fills the full
                        // length of 100, so its used part is simply its own used percent.
                        if (largestVolume == cur_di.VolumeInfos[i].TotalNumberOfBytes)
                        {
                            // The largest volume fills the whole bar, so the used part is its
                            // plain used percent. Under 5% free flags it as below.
                            unusedPercent[i] = 100;
                            usedPercent[i] = 100 * (((double)cur_di.VolumeInfos[i].TotalNumberOfBytes - (double)cur_di.VolumeInfos[i].TotalNumberOfFreeBytes) / cur_di.VolumeInfos[i].TotalNumberOfBytes);
                            if (100 - usedPercent[i] < 5)
                                bPercentType2[i] = 1;
                        }
                        else
                        {
                            // Example with a 1000 GB largest volume and a 250 GB volume with 50 GB
                            // free: dUnused = 20, dUsed = 0.8, the bar is 25 long and its used
                            // part is 20.
                            double dUnused = (100.0 * cur_di.VolumeInfos[i].TotalNumberOfFreeBytes) / cur_di.VolumeInfos[i].TotalNumberOfBytes;
                            double dUsed = ((double)cur_di.VolumeInfos[i].TotalNumberOfBytes - (double)cur_di.VolumeInfos[i].TotalNumberOfFreeBytes) / cur_di.VolumeInfos[i].TotalNumberOfBytes;
                            unusedPercent[i] = 100.0 * cur_di.VolumeInfos[i].TotalNumberOfBytes / largestVolume;
                            usedPercent[i] = unusedPercent[i] * dUsed;

                            dUsed = dUsed * 100;
                            // A bar under 2 is widened to 4 with a used part of 1, unless the
                            // volume is almost full or almost empty. E.g. a 10 GB volume, half
                            // used, next to a 1000 GB one would be 1 long and becomes 4.
                            if (unusedPercent[i] < 2 &&
                                dUsed < 98 &&
                                dUnused > 2)
                            {
                                unusedPercent[i] = 4;
                                usedPercent[i] = 1;
                            }

                            // Flags the bar when less than 5% of this volume's own size is free.
                            if (dUnused < 5)
                                bPercentType2[i] = 1;
                            else
                                bPercentType2[i] = 0;
                        }
                    }
                    else
                    {
                        // A zero-byte volume, or a set with no sized volume, gets an empty length
                        // with a used part of 100.
                        unusedPercent[i] = 0;
                        usedPercent[i] = 100;
                    }
                }

                // All bars and both paging links are cleared first, so slots a smaller volume set
                // does not fill stay hidden.
                m_dashboard.getJavascriptInstance().hideAllChartBarJS();
                m_dashboard.getJavascriptInstance().hideChartBarJS(1);
                m_dashboard.getJavascriptInstance().hideChartBarJS(2);
                m_dashboard.getJavascriptInstance().hideChartBarJS(3);
                m_dashboard.getJavascriptInstance().hideChartBarJS(4);
                m_dashboard.getJavascriptInstance().hideChartBarJS(5);
                m_dashboard.getJavascriptInstance().PutInnerJS("Volume-control-prev", "");
                m_dashboard.getJavascriptInstance().PutInnerJS("Volume-control-next", "");
                // Slot layout by count: one volume uses slot 3, two use slots 3–4, three use 2–4,
                // four use 1–4, and five use 1–5. Larger sets go through the paged window below.
                switch (cur_di.VolumeCount)
                {
                    case 0:
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume1Title", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume2Title", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume3Title", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume4Title", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume5Title", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume1Legend", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume2Legend", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume3Legend", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume4Legend", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume5Legend", "");
                        break;
                    case 1:
                        // The int casts truncate, so a bar of 99.7 is drawn as 99.
                        m_dashboard.getJavascriptInstance().drawChartBarJS(3, (int)(unusedPercent[0]), (int)(usedPercent[0]), bLegend[0], bPercentType2[0]);
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume3Title", VolumeTitles[0]);
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume1Title", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume2Title", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume4Title", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume5Title", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume3Legend", getLegend(0, cur_di));
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume1Legend", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume2Legend", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume4Legend", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume5Legend", "");
                        // The four tooltip targets of a slot all get the same text, so hovering
                        // any part of the bar shows the volume's details.
                        m_dashboard.getTooltipsInstance().createTooltip2("Volume3Used100", "", getTooltipText(0, cur_di), 40, -220);
                        m_dashboard.getTooltipsInstance().createTooltip2("Volume3FreeRaid", "", getTooltipText(0, cur_di), 40, -220);
                        m_dashboard.getTooltipsInstance().createTooltip2("Volume3Free", "", getTooltipText(0, cur_di), 40, -220);
                        m_dashboard.getTooltipsInstance().createTooltip2("Volume3Used", "", getTooltipText(0, cur_di), 40, -220);

                        break;
                    case 2:
                        m_dashboard.getJavascriptInstance().drawChartBarJS(3, (int)(unusedPercent[0]), (int)(usedPercent[0]), bLegend[0], bPercentType2[0]);
                        m_dashboard.getJavascriptInstance().drawChartBarJS(4, (int)(unusedPercent[1]), (int)(usedPercent[1]), bLegend[1], bPercentType2[1]);
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume3Title", VolumeTitles[0]);
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume4Title", VolumeTitles[1]);
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume1Title", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume2Title", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume5Title", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume3Legend", getLegend(0, cur_di));
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume4Legend", getLegend(1, cur_di));
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume1Legend", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume2Legend", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume5Legend", "");

                        m_dashboard.getTooltipsInstance().createTooltip2("Volume3Used100", "", getTooltipText(0, cur_di), 40, -220);
                        m_dashboard.getTooltipsInstance().createTooltip2("Volume3FreeRaid", "", getTooltipText(0, cur_di), 40, -220);
                        m_dashboard.getTooltipsInstance().createTooltip2("Volume3Free", "", getTooltipText(0, cur_di), 40, -220);
                        m_dashboard.getTooltipsInstance().createTooltip2("Volume3Used", "", getTooltipText(0, cur_di), 40, -220);

                        m_dashboard.getTooltipsInstance().createTooltip2("Volume4Used100", "", getTooltipText(1, cur_di), 40, -220);
                        m_dashboard.getTooltipsInstance().createTooltip2("Volume4FreeRaid", "", getTooltipText(1, cur_di), 40, -220);
                        m_dashboard.getTooltipsInstance().createTooltip2("Volume4Free", "", getTooltipText(1, cur_di), 40, -220);
                        m_dashboard.getTooltipsInstance().createTooltip2("Volume4Used", "", getTooltipText(1, cur_di), 40, -220);

                        break;
                    case 3:
                        for (int i = 0; i < 3; i++)
                        {
                            // Volume i goes to slot i + 2, which places three volumes in the
                            // middle slots.
                            m_dashboard.getJavascriptInstance().drawChartBarJS(i + 2, (int)(unusedPercent[i]), (int)(usedPercent[i]), bLegend[i], bPercentType2[i]);
                            m_dashboard.getJavascriptInstance().PutInnerJS("Volume" + (i + 2) + "Title", VolumeTitles[i]);
                            m_dashboard.getJavascriptInstance().PutInnerJS("Volume" + (i + 2) + "Legend", getLegend(i, cur_di));
                            m_dashboard.getTooltipsInstance().createTooltip2("Volume" + (i + 2) + "Used100", "", getTooltipText(i, cur_di), 40, -220);
                            m_dashboard.getTooltipsInstance().createTooltip2("Volume" + (i + 2) + "FreeRaid", "", getTooltipText(i, cur_di), 40, -220);
                            m_dashboard.getTooltipsInstance().createTooltip2("Volume" + (i + 2) + "Free", "", getTooltipText(i, cur_di), 40, -220);
                            m_dashboard.getTooltipsInstance().createTooltip2("Volume" + (i + 2) + "Used", "", getTooltipText(i, cur_di), 40, -220);
                        }
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume1Title", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume1Legend", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume5Title", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume5Legend", "");
                        break;
                    case 4:
                        for (int i = 0; i < 4; i++)
                        {
                            // Volume i goes to slot i + 1, leaving only slot 5 to clear
                            // afterwards.
                            m_dashboard.getJavascriptInstance().drawChartBarJS(i + 1, (int)(unusedPercent[i]), (int)(usedPercent[i]), bLegend[i], bPercentType2[i]);
                            m_dashboard.getJavascriptInstance().PutInnerJS("Volume" + (i + 1) + "Title", VolumeTitles[i]);
                            m_dashboard.getJavascriptInstance().PutInnerJS("Volume" + (i + 1) + "Legend", getLegend(i, cur_di));
                            m_dashboard.getTooltipsInstance().createTooltip2("Volume" + (i + 1) + "Used100", "", getTooltipText(i, cur_di), 40, -220);
                            m_dashboard.getTooltipsInstance().createTooltip2("Volume" + (i + 1) + "FreeRaid", "", getTooltipText(i, cur_di), 40, -220);
                            m_dashboard.getTooltipsInstance().createTooltip2("Volume" + (i + 1) + "Free", "", getTooltipText(i, cur_di), 40, -220);
                            m_dashboard.getTooltipsInstance().createTooltip2("Volume" + (i + 1) + "Used", "", getTooltipText(i, cur_di), 40, -220);
                        }
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume5Title", "");
                        m_dashboard.getJavascriptInstance().PutInnerJS("Volume5Legend", "");
                        break;
                    case 5:
                        for (int i = 0; i < 5; i++)
                        {
                            m_dashboard.getJavascriptInstance().drawChartBarJS(i + 1, (int)(unusedPercent[i]), (int)(usedPercent[i]), bLegend[i], bPercentType2[i]);
                            m_dashboard.getJavascriptInstance().PutInnerJS("Volume" + (i + 1) + "Title", VolumeTitles[i]);
                            m_dashboard.getJavascriptInstance().PutInnerJS("Volume" + (i + 1) + "Legend", getLegend(i, cur_di));
                            m_dashboard.getTooltipsInstance().createTooltip2("Volume" + (i + 1) + "Used100", "", getTooltipText(i, cur_di), 40, -220);
                            m_dashboard.getTooltipsInstance().createTooltip2("Volume" + (i + 1) + "FreeRaid", "", getTooltipText(i, cur_di), 40, -220);
                            m_dashboard.getTooltipsInstance().createTooltip2("Volume" + (i + 1) + "Free", "", getTooltipText(i, cur_di), 40, -220);
                            m_dashboard.getTooltipsInstance().createTooltip2("Volume" + (i + 1) + "Used", "", getTooltipText(i, cur_di), 40, -220);
                        }
                        break;

                    default:
                        // Clamps a start index left over from an earlier, larger volume set. E.g.
                        // going from 9 volumes to 7 pulls a start of 4 back to 2, so the five-wide
                        // window stays inside the arrays.
                        if (m_start_index > m_current_volume_count - 5)
                            m_start_index = m_current_volume_count - 5;

                        // At the last window only the previous link is shown, in between both
                        // links are shown, and at start 0 only the next link is shown.
                        if (m_start_index == m_current_volume_count - 5)
                        {
                            string szButton = m_control_prev;
                            szButton = szButton.Replace("<TEXT_PREV/>", m_dashboard.getText("text_previous"));

                            m_dashboard.getJavascriptInstance().PutInnerJS("Volume-control-prev", szButton);
                            m_dashboard.getJavascriptInstance().PutInnerJS("Volume-control-next", "");
                        }
                        else if (m_start_index > 0)
                        {
                            string szButton = m_control_prev;
                            szButton = szButton.Replace("<TEXT_PREV/>", m_dashboard.getText("text_previous"));

                            m_dashboard.getJavascriptInstance().PutInnerJS("Volume-control-prev", szButton);
                            szButton = m_control_next;
                            szButton = szButton.Replace("<TEXT_NEXT/>", m_dashboard.getText("text_next"));

                            m_dashboard.getJavascriptInstance().PutInnerJS("Volume-control-next", szButton);
                        }
                        else
                        {
                            string szButton = m_control_next;
                            szButton = szButton.Replace("<TEXT_NEXT/>", m_dashboard.getText("text_next"));

                            m_dashboard.getJavascriptInstance().PutInnerJS("Volume-control-prev", "");
                            m_dashboard.getJavascriptInstance().PutInnerJS("Volume-control-next", szButton);
                        }
                        for (int i = 0; i < 5; i++)
                        {
                            // Slot i + 1 shows volume m_start_index + i, so a start of 2 shows the
                            // third through seventh volumes.
                            m_dashboard.getJavascriptInstance().drawChartBarJS(i + 1, (int)(unusedPercent[(m_start_index + i)]), (int)(usedPercent[(m_start_index + i)]), bLegend[(m_start_index + i)], bPercentType2[(m_start_index + i)]);
                            m_dashboard.getJavascriptInstance().PutInnerJS("Volume" + (i + 1) + "Title", VolumeTitles[(m_start_index + i)]);
                            m_dashboard.getJavascriptInstance().PutInnerJS("Volume" + (i + 1) + "Legend", getLegend(m_start_index + i, cur_di));
                            m_dashboard.getTooltipsInstance().createTooltip2("Volume" + (i + 1) + "Used100", "", getTooltipText(m_start_index + i, cur_di), 40, -220);
                            m_dashboard.getTooltipsInstance().createTooltip2("Volume" + (i + 1) + "FreeRaid", "", getTooltipText(m_start_index + i, cur_di), 40, -220);
                            m_dashboard.getTooltipsInstance().createTooltip2("Volume" + (i + 1) + "Free", "", getTooltipText(m_start_index + i, cur_di), 40, -220);
                            m_dashboard.getTooltipsInstance().createTooltip2("Volume" + (i + 1) + "Used", "", getTooltipText(m_start_index + i, cur_di), 40, -220);
                        }
                        break;
                }
            }

            m_drawing = false;
            // This call runs on both the failure path and the success path.
            m_dashboard.getCodeHelperInstance().refreshStatusDone();
        }

        public CVolumeChart() { }
    }
}
