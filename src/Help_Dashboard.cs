/*
 * Builds the dashboard's help views: an About page with a EULA, a report generator, and an online
 * support picker. Each class expects init to be called first, because every other method goes
 * through the stored dashboard. Most views read an HTML template, replace its placeholder tags
 * with localized text, and write the result into the "HelpSubPanel" element through the
 * dashboard's JavaScript helper. Report generation runs two threads that share one lightbox
 * description: a worker that writes and zips the report files, and a progress animator that keeps
 * cycling while the m_generate_report flag is set. Online support downloads a chat or email XML
 * list asynchronously and shows its entries as radio buttons, with m_working blocking a second
 * request while one is in flight.
 */
using System;
using System.IO;			//file
using System.Net;
using Microsoft.Win32;				//Registry
using System.Windows.Forms;
using Ionic.Zip;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Threading;
using System.Text;

namespace DorsaLia
{
    /// <summary>
    /// Fills the About and EULA views of the help sub-panel; the only state it keeps is the
    /// dashboard reference.
    /// </summary>
    public class CHelpAbout
    {
        /// <summary>
        /// Set by init. showMain and showEula dereference it, so calling them before init throws
        /// NullReferenceException.
        /// </summary>
        private Dashboard m_dashboard;

        /// <summary>
        /// Name of the embedded template read through the code helper; it is expected to carry the
        /// tags that showMain replaces.
        /// </summary>
        private const string m_resource_html = "help_about.html";
        /// <summary>
        /// Inline EULA view: &lt;EULA/&gt; takes the culture's EULA file, and the button tags take
        /// a localized label and a script call back into the host.
        /// </summary>
        private const string m_eula_html = "<div class=\"helpAboutEula\" id=\"HelpAboutEula\"><EULA/></div>"
                                            + "<div class=\"helpAboutEulaOk\"><a href = \"<BUTTON_LINK/>\" class=\"linkButton\"><BUTTON_NAME/></a></div>";

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
        }

        /// <summary>
        /// Each Replace swaps every occurrence of its tag, and a tag that is absent from the
        /// template is skipped without error, so the order of these steps does not matter.
        /// </summary>
        public void showMain()
        {
            string strControlInner = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);

            strControlInner = strControlInner.Replace("<TEXT/>", m_dashboard.getText("help_about_text"));

            // The label and the value go to separate tags: the label gets a trailing colon here,
            // and the application version string goes into <VERTEXT/>.
            strControlInner = strControlInner.Replace("<VERSION/>", m_dashboard.getText("text_version") + ":");
            strControlInner = strControlInner.Replace("<VERTEXT/>", m_dashboard.getAppVersion());

            strControlInner = strControlInner.Replace("<LEGAL/>", m_dashboard.getText("help_about_legal"));
            strControlInner = strControlInner.Replace("<TEXT2/>", m_dashboard.getText("help_about_legal_text"));
            strControlInner = strControlInner.Replace("<TEXT3/>", m_dashboard.getText("help_about_legal_text2"));

            strControlInner = strControlInner.Replace("<THIRDPARTY/>", m_dashboard.getText("help_about_third_party"));
            strControlInner = strControlInner.Replace("<TEXT4/>", m_dashboard.getText("help_about_third_party_text"));

            strControlInner = strControlInner.Replace("<PRIVACY/>", m_dashboard.getText("help_about_Privacy_Statement") + ":");
            strControlInner = strControlInner.Replace("<PRIVACYSTATEMENT/>", m_dashboard.getText("help_about_Privacy_Statement_text"));

            strControlInner = strControlInner.Replace("<BUTTON_TEXT/>", m_dashboard.getText("but_click_here"));

            // Overwrites the panel's inner HTML, so whatever help view was shown there before is
            // replaced.
            m_dashboard.getJavascriptInstance().PutInnerJS("HelpSubPanel", strControlInner);
        }

        public void showEula()
        {
            string strControlInner = m_eula_html;
            string strResource = "";

            // The EULA is looked up under the install directory reported by the registry helper,
            // not beside the running executable.
            string appPath = m_dashboard.getRegHelperInstance().GetInstallDirectory();
            // The file name is built from the culture code, for example "eula/fr-FR-eula.html"
            // under the install directory. If the file is absent, the <EULA/> tag stays in the
            // markup unreplaced.
            string eula_file = Path.Combine(appPath, "eula", m_dashboard.getCurrentCulture() + "-eula.html");

            if (File.Exists(eula_file))
            {
                // File.ReadAllText recognizes UTF-8 and UTF-16 byte order marks and otherwise
                // reads UTF-8. The text is inserted without encoding, so the file's own markup
                // renders as HTML.
                strResource = File.ReadAllText(eula_file);
                strControlInner = strControlInner.Replace("<EULA/>", strResource);
            }

            strControlInner = strControlInner.Replace("<BUTTON_NAME/>", m_dashboard.getText("but_ok"));
            // The OK link calls NavaboutDashboard on the host object exposed to the page as
            // window.external.
            strControlInner = strControlInner.Replace("<BUTTON_LINK/>", "javascript:external.NavaboutDashboard()");

            m_dashboard.getJavascriptInstance().PutInnerJS("HelpSubPanel", strControlInner);
        }
    }

    /// <summary>
    /// Writes a device report and a system-information report to a user-chosen path, zips them, and
    /// reports progress and the result through lightboxes.
    /// </summary>
    public class CHelpGenerateReport
    {
        private Dashboard m_dashboard;

        private const string m_resource_html = "help_generate_report.html";
        /// <summary>
        /// One lightbox description shared by showLightbox, the progress thread and the worker
        /// thread. Each sets the fields it needs right before calling show.
        /// </summary>
        private CLightBox.light_box_info m_info;

        /// <summary>
        /// Defaults only: selectReportFile replaces m_report_file, and generateReportThread derives
        /// the msinfo and zip paths from it before they are used.
        /// </summary>
        private string m_report_file = @"C:\SSD_Dashboard_Report.csv";
        private string m_msinfo_file = @"C:\SSD_Dashboard_Report_msinfo.txt";
        private string m_zip_path = @"C:\SSD_Dashboard_Report.zip";

        /// <summary>
        /// True while the worker is producing reports. The progress thread reads it to decide
        /// whether to keep cycling the bar.
        /// </summary>
        private bool m_generate_report;

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
        }

        /// <summary>
        /// The button script calls external.NavSelectReportFile on the host page object.
        /// </summary>
        public void showMain()
        {
            string strControlInner = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);

            strControlInner = strControlInner.Replace("<TITLE1/>", m_dashboard.getText("help_use_feature"));

            strControlInner = strControlInner.Replace("<GENERATE1/>", m_dashboard.getText("help_generate_report1"));
            strControlInner = strControlInner.Replace("<GENERATE2/>", m_dashboard.getText("help_generate_report2"));

            strControlInner = strControlInner.Replace("<BUTTON_NAME/>", m_dashboard.getText("but_generate_report_file"));
            strControlInner = strControlInner.Replace("<BUTTON_LINK/>", "javascript:external.NavSelectReportFile();");

            m_dashboard.getJavascriptInstance().PutInnerJS("HelpSubPanel", strControlInner);
        }

        /// <summary>
        /// The dialog's file type depends on the device count. With supported devices the user
        /// picks the CSV and the msinfo text is placed beside it; without them the chosen file is
        /// the msinfo text itself.
        /// </summary>
        public void selectReportFile()
        {
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.RestoreDirectory = true;
            if (m_dashboard.getTotalSupportedDevices() > 0)
            {
                saveFile.Filter = "CSV Files (*.csv)|*.csv|All files (*.*)|*.*";
                saveFile.Title = "Save As";
                saveFile.FileName = "SSD_Dashboard_Report.csv";
            }
            else
            {
                saveFile.Filter = "TXT Files (*.txt)|*.txt|All files (*.*)|*.*";
                saveFile.Title = "Save As";
                saveFile.FileName = "SSD_Dashboard_Report_msinfo.txt";
            }

            DialogResult rtn = saveFile.ShowDialog();

            // Cleared before the result is checked, so a cancelled dialog leaves an empty path and
            // starts no report.
            m_report_file = "";

            if (rtn == DialogResult.OK)
            {
                m_report_file = saveFile.FileName;

                // This shows a lightbox without a progress bar before the threads start, so the
                // one the progress thread shows replaces it.
                showLightbox();
                // Returns as soon as both threads are started, so the dialog handler does not
                // block while reports are written.
                generateReport();
            }
        }

        /// <summary>
        /// The lightbox has no buttons, so the user cannot dismiss it. It stays up until the
        /// progress or final lightbox replaces it.
        /// </summary>
        private void showLightbox()
        {
            m_info.title = m_dashboard.getText("but_generate_report_file");
            m_info.message = m_dashboard.getText("help_generating_report");
            m_info.show_button1 = false;
            m_info.show_button2 = false;
            m_info.show_progressbar = false;

            m_dashboard.getLightBoxInstance().show(m_info);
        }

        /// <summary>
        /// Both are plain Thread objects, which are foreground by default, so the process stays
        /// alive until each finishes. Neither thread is joined.
        /// </summary>
        public void generateReport()
        {
            Thread workerThread = new Thread(() => generateReportThread());
            workerThread.Start();

            Thread progressThread = new Thread(() => progressReportThread());
            progressThread.Start();
        }

        /// <summary>
        /// Steps i from 0 to 100 at 100 ms per step, about ten seconds per pass. While the flag is
        /// set, reaching 100 resets i to 1, so the bar shows 0..99, then 1, 2, ... again. Only
        /// after the worker clears the flag does i reach 100 and the loop end.
        /// </summary>
        private void progressReportThread()
        {
            m_info.title = m_dashboard.getText("but_generate_report_file");
            m_info.message = m_dashboard.getText("help_generating_report");
            m_info.show_button1 = false;
            m_info.show_button2 = false;
            m_info.show_progressbar = true;

            // This version includes the progress bar and replaces the one showLightbox displayed.
            m_dashboard.getLightBoxInstance().show(m_info);

            for (int i = 0; i <= 100; i++)
            {
                Thread.Sleep(100);
                if (i == 100 && m_generate_report)
                    i = 1;

                m_dashboard.getJavascriptInstance().updateProgressBarJS("ProgressSoFar", i, 0);
            }
        }

        /// <summary>
        /// Runs on the worker thread. It produces the report files, records a status in iCheck,
        /// clears the busy flag, then zips the files and shows the final lightbox only when every
        /// step succeeded.
        /// </summary>
        private void generateReportThread()
        {
            // Stays 0 on the msinfo-only path unless an exception occurs.
            int iCheck = 0;
            
            // Set before any work begins, so the progress thread keeps cycling for as long as
            // generation lasts.
            m_generate_report = true;
            try
            {
                if (m_dashboard.getTotalSupportedDevices() > 0)
                {
                    // The middle layer returns a status code, and only 0 is treated as success.
                    iCheck = m_dashboard.getSanMiddleInstance().GenerateReport(m_report_file);

                    // The report path doubles as the stem for the other two outputs:
                    // "D:\r\rep.csv" gives "D:\r\rep_msinfo.txt" and "D:\r\rep.zip".
                    // LastIndexOf('.') returns -1 when the chosen name has no dot, and Substring
                    // then throws, which the catch below reports as a failure.
                    m_msinfo_file = m_zip_path = m_report_file;
                    m_msinfo_file = m_report_file.Substring(0, m_msinfo_file.LastIndexOf('.')) + "_msinfo.txt";
                    m_zip_path = m_zip_path.Substring(0, m_zip_path.LastIndexOf('.')) + ".zip";
                    // The system-information report is written beside the CSV, under the derived
                    // _msinfo.txt name.
                    m_dashboard.getSanMiddleInstance().GenerateMSINFOReport(m_msinfo_file);
                }
                else
                {
                    // The chosen file is the msinfo report itself; the zip takes its stem.
                    m_msinfo_file = m_zip_path = m_report_file;
                    m_zip_path = m_zip_path.Substring(0, m_zip_path.LastIndexOf('.')) + ".zip";
                    m_dashboard.getSanMiddleInstance().GenerateMSINFOReport(m_report_file);
                }
            }
            catch (Exception)
            {
                // A failure counts as a non-zero iCheck: the error is shown here and again below.
                iCheck = (int)NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED;
                m_dashboard.getErrorsInstance().show(iCheck);
            }

            // Cleared on both success and failure, so the progress loop can finish its last pass
            // and exit.
            m_generate_report = false;

            // A non-zero iCheck comes from GenerateReport or from an exception above; the
            // msinfo-only path otherwise leaves it 0 and goes on to zip.
            if (iCheck != 0)
            {
                m_dashboard.getErrorsInstance().show(iCheck);
                return;
            }
            
            // Runs on the worker thread. A failed zip has shown its error and ends here.
            if (!zipReports())
            {
                return;
            }
            // The final lightbox replaces the progress one. Its OK button closes it through the
            // page's hideLightBox script.
            m_info.title = m_dashboard.getText("but_generate_report_file");
            m_info.message = m_dashboard.getText("help_generate_report_done");

            m_info.button1.name = m_dashboard.getText("but_ok");
            m_info.button1.link = "javascript:hideLightBox();";

            m_info.show_button1 = true;
            m_info.show_button2 = false;
            m_info.show_progressbar = false;

            m_dashboard.getLightBoxInstance().show(m_info);
        }

        /// <summary>
        /// Rebuilds the archive from the current report files. Returns false after showing the
        /// failure status if any file step throws, and true once the zip is saved.
        /// </summary>
        private bool zipReports()
        {
            try
            { 
                // Deleting first means Save writes a new archive that holds only this run's files.
                if (File.Exists(m_zip_path))
                    File.Delete(m_zip_path);
                
                using (ZipFile zip = new ZipFile())
                {
                    // In DotNetZip the Password applies to entries added after it is set, so it is
                    // assigned before AddFile.
                    zip.Password = "<ZIP_PASSWORD>";
                    zip.AddFile(m_report_file);
                    // Without supported devices the chosen file is the msinfo report: added once.
                    if (m_msinfo_file != m_report_file)
                        zip.AddFile(m_msinfo_file);
                    // Save writes the archive to m_zip_path. The CSV and msinfo files it was built
                    // from stay on disk.
                    zip.Save(m_zip_path);
                }
            }
            catch (Exception)
            {
                m_dashboard.getErrorsInstance().show((int)NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED);
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Shows support links and lets the user pick a chat or email support entry from a list
    /// downloaded from the dashboard's server.
    /// </summary>
    public class CHelpOnlineSupport
    {
        private Dashboard m_dashboard;

        /// <summary>
        /// Records which list is being downloaded, so the single completion handler knows which
        /// file to parse.
        /// </summary>
        private enum xmlType { chat, email};

        /// <summary>
        /// Path pieces appended to m_server_url. For example, the chat list is fetched from server
        /// URL + server folder (+ "Stage/") + "chat/chat.xml".
        /// </summary>
        private string CHAT_URL         = @"chat/";
        private string STAGE_URL        = @"Stage/";
        private string CHAT_NAME        = @"chat.xml";

        private string EMAIL_URL        = @"email/";
        private string EMAIL_NAME       = @"email.xml";

        private const string m_resource_html    = "help_online_support.html";
        /// <summary>
        /// Outer picker markup: &lt;TITLE/&gt; takes the heading, and &lt;SELECT_LANGUAGE/&gt;
        /// takes the radio cells placed inside the table row.
        /// </summary>
        private const string m_select_html      = "<TITLE/>" +
                                                    "<div class='selectLanguage'>" +
	                                                "<table>" +
                                                        "<tr>" +
                                                            "<SELECT_LANGUAGE/>" +
	                                                    "</tr>" +
                                                    "</table>" +
                                                    "</div>";

        /// <summary>
        /// One radio cell: clicking it passes &lt;URL/&gt; to external.NavUrl and closes the
        /// lightbox. The URL sits in a single-quoted script string inside a double-quoted
        /// attribute, so it is escaped for both.
        /// </summary>
        private const string m_radio_html       = "<td width='160' height='25'>" +
                                                    "<label>" +
                                                    "<input name='lang' type='radio' onClick=\"javascript:external.NavUrl('<URL/>');hideLightBox();\">" +
                                                    "<NAME/>" +
                                                    "</label>" +
                                                    "</td>";

        /// <summary>
        /// Local download targets. The output directory is concatenated without a separator, so it
        /// must already end with one for the files to land inside it.
        /// </summary>
        private string m_output_directory = string.Empty;
        private string m_output_chat = string.Empty;
        private string m_output_email = string.Empty;
        private string m_server_url;
        private string m_project_url;

        private CLightBox.light_box_info m_info;
        private chats m_chats;
        private emails m_emails;

        /// <summary>
        /// A new WebClient is created for each download and replaces the previous one in this
        /// field.
        /// </summary>
        WebClient webClient;

        /// <summary>
        /// Set by askQuestion or chatLive. It is cleared when there is no network or when the
        /// completion handler ends.
        /// </summary>
        bool m_working;
        xmlType m_xml_type;

        
        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
            m_info = new CLightBox.light_box_info();

            m_output_directory  = m_dashboard.getRegHelperInstance().GetOutputDirectory();

            m_output_chat       = m_output_directory + CHAT_NAME;
            m_output_email      = m_output_directory + EMAIL_NAME;

            // When the registry PROJECTID value equals "DBTST" exactly, downloads come from the
            // "Stage/" subfolder; otherwise they come from the folder itself.
            if (String.Compare(m_dashboard.getRegHelperInstance().GetValueKey("PROJECTID"), "DBTST") == 0)
            {
                m_server_url = m_dashboard.getCodeHelperInstance().getServerURL() + m_dashboard.m_server_folder + STAGE_URL; 
            }
            else
            {
                m_server_url = m_dashboard.getCodeHelperInstance().getServerURL() + m_dashboard.m_server_folder; 
            }
        }

        public void showMain()
        {
            string strControlInner = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);

            strControlInner = strControlInner.Replace("<SUPPORTL/>", m_dashboard.getText("help_link_support"));
            strControlInner = strControlInner.Replace("<FORUMSL/>", m_dashboard.getText("help_link_forums"));
            strControlInner = strControlInner.Replace("<MANUALL/>", m_dashboard.getText("help_link_manual"));

            strControlInner = strControlInner.Replace("<CHAT_LIVE/>", m_dashboard.getText("but_chat_live"));
            strControlInner = strControlInner.Replace("<ASK_QUESTION/>", m_dashboard.getText("but_ask_question"));
            strControlInner = strControlInner.Replace("<REGISTER_PRODUCT/>", m_dashboard.getText("but_register_product"));

            m_dashboard.getJavascriptInstance().PutInnerJS("HelpSubPanel", strControlInner);
        }

        /// <summary>
        /// Ignored while another download is running, so repeated clicks do not start overlapping
        /// requests.
        /// </summary>
        public void askQuestion()
        {
            if (!m_working)
            {
                m_working = true;
                string strPath = m_server_url + EMAIL_URL + EMAIL_NAME;
                downloadFile(strPath, m_output_email, xmlType.email);
            }
        }

        public void chatLive()
        {
            if (!m_working)
            {
                m_working = true;
                string strPath = m_server_url + CHAT_URL + CHAT_NAME;
                downloadFile(strPath, m_output_chat, xmlType.chat);
            }
        }

        /// <summary>
        /// Checks connectivity first. If the check fails, it shows a no-network lightbox and clears
        /// m_working; otherwise it starts an asynchronous download to strDestination.
        /// </summary>
        private void downloadFile(string strURL, string strDestination, xmlType xml_type)
        {
            string strStatus = "";
            // Stored before the download starts, because the completion handler reads it to choose
            // the parser.
            m_xml_type = xml_type;

            if (m_dashboard.getCodeHelperInstance().IsConnectionAvailable(strURL, ref strStatus))
            {
                webClient = new WebClient();

                // Removing the old copy means a failed download leaves no file, so the reader
                // returns null instead of listing stale entries. A failed delete is only logged.
                if (File.Exists(strDestination))
                {
                    try
                    {
                        File.Delete(strDestination);
                    }
                    catch (Exception ex)
                    {
                        m_dashboard.getDebugPrintInstance().print("downloadFile: Delete file Exception: " + ex.Message);
                    }
                }

                try
                {
                    // The handler is attached before the download starts, so even a fast
                    // completion is not missed.
                    webClient.DownloadFileCompleted += (downloadFileCompleted);
                }
                catch (Exception ex)
                {
                    m_dashboard.getDebugPrintInstance().print("downloadFile: Exception: " + ex.Message);
                }

                try
                {
                    // Returns at once. WebClient raises DownloadFileCompleted when the transfer
                    // finishes, fails or is cancelled.
                    webClient.DownloadFileAsync(new Uri(strURL), strDestination);
                }
                catch (WebException ex)
                {
                    m_dashboard.getDebugPrintInstance().print("downloadFile: Exception: " + ex.Message);
                }
            }
            else
            {
                //No Network.
                m_working = false;
                m_info.title = m_dashboard.getText("text_failed");
                m_info.message = m_dashboard.getText("error_no_network");
                m_info.button1.name = m_dashboard.getText("but_ok");
                m_info.button1.link = "javascript:hideLightBox();";
                m_info.show_button1 = true;
                m_info.show_button2 = false;
                m_info.show_progressbar = false;
                m_dashboard.getLightBoxInstance().show(m_info);
            }
        }

        /// <summary>
        /// Builds a picker from the downloaded list. Every third cell closes the row and opens a
        /// new one: with five entries, cells 1 to 3 are followed by "&lt;/tr&gt;&lt;tr&gt;", then
        /// cells 4 and 5 follow, and the template's own row tags close the table.
        /// </summary>
        private void downloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            string strControlInner, strList;
            string strControlInnerTotal = "";

            strControlInner = m_select_html;

            if (m_xml_type == xmlType.chat)
            {
                m_chats = readChatXML(m_output_chat);
                // A null result means the file was missing or could not be parsed. No lightbox is
                // shown, but m_working is still cleared below.
                if (m_chats != null)
                {
                    m_info.title = m_dashboard.getText("text_please_note");
                    strControlInner = strControlInner.Replace("<TITLE/>", m_dashboard.getText("text_support_chat"));

                    for (int i = 0; i < m_chats.chat.Count; i++)
                    {
                        strList = m_radio_html;

                        // The entry's chat_Text becomes the URL passed to NavUrl, and its name
                        // becomes the visible label. Both are HTML-encoded.
                        strList = strList.Replace("<URL/>", WebUtility.HtmlEncode(jsStringEncode(m_chats.chat[i].chat_Text)));
                        strList = strList.Replace("<NAME/>", WebUtility.HtmlEncode(m_chats.chat[i].name));

                        if ((i + 1) % 3 == 0)
                        {
                            strControlInnerTotal = strControlInnerTotal + strList + "</tr><tr>";
                        }
                        else
                        {
                            strControlInnerTotal += strList;
                        }
                    }

                    strControlInner = strControlInner.Replace("<SELECT_LANGUAGE/>", strControlInnerTotal);

                    // The whole picker table becomes the lightbox message, with a single Cancel
                    // button.
                    m_info.message = strControlInner;

                    m_info.button1.name = m_dashboard.getText("but_cancel");
                    m_info.button1.link = "javascript:hideLightBox();";

                    m_info.show_button1 = true;
                    m_info.show_button2 = false;
                    m_info.show_progressbar = false;

                    m_dashboard.getLightBoxInstance().show(m_info);
                }
            }
            else
            {
                m_emails = readEmailXML(m_output_email);
                if (m_emails != null)
                {
                    m_info.title = m_dashboard.getText("text_please_note");
                    strControlInner = strControlInner.Replace("<TITLE/>", m_dashboard.getText("text_support_email"));

                    for (int i = 0; i < m_emails.email.Count; i++)
                    {
                        strList = m_radio_html;

                        strList = strList.Replace("<URL/>", WebUtility.HtmlEncode(jsStringEncode(m_emails.email[i].email_Text)));
                        strList = strList.Replace("<NAME/>", WebUtility.HtmlEncode(m_emails.email[i].name));

                        if ((i + 1) % 3 == 0)
                        {
                            strControlInnerTotal = strControlInnerTotal + strList + "</tr><tr>";
                        }
                        else
                        {
                            strControlInnerTotal += strList;
                        }
                    }

                    strControlInner = strControlInner.Replace("<SELECT_LANGUAGE/>", strControlInnerTotal);
                    m_info.message = strControlInner;

                    m_info.button1.name = m_dashboard.getText("but_cancel");
                    m_info.button1.link = "javascript:hideLightBox();";

                    m_info.show_button1 = true;
                    m_info.show_button2 = false;
                    m_info.show_progressbar = false;

                    m_dashboard.getLightBoxInstance().show(m_info);
                }
            }

            // Cleared whatever the parse result was, so the user can request a list again.
            m_working = false;
        }

        private static string jsStringEncode(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c < 0x20 || c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Deserializes the chat list with DTDs ignored and no XmlResolver, so the parser fetches
        /// no external resources. Any failure is logged and yields null.
        /// </summary>
        public chats readChatXML(string strFullPath)
        {
            m_dashboard.getDebugPrintInstance().print("readChatXML: chats: " + strFullPath);

            TextReader textReader = null;
            try
            {
                textReader = new StreamReader(strFullPath);
                XmlSerializer deserializer = new XmlSerializer(typeof(chats));
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Ignore;
                settings.XmlResolver = null;
                chats msgFile = (chats)deserializer.Deserialize(XmlReader.Create(textReader, settings));
                // The reader is closed here on success and in the catch block on failure.
                textReader.Close();
                return (msgFile);
            }
            catch (Exception ex)
            {
                if (textReader != null) { textReader.Close(); }
                m_dashboard.getDebugPrintInstance().print("readChatXML: Exception: " + ex.Message);
            }

            return (null);
        }

        /// <summary>
        /// Same steps as readChatXML, using the emails type and the email download.
        /// </summary>
        public emails readEmailXML(string strFullPath)
        {
            m_dashboard.getDebugPrintInstance().print("readEmailXML: emails: " + strFullPath);

            TextReader textReader = null;
            try
            {
                textReader = new StreamReader(strFullPath);
                XmlSerializer deserializer = new XmlSerializer(typeof(emails));
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Ignore;
                settings.XmlResolver = null;
                emails msgFile = (emails)deserializer.Deserialize(XmlReader.Create(textReader, settings));
                textReader.Close();
                return (msgFile);
            }
            catch (Exception ex)
            {
                if (textReader != null) { textReader.Close(); }
                m_dashboard.getDebugPrintInstance().print("readEmailXML: Exception: " + ex.Message);
            }

            return (null);
        }

        /// <summary>
        /// Maps the exact, case-sensitive culture name to a manual page; unlisted cultures get
        /// um-en.html. For example, "fr-FR" gives the dashboard's server URL + server folder +
        /// "um/um-fr.html". It uses the dashboard's m_server_url, not this class's, so the "Stage/"
        /// suffix is never added here.
        /// </summary>
        public string getManualLink()
        {
            string strManualURL = string.Empty;

            switch (m_dashboard.getCurrentCulture())
            {
                case "zh-CHT":
                    strManualURL = m_dashboard.m_server_url + m_dashboard.m_server_folder + "um/um-cht.html";
                    break;
                case "zh-CHS":
                    strManualURL = m_dashboard.m_server_url + m_dashboard.m_server_folder + "um/um-chs.html";
                    break;
                case "cs-CZ":
                    strManualURL = m_dashboard.m_server_url + m_dashboard.m_server_folder + "um/um-cs.html";
                    break;
                case "es-ES":
                    strManualURL = m_dashboard.m_server_url + m_dashboard.m_server_folder + "um/um-es.html";
                    break;
                case "fr-FR":
                    strManualURL = m_dashboard.m_server_url + m_dashboard.m_server_folder + "um/um-fr.html";
                    break;
                case "it-IT":
                    strManualURL = m_dashboard.m_server_url + m_dashboard.m_server_folder + "um/um-it.html";
                    break;
                case "ko-KR":
                    strManualURL = m_dashboard.m_server_url + m_dashboard.m_server_folder + "um/um-ko.html";
                    break;
                case "pt-PT":
                    strManualURL = m_dashboard.m_server_url + m_dashboard.m_server_folder + "um/um-pt.html";
                    break;
                case "pl-PL":
                    strManualURL = m_dashboard.m_server_url + m_dashboard.m_server_folder + "um/um-pl.html";
                    break;
                case "ru-RU":
                    strManualURL = m_dashboard.m_server_url + m_dashboard.m_server_folder + "um/um-ru.html";
                    break;
                case "nl-NL":
                    strManualURL = m_dashboard.m_server_url + m_dashboard.m_server_folder + "um/um-nl.html";
                    break;
                case "de-DE":
                    strManualURL = m_dashboard.m_server_url + m_dashboard.m_server_folder + "um/um-de.html";
                    break;
                case "da-DK":
                    strManualURL = m_dashboard.m_server_url + m_dashboard.m_server_folder + "um/um-da.html";
                    break;
                case "ja-JP":
                    strManualURL = m_dashboard.m_server_url + m_dashboard.m_server_folder + "um/um-ja.html";
                    break;
                case "sv-SE":
                    strManualURL = m_dashboard.m_server_url + m_dashboard.m_server_folder + "um/um-sv.html";
                    break;
                case "tr-TR":
                    strManualURL = m_dashboard.m_server_url + m_dashboard.m_server_folder + "um/um-tr.html";
                    break;
                default:
                    strManualURL = m_dashboard.m_server_url + m_dashboard.m_server_folder + "um/um-en.html"; 
                    break;
            }

            return (strManualURL);
        }
    }
}
