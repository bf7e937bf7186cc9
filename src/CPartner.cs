/*
 * Fetches a list of partner entries from the dashboard's server and shows them as clickable tiles
 * in the tools panel of the dashboard's HTML view. CheckPartners downloads isv.xml asynchronously,
 * and its completion handler deserializes it and downloads a title and a tooltip text for each
 * active entry into per-entry, per-culture folders under the output directory. A counter of
 * pending downloads keeps m_checking_partners true until all of them have finished. show starts a
 * thread that waits for that flag to clear, fills a template with either a four-slot layout or a
 * carousel when more than four entries are listed, hands the HTML to the dashboard's Javascript
 * helper, and adds tooltips and background layers. Entries typed "sed" are shown only when
 * IsDriveSED reports true; init must run first, and show does nothing until a list has been read.
 */
using System;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using System.Threading;
using System.ComponentModel;

namespace DorsaLia
{
    public class CPartner
    {
        /// <summary>
        /// Host form that supplies registry access, resources, localized text, debug output and the
        /// Javascript bridge; set by init.
        /// </summary>
        Dashboard m_dashboard = null;
        const string m_resource_html = "partners.html";
        /// <summary>
        /// Transparent 150 by 60 image whose image map makes the whole button clickable;
        /// &lt;MAP_NUMBER/&gt; keeps each slot's map name distinct and &lt;ON_CLICK/&gt; receives
        /// the onClick attribute.
        /// </summary>
        const string m_map_html = "<img src='transparent.png' width='150' height='60' usemap='#PartnersButton<MAP_NUMBER/>' border='0'><map name='PartnersButton<MAP_NUMBER/>'><area shape='rect' coords='0,0,165,80' <ON_CLICK/>></map>";
        /// <summary>
        /// One slot of the four-slot layout; each placeholder gets a class or id carrying the slot
        /// number, such as partnersText2 for slot 2.
        /// </summary>
        const string m_feature_html = "<div class='<CLASS_TEXT/>'><TEXT/></div><div class='<CLASS_ICON/>'><ICON/></div><div id='<ID_BUTTON/>' class='<CLASS_BUTTON/>'><MAP/></div><div class='<CLASS_BACK/>'></div>";
        /// <summary>
        /// Carousel frame; the list items replace &lt;CAROUSEL_PARTNERS/&gt; and the two arrows get
        /// localized titles.
        /// </summary>
        const string m_carousel_html = "<div class='partners-carousel-wrapper'><div class='partners-carousel'><ul><CAROUSEL_PARTNERS/></ul></div><a href='#' class='partners-carousel-control-prev' title='<TEXT_PREV/>'></a><a href='#' class='partners-carousel-control-next' title='<TEXT_NEXT/>'></a></div>";
        /// <summary>
        /// One carousel entry; its id matches the tooltip id, the click calls NavPartner and the
        /// logo is loaded from the server.
        /// </summary>
        const string m_carousel_item = "<li id=\"<ID/>\" onClick=\"<URL/>\"><div class='partners-back'><TEXT/><img width='140' height='40' src=\"<ICON/>\"></div></li>";
        /// <summary>
        /// Server URL followed by the dashboard's server folder; set by CheckPartners.
        /// </summary>
        string m_project_url = null;
        /// <summary>
        /// Base URL of the partner files on the server, the project URL plus the partners path;
        /// null until CheckPartners runs.
        /// </summary>
        string m_partners_url = null;

        /// <summary>
        /// Relative partner path on the server, appended to the project URL.
        /// </summary>
        string PARTNERS_URL = "partners/";
        /// <summary>
        /// Used instead of the path above when the PROJECTID registry value is DBTST.
        /// </summary>
        string PARTNERS_URL_TEST = "Stage/partners/";
        /// <summary>
        /// File names expected in each entry's folder: logo and target page are loaded straight
        /// from the server, while title and tooltip are downloaded per culture.
        /// </summary>
        string PARTNERS_FILE_LOGO = "logo.png";
        string PARTNERS_FILE_URL = "url.html";
        string PARTNERS_FILE_TITLE = "title.txt";
        string PARTNERS_FILE_TOOLTIP = "tooltip.txt";

        /// <summary>
        /// Local path of the downloaded isv.xml, derived by init from the output directory.
        /// </summary>
        string m_output_isv = string.Empty;
        string m_output_directory = string.Empty;
        string ISV_NAME = "isv.xml";

        /// <summary>
        /// True while the list or any text file is still being fetched; showThread polls it so that
        /// titles and tooltips are on disk before the HTML is built.
        /// </summary>
        bool m_checking_partners = false;
        /// <summary>
        /// Keeps show from starting a second display thread while one is running.
        /// </summary>
        bool m_show_thread = false;
        isv m_isv = null;
        /// <summary>
        /// Count of consecutive positions present in the XML, counting from 1, set by downloadInfo;
        /// it decides between the four-slot layout and the carousel.
        /// </summary>
        int m_total_isv = 0;
        /// <summary>
        /// Number of those positions marked active; nothing is built when it is zero.
        /// </summary>
        int m_active_isv = 0;
        /// <summary>
        /// Downloads not yet completed, plus one guard held while they are being queued; changed
        /// only through Interlocked.
        /// </summary>
        int m_pending_downloads = 0;
        /// <summary>
        /// Replaced by every call to downloadFile, so each completion handler disposes its client
        /// through the sender instead.
        /// </summary>
        WebClient webClient;
        Thread m_thread;

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
            m_checking_partners = false;
            // The returned directory is joined to "partners" with no separator, so it is expected
            // to end in one. Example: C:\Out\ gives C:\Out\partners\, and the list is then
            // C:\Out\partners\isv.xml. When it is empty, no folder is made and the XML path is the
            // bare file name.
            m_output_directory = m_dashboard.getRegHelperInstance().GetOutputDirectory();
            if (m_output_directory != string.Empty)
            {
                m_output_directory += "partners";
                if (!Directory.Exists(m_output_directory))
                {
                    Directory.CreateDirectory(m_output_directory);
                }
                m_output_directory += Path.DirectorySeparatorChar;
            }
            m_output_isv = m_output_directory + ISV_NAME;
        }

        public void show()
        {
            // Needs a list read by an earlier check; the flag is set before Start, so a second
            // call made before the thread runs is refused too.
            if (!m_show_thread && (m_isv != null))
            {
                m_thread = new Thread(new System.Threading.ThreadStart(() =>
                {
                    showThread();
                }));
                m_show_thread = true;
                m_thread.Start();
            }
        }

        /// <summary>
        /// Set as soon as the list is parsed, before the text downloads have finished.
        /// </summary>
        public int getActiveIsv()
        {
            return m_active_isv;
        }

        public void showThread()
        {
            // The template and the drive query are each read once; the drive result is passed down
            // to every visibility test.
            string tmp = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);
            bool isSecureDrive = m_dashboard.getSanMiddleInstance().IsDriveSED();

            m_show_thread = true;

            tmp = tmp.Replace("<TITLE/>", m_dashboard.getText("text_additional_features"));
            tmp = tmp.Replace("<ADD_DESC/>", m_dashboard.getText("text_additional_features_desc"));

            // Polls every 500 ms until CheckPartners and all its text downloads have finished,
            // since the titles below are read from those files.
            while (m_checking_partners == true)
            {
                Thread.Sleep(500);
            }

            if (m_active_isv > 0)
            {
                // The choice rests on positions listed, not on positions active: five listed
                // entries with two active still give the carousel, and only the two active ones
                // become items.
                if (m_total_isv > 4)
                {
                    tmp = tmp.Replace("<PARTNERS_CLASS/>", "partners-carousel-buttons");
                    tmp = buildCarouselPartners(tmp, isSecureDrive);
                    m_dashboard.getJavascriptInstance().PutInnerJS("ToolsPartners", tmp);
                    m_dashboard.getJavascriptInstance().partnersLoadCarouselJS();
                }
                else
                {
                    tmp = tmp.Replace("<PARTNERS_CLASS/>", "partnersButtons");
                    tmp = build4Partners(tmp, isSecureDrive);
                    m_dashboard.getJavascriptInstance().PutInnerJS("ToolsPartners", tmp);
                }

                // Tooltips are created after the HTML is in place and are keyed by the
                // PartnersButtonN ids it contains.
                createToolTips(isSecureDrive);
            }

            // Runs even with no active partner, so that the plain panel backgrounds come back.
            showPartnersLayers();

            m_show_thread = false;
        }

        public void showPartnersLayers()
        {
            // With active partners, the split Top and Bot backgrounds are shown and the plain ones
            // hidden; without any, the reverse.
            if (m_active_isv > 0)
            {
                m_dashboard.getJavascriptInstance().toggleLayerJS("ToolsPanelBackgroundTop", true);
                m_dashboard.getJavascriptInstance().toggleLayerJS("MenuBackgroundTop", true);

                m_dashboard.getJavascriptInstance().toggleLayerJS("ToolsPanelBackgroundBot", true);
                m_dashboard.getJavascriptInstance().toggleLayerJS("MenuBackgroundBot", true);

                m_dashboard.getJavascriptInstance().toggleLayerJS("ToolsPanelBackground", false);
                m_dashboard.getJavascriptInstance().toggleLayerJS("ToolsMenuBackground", false);
            }
            else
            {
                m_dashboard.getJavascriptInstance().toggleLayerJS("ToolsPanelBackground", true);
                m_dashboard.getJavascriptInstance().toggleLayerJS("ToolsMenuBackground", true);

                m_dashboard.getJavascriptInstance().toggleLayerJS("ToolsPanelBackgroundTop", false);
                m_dashboard.getJavascriptInstance().toggleLayerJS("MenuBackgroundTop", false);
                m_dashboard.getJavascriptInstance().toggleLayerJS("ToolsPanelBackgroundBot", false);
                m_dashboard.getJavascriptInstance().toggleLayerJS("MenuBackgroundBot", false);
            }
        }

        public void hidePartnersLayers()
        {
            // Hides all six layers, both the plain backgrounds and the split ones.
            m_dashboard.getJavascriptInstance().toggleLayerJS("ToolsPanelBackground", false);
            m_dashboard.getJavascriptInstance().toggleLayerJS("ToolsMenuBackground", false);

            m_dashboard.getJavascriptInstance().toggleLayerJS("ToolsPanelBackgroundTop", false);
            m_dashboard.getJavascriptInstance().toggleLayerJS("MenuBackgroundTop", false);
            m_dashboard.getJavascriptInstance().toggleLayerJS("ToolsPanelBackgroundBot", false);
            m_dashboard.getJavascriptInstance().toggleLayerJS("MenuBackgroundBot", false);
        }

        void createToolTips(bool isSecureDrive)
        {
            // Uses the same numbering as the HTML: carousel ids run from 1 to m_total_isv, and the
            // four-slot layout uses 1 to 4. Each tooltip text is read from the entry's tooltip
            // file and is empty if that file is absent.
            if (m_total_isv > 4)
            {
                for (int i = 1; i <= m_total_isv; i++)
                {
                    if (isShowTab(i, isSecureDrive))
                    {
                        m_dashboard.getTooltipsInstance().createTooltip("PartnersButton" + i.ToString(), "", textFromFile(i, false), 100, -55);
                    }
                }
            }
            else
            {
                if (isShowTab(1, isSecureDrive))
                {
                    m_dashboard.getTooltipsInstance().createTooltip("PartnersButton1", "", textFromFile(1, false), 100, -55);
                }
                if (isShowTab(2, isSecureDrive))
                {
                    m_dashboard.getTooltipsInstance().createTooltip("PartnersButton2", "", textFromFile(2, false), 100, -55);
                }
                if (isShowTab(3, isSecureDrive))
                {
                    m_dashboard.getTooltipsInstance().createTooltip("PartnersButton3", "", textFromFile(3, false), 100, -55);
                }
                if (isShowTab(4, isSecureDrive))
                {
                    m_dashboard.getTooltipsInstance().createTooltip("PartnersButton4", "", textFromFile(4, false), 100, -55);
                }
            }
        }

        bool isShowTab(int index, bool isSecureDrive)
        {
            // getActive returns 1 only for an entry whose active value is yes in any letter case;
            // a missing entry gives 2 and is hidden.
            if (getActive(index) == 1)
            {
                // The "sed" match is case-sensitive; any other type, including an empty one, is
                // shown on every drive.
                if (string.Compare(getType(index), "sed") == 0)
                {
                    if (isSecureDrive)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        string buildCarouselPartners(string strTmp, bool isSecureDrive)
        {
            string carousel = m_carousel_html;
            string item;
            string items = "";

            // Hidden positions leave gaps in the ids: with positions 1 and 3 shown, the items are
            // PartnersButton1 and PartnersButton3, matching createToolTips.
            for (int i = 1; i <= m_total_isv; i++)
            {
                item = m_carousel_item;
                if (isShowTab(i, isSecureDrive))
                {
                    item = item.Replace("<ID/>", "PartnersButton" + i.ToString());
                    item = item.Replace("<TEXT/>", textFromFile(i, true));
                    // The logo and the target page are fetched from the server folder named by the
                    // entry's info value, while the title text comes from the local copy.
                    item = item.Replace("<ICON/>", m_partners_url + getInfo(i) + "/" + PARTNERS_FILE_LOGO);
                    // The click calls NavPartner on the page's external object with the URL of the
                    // entry's url.html.
                    item = item.Replace("<URL/>", "javascript:external.NavPartner('" + m_partners_url + getInfo(i) + "/" + PARTNERS_FILE_URL + "');");
                    items += item;
                }
            }

            carousel = carousel.Replace("<TEXT_PREV/>", m_dashboard.getText("text_previous"));
            carousel = carousel.Replace("<TEXT_NEXT/>", m_dashboard.getText("text_next"));
            carousel = carousel.Replace("<CAROUSEL_PARTNERS/>", items);
            strTmp = strTmp.Replace("<PARTNERS/>", carousel);
            return strTmp;
        }

        string build4Partners(string strTmp, bool isSecureDrive)
        {
            string feature;
            string features = "";
            
            feature = m_feature_html;
            string map, link;

            bool show = false;
            // Repeats the isShowTab test for each of positions 1 to 4; positions beyond 4 never
            // appear in this layout.
            if (m_isv.isv_position_1 != null && string.Compare(m_isv.isv_position_1.active, "yes", true) == 0)
            {
                if (string.Compare(m_isv.isv_position_1.type, "sed") == 0)
                {
                    if (isSecureDrive)
                    {
                        show = true;
                    }
                }
                else
                {
                    show = true;
                }
            }
            if (show)
            {
                // Slot classes keep the position number even when earlier slots are hidden, so the
                // stylesheet places each slot by its position.
                feature = feature.Replace("<CLASS_TEXT/>", "partnersText1");
                feature = feature.Replace("<TEXT/>", textFromFile(1, true));
                feature = feature.Replace("<CLASS_ICON/>", "partnersIcon1");
                feature = feature.Replace("<ICON/>", "<img width='140' height='40' src='" + m_partners_url + getInfo(1) + "/" + PARTNERS_FILE_LOGO + "'>");
                feature = feature.Replace("<ID_BUTTON/>", "PartnersButton1");
                feature = feature.Replace("<CLASS_BUTTON/>", "partnersButton1");

                feature = feature.Replace("<CLASS_BACK/>", "partnersBack1");
                map = m_map_html;
                map = map.Replace("<MAP_NUMBER/>", "1");

                // Map number, button id and classes all carry the position, so the click area,
                // tooltip and style stay paired.
                link = "javascript:external.NavPartner('" + m_partners_url + getInfo(1) + "/" + PARTNERS_FILE_URL + "');";
                map = map.Replace("<ON_CLICK/>", "onClick=\"" + link + "\"");
                feature = feature.Replace("<MAP/>", map);

                // The first slot assigns and the later ones append, which is equivalent because
                // features starts empty.
                features = feature;
            }

            feature = m_feature_html;
            show = false;
            if (m_isv.isv_position_2 != null && string.Compare(m_isv.isv_position_2.active, "yes", true) == 0)
            {
                if (string.Compare(m_isv.isv_position_2.type, "sed") == 0)
                {
                    if (isSecureDrive)
                    {
                        show = true;
                    }
                }
                else
                {
                    show = true;
                }
            }
            if (show)
            {
                feature = feature.Replace("<CLASS_TEXT/>", "partnersText2");
                feature = feature.Replace("<TEXT/>", textFromFile(2, true));
                feature = feature.Replace("<CLASS_ICON/>", "partnersIcon2");
                feature = feature.Replace("<ICON/>", "<img width='140' height='40' src='" + m_partners_url + getInfo(2) + "/" + PARTNERS_FILE_LOGO + "'>");
                feature = feature.Replace("<ID_BUTTON/>", "PartnersButton2");
                feature = feature.Replace("<CLASS_BUTTON/>", "partnersButton2");

                feature = feature.Replace("<CLASS_BACK/>", "partnersBack2");
                map = m_map_html;
                map = map.Replace("<MAP_NUMBER/>", "2");

                link = "javascript:external.NavPartner('" + m_partners_url + getInfo(2) + "/" + PARTNERS_FILE_URL + "');";
                map = map.Replace("<ON_CLICK/>", "onClick=\"" + link + "\"");
                feature = feature.Replace("<MAP/>", map);

                features += feature;
            }

            feature = m_feature_html;
            show = false;
            if (m_isv != null && m_isv.isv_position_3 != null && string.Compare(m_isv.isv_position_3.active, "yes", true) == 0)
            {
                if (string.Compare(m_isv.isv_position_3.type, "sed") == 0)
                {
                    if (isSecureDrive)
                    {
                        show = true;
                    }
                }
                else
                {
                    show = true;
                }
            }
            if (show)
            {
                feature = feature.Replace("<CLASS_TEXT/>", "partnersText3");
                feature = feature.Replace("<TEXT/>", textFromFile(3, true));
                feature = feature.Replace("<CLASS_ICON/>", "partnersIcon3");
                feature = feature.Replace("<ICON/>", "<img width='140' height='40' src='" + m_partners_url + getInfo(3) + "/" + PARTNERS_FILE_LOGO + "'>");
                feature = feature.Replace("<ID_BUTTON/>", "PartnersButton3");
                feature = feature.Replace("<CLASS_BUTTON/>", "partnersButton3");

                feature = feature.Replace("<CLASS_BACK/>", "partnersBack3");
                map = m_map_html;
                map = map.Replace("<MAP_NUMBER/>", "3");

                link = "javascript:external.NavPartner('" + m_partners_url + getInfo(3) + "/" + PARTNERS_FILE_URL + "');";
                map = map.Replace("<ON_CLICK/>", "onClick=\"" + link + "\"");
                feature = feature.Replace("<MAP/>", map);

                features += feature;
            }

            feature = m_feature_html;
            show = false;
            if (m_isv.isv_position_4 != null && string.Compare(m_isv.isv_position_4.active, "yes", true) == 0)
            {
                if (string.Compare(m_isv.isv_position_4.type, "sed") == 0)
                {
                    if (isSecureDrive)
                    {
                        show = true;
                    }
                }
                else
                {
                    show = true;
                }
            }
            if (show)
            {
                feature = feature.Replace("<CLASS_TEXT/>", "partnersText4");
                feature = feature.Replace("<TEXT/>", textFromFile(4, true));
                feature = feature.Replace("<CLASS_ICON/>", "partnersIcon4");
                feature = feature.Replace("<ICON/>", "<img width='140' height='40' src='" + m_partners_url + getInfo(4) + "/" + PARTNERS_FILE_LOGO + "'>");
                feature = feature.Replace("<ID_BUTTON/>", "PartnersButton4");
                feature = feature.Replace("<CLASS_BUTTON/>", "partnersButton4");

                feature = feature.Replace("<CLASS_BACK/>", "partnersBack4");
                map = m_map_html;
                map = map.Replace("<MAP_NUMBER/>", "4");

                link = "javascript:external.NavPartner('" + m_partners_url + getInfo(4) + "/" + PARTNERS_FILE_URL + "');";
                map = map.Replace("<ON_CLICK/>", "onClick=\"" + link + "\"");
                feature = feature.Replace("<MAP/>", map);

                features += feature;
            }

            strTmp = strTmp.Replace("<PARTNERS/>", features); 

            return strTmp;
        }

        public void CheckPartners()
        {
            // The flag turns overlapping checks into no-ops; it stays true until the list download
            // fails or every text download completes.
            if (!m_checking_partners)
            {
                m_checking_partners = true;

                // The registry value only selects the path; the variable is overwritten just
                // below.
                m_partners_url = m_dashboard.getRegHelperInstance().GetValueKey("PROJECTID");
                if (string.Compare(m_partners_url, "DBTST") == 0)
                {
                    m_partners_url = PARTNERS_URL_TEST;
                }
                else
                {
                    m_partners_url = PARTNERS_URL;
                }

                m_project_url = m_dashboard.getCodeHelperInstance().getServerURL() + m_dashboard.m_server_folder;
                // The result is the server URL, then the server folder, then "partners/" or
                // "Stage/partners/"; "isv.xml" is appended to it for the list.
                m_partners_url = m_project_url + m_partners_url;

                string isvXMLURL = m_partners_url + ISV_NAME;

                downloadFile(isvXMLURL, m_output_isv, true);
            }
        }

        void downloadFile(string strURL, string strDestination, bool IsIsvXml)
        {
            string error = "";
            // When the server cannot be reached, no request is made: for the list the flag is
            // cleared here, and for a text file the counter was never raised.
            if (m_dashboard.getCodeHelperInstance().IsConnectionAvailable(strURL, ref error))
            {
                webClient = new WebClient();
                // Any old copy is deleted first so that a stale file is not read in place of the
                // new one; a failed delete is only printed.
                if (File.Exists(strDestination))
                {
                    try
                    {
                        File.Delete(strDestination);
                    }
                    catch (Exception f_ex)
                    {
                        m_dashboard.getDebugPrintInstance().print("downloadFile: Delete file Exception: " + f_ex.Message);
                    }
                }

                if (IsIsvXml)
                {
                    try
                    {
                        webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(downloadIsvCompleted);
                    }
                    catch (Exception f_ex)
                    {
                        m_checking_partners = false;
                        m_dashboard.getDebugPrintInstance().print("downloadFile: Exception: " + f_ex.Message);
                    }
                }
                else
                {
                    // Raised before the request starts and paired with the decrement in
                    // downloadInfoCompleted.
                    Interlocked.Increment(ref m_pending_downloads);
                    webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(downloadInfoCompleted);
                }

                try
                {
                    // DownloadFileAsync returns at once; the handler attached above runs when the
                    // transfer ends.
                    webClient.DownloadFileAsync(new System.Uri(strURL), strDestination);
                }
                catch (WebException f_ex)
                {
                    m_dashboard.getDebugPrintInstance().print("downloadFile: Exception: " + f_ex.Message);
                }
            }
            else if (IsIsvXml)
            {
                m_checking_partners = false;
            }
        }

        void downloadIsvCompleted(object sender, AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            // The active count is rebuilt on each check. Success is judged by whether readXML can
            // parse the file, and a missing or unreadable file ends the check here.
            m_active_isv = 0;
            m_isv = readXML(m_output_isv);

            if (m_isv != null)
            {
                // The guard is taken before downloadInfo queues its requests, so downloads that
                // finish early cannot bring the counter to zero while others are still being
                // started.
                Interlocked.Increment(ref m_pending_downloads);
                downloadInfo();
                // Relies on m_total_isv, which downloadInfo has just set, so these two steps must
                // stay in this order.
                for (int i = 0; i < m_total_isv; i++)
                {
                    if (getActive(i + 1) == 1)
                    {
                      m_active_isv++;
                    }
                }
                // Releases the guard. Example: two active entries queue four downloads, the
                // counter reaches 5, and whichever of the five decrements comes last clears
                // m_checking_partners.
                downloadInfoCompleted(null, null);
            }
            else
            {
                m_checking_partners = false;
            }
        }

        /// <summary>
        /// The check ends when the partner count and every title and tooltip download are done.
        /// </summary>
        void downloadInfoCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A null sender is the guard release from downloadIsvCompleted and has no client to
            // dispose.
            if (sender != null)
            {
                ((WebClient)sender).Dispose();
            }
            if (Interlocked.Decrement(ref m_pending_downloads) == 0)
            {
                m_checking_partners = false;
            }
        }

        object getIsvPosition(int pos)
        {
            // Only position 1 is handled; any other number returns null.
            if (pos == 1)
            {
                return m_isv.isv_position_1;
            }
            return null;
        }

        int getActive(int index)
        {
            // Returns 1 for an active entry, 0 for a listed inactive one, and 2 when no list is
            // loaded, the position is empty or the index is outside 1 to 10; downloadInfo reads 2
            // as the end of the list.
            if (m_isv != null)
            {
                switch (index)
                {
                    case 1:
                    if (m_isv.isv_position_1 != null)
                    {
                        // Lower-casing first makes "Yes" and "YES" count as active.
                        if (string.Compare(m_isv.isv_position_1.active.ToLower(), "yes") == 0)
                        {
                            return 1;
                        }
                        return 0;
                    }
                    break;
                case 2:
                    if (m_isv.isv_position_2 != null)
                    {
                        if (string.Compare(m_isv.isv_position_2.active.ToLower(), "yes") == 0)
                        {
                            return 1;
                        }
                        return 0;
                    }
                    break;
                case 3:
                    if (m_isv.isv_position_3 != null)
                    {
                        if (string.Compare(m_isv.isv_position_3.active.ToLower(), "yes") == 0)
                        {
                            return 1;
                        }
                        return 0;
                    }
                    break;
                case 4:
                    if (m_isv.isv_position_4 != null)
                    {
                        if (string.Compare(m_isv.isv_position_4.active.ToLower(), "yes") == 0)
                        {
                            return 1;
                        }
                        return 0;
                    }
                    break;
                case 5:
                    if (m_isv.isv_position_5 != null)
                    {
                        if (string.Compare(m_isv.isv_position_5.active.ToLower(), "yes") == 0)
                        {
                            return 1;
                        }
                        return 0;
                    }
                    break;
                case 6:
                    if (m_isv.isv_position_6 != null)
                    {
                        if (string.Compare(m_isv.isv_position_6.active.ToLower(), "yes") == 0)
                        {
                            return 1;
                        }
                        return 0;
                    }
                    break;
                case 7:
                    if (m_isv.isv_position_7 != null)
                    {
                        if (string.Compare(m_isv.isv_position_7.active.ToLower(), "yes") == 0)
                        {
                            return 1;
                        }
                        return 0;
                    }
                    break;
                case 8:
                    if (m_isv.isv_position_8 != null)
                    {
                        if (string.Compare(m_isv.isv_position_8.active.ToLower(), "yes") == 0)
                        {
                            return 1;
                        }
                        return 0;
                    }
                    break;
                case 9:
                    if (m_isv.isv_position_9 != null)
                    {
                        if (string.Compare(m_isv.isv_position_9.active.ToLower(), "yes") == 0)
                        {
                            return 1;
                        }
                        return 0;
                    }
                    break;
                case 10:
                    if (m_isv.isv_position_10 != null)
                    {
                        if (string.Compare(m_isv.isv_position_10.active.ToLower(), "yes") == 0)
                        {
                            return 1;
                        }
                        return 0;
                    }
                    break;
                }
            }

            return 2;
        }

        string getType(int index)
        {
            // Returns the entry's type, or an empty string when there is no list, the position is
            // empty or the index is outside 1 to 10.
            if (m_isv != null)
            {
                switch (index)
                {
                    case 1:
                        if (m_isv.isv_position_1 != null)
                        {
                            return m_isv.isv_position_1.type;
                        }
                        break;
                    case 2:
                        if (m_isv.isv_position_2 != null)
                        {
                            return m_isv.isv_position_2.type;
                        }
                        break;
                    case 3:
                        if (m_isv.isv_position_3 != null)
                        {
                            return m_isv.isv_position_3.type;
                        }
                        break;
                    case 4:
                        if (m_isv.isv_position_4 != null)
                        {
                            return m_isv.isv_position_4.type;
                        }
                        break;
                    case 5:
                        if (m_isv.isv_position_5 != null)
                        {
                            return m_isv.isv_position_5.type;
                        }
                        break;
                    case 6:
                        if (m_isv.isv_position_6 != null)
                        {
                            return m_isv.isv_position_6.type;
                        }
                        break;
                    case 7:
                        if (m_isv.isv_position_7 != null)
                        {
                            return m_isv.isv_position_7.type;
                        }
                        break;
                    case 8:
                        if (m_isv.isv_position_8 != null)
                        {
                            return m_isv.isv_position_8.type;
                        }
                        break;
                    case 9:
                        if (m_isv.isv_position_9 != null)
                        {
                            return m_isv.isv_position_9.type;
                        }
                        break;
                    case 10:
                        if (m_isv.isv_position_10 != null)
                        {
                            return m_isv.isv_position_10.type;
                        }
                        break;
                }
            }
            return "";
        }

        string getInfo(int index)
        {
            // The info value names the entry's folder, both under m_partners_url on the server and
            // under the local output directory; it is empty when there is no entry.
            if (m_isv != null)
            {
                switch (index)
                {
                    case 1:
                        if (m_isv.isv_position_1 != null)
                        {
                            return m_isv.isv_position_1.info;
                        }
                        break;
                    case 2:
                        if (m_isv.isv_position_2 != null)
                        {
                            return m_isv.isv_position_2.info;
                        }
                        break;
                    case 3:
                        if (m_isv.isv_position_3 != null)
                        {
                            return m_isv.isv_position_3.info;
                        }
                        break;
                    case 4:
                        if (m_isv.isv_position_4 != null)
                        {
                            return m_isv.isv_position_4.info;
                        }
                        break;
                    case 5:
                        if (m_isv.isv_position_5 != null)
                        {
                            return m_isv.isv_position_5.info;
                        }
                        break;
                    case 6:
                        if (m_isv.isv_position_6 != null)
                        {
                            return m_isv.isv_position_6.info;
                        }
                        break;
                    case 7:
                        if (m_isv.isv_position_7 != null)
                        {
                            return m_isv.isv_position_7.info;
                        }
                        break;
                    case 8:
                        if (m_isv.isv_position_8 != null)
                        {
                            return m_isv.isv_position_8.info;
                        }
                        break;
                    case 9:
                        if (m_isv.isv_position_9 != null)
                        {
                            return m_isv.isv_position_9.info;
                        }
                        break;
                    case 10:
                        if (m_isv.isv_position_10 != null)
                        {
                            return m_isv.isv_position_10.info;
                        }
                        break;
                }
            }
            return "";
        }

        string textFromFile(int index, bool isTitle)
        {
            string filePath;
            // Example: info abc with culture en-US gives the output directory plus
            // abc\en-US\title.txt, or tooltip.txt when isTitle is false.
            if (isTitle)
            {
                filePath = m_output_directory + getInfo(index) + "\\" + m_dashboard.getCurrentCulture() + "\\" + PARTNERS_FILE_TITLE;
            }
            else
            {
                filePath = m_output_directory + getInfo(index) + "\\" + m_dashboard.getCurrentCulture() + "\\" + PARTNERS_FILE_TOOLTIP;
            }

            // A path that resolves outside the output directory, a missing file and a read error
            // all give an empty string.
            if (isInsideOutputDirectory(filePath) && File.Exists(filePath))
            {
                try
                {
                    using (StreamReader fs_reader = new StreamReader(filePath))
                    {
                        return fs_reader.ReadToEnd();
                    }
                }
                catch (IOException)
                {
                    // Still being downloaded: no text yet, as before the file exists.
                }
            }

            return "";
        }

        bool isInsideOutputDirectory(string path)
        {
            try
            {
                // An empty output directory falls back to the current directory.
                string baseDir = Path.GetFullPath(string.IsNullOrEmpty(m_output_directory) ? "." : m_output_directory);
                // The trailing separator keeps a sibling folder such as partnersX from passing as
                // being inside partners.
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseDir += Path.DirectorySeparatorChar;
                }
                string fullPath = Path.GetFullPath(path);
                // Both sides are full paths, so an info value such as ..\..\x resolves outside the
                // directory and fails; the comparison ignores letter case.
                return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any path that GetFullPath rejects counts as outside.
                return false;
            }
        }

        public void downloadInfo()
        {
            if (m_isv != null)
            {
                // Set again so the flag also holds when this runs outside CheckPartners.
                m_checking_partners = true;
                
                int active;
                // Example: positions 1 to 3 listed and position 4 empty give m_total_isv 3; a
                // listed inactive entry is skipped without ending the list, and ten listed entries
                // give 10.
                for (int i = 1; i <= 10; i++)
                {
                    active = getActive(i);
                    if (active == 1)
                    {
                        // An entry whose folder would leave the output directory is skipped before
                        // any folder is created or file fetched, yet it still counts among the
                        // active ones.
                        if (!isInsideOutputDirectory(m_output_directory + getInfo(i) + "\\" + m_dashboard.getCurrentCulture() + "\\" + PARTNERS_FILE_TITLE))
                        {
                            m_dashboard.getDebugPrintInstance().print("downloadInfo: invalid info entry: " + getInfo(i));
                            continue;
                        }

                        string directory = m_output_directory + getInfo(i);
                        // The entry folder and then its culture folder must exist before the
                        // downloads write into them.
                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }

                        directory = directory + "\\" + m_dashboard.getCurrentCulture();
                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }

                        // Server URLs use forward slashes and local paths use backslashes; each
                        // active entry queues two downloads.
                        string downloadTitleURL = m_partners_url + getInfo(i) + "/" + m_dashboard.getCurrentCulture() + "/" + PARTNERS_FILE_TITLE;
                        string downloadTooltipURL = m_partners_url + getInfo(i) + "/" + m_dashboard.getCurrentCulture() + "/" + PARTNERS_FILE_TOOLTIP;

                        string destTitleFile = directory + "\\" + PARTNERS_FILE_TITLE;
                        string destTooltipFile = directory + "\\" + PARTNERS_FILE_TOOLTIP;

                        downloadFile(downloadTitleURL, destTitleFile, false);
                        downloadFile(downloadTooltipURL, destTooltipFile, false);
                    }
                    else if (active == 2)
                    {
                        m_total_isv = i-1;
                        return;
                    }
                }

                m_total_isv = 10;
            }
        }

        public isv readXML(string strFullPath)
        {
            m_dashboard.getDebugPrintInstance().print("readXML: isv: " + strFullPath);
            // A missing file returns null, which ends the check in downloadIsvCompleted.
            if (!File.Exists(strFullPath))
            {
                return null;
            }

            TextReader tr_reader = null;
            try
            {
                // The file is deserialized with XmlSerializer; the reader is closed on both the
                // success path and the error path, and any failure returns null after its message
                // is printed.
                tr_reader = new StreamReader(strFullPath);
                XmlSerializer serializer = new XmlSerializer(typeof(isv));
                isv xmlFile = (isv)serializer.Deserialize(tr_reader);
                tr_reader.Close();
                return xmlFile;
            }
            catch (System.Exception e)
            {
                if (tr_reader != null) { tr_reader.Close(); }
                m_dashboard.getDebugPrintInstance().print("readXML: Exception: " + e.Message);
            }

            return null;
        }
    }
}
