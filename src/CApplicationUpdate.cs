/*
 * Checks a server for a newer version of the application, downloads its installer and starts it,
 * reporting each step through the dashboard's HTML panel and light box. CheckForUpdates builds the
 * URL of an XML list and downloads it asynchronously through downloadFile. downloadListaCompleted
 * parses that list with readXML, compares its version with the running one and stores the
 * installer URL. doApplicationUpdate then downloads the installer with progress reporting,
 * downloadUpdateCompleted offers installation, and launchSetup starts the file and exits. The
 * m_checking_for_updates flag keeps checks from overlapping and also stops the progress animation
 * that CheckUpdateWorker runs on its own thread during a user-started check.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using System.Xml.Serialization;

namespace DorsaLia
{
    /// <summary>
    /// Holds all state of one update cycle in fields, so the asynchronous callbacks below read the
    /// URLs, paths and flags set by the method that started the download. init must run first,
    /// since every method reaches the dashboard through m_dashboard.
    /// </summary>
    public class CApplicationUpdate
    {
        /// <summary>
        /// Name of the HTML template resource that showMain fills by replacing its placeholder
        /// tags.
        /// </summary>
        private const string m_resource_html = "application_update.html";
        private Dashboard m_dashboard;
        /// <summary>
        /// Replaced by a new instance on every downloadFile call that passes the connection test;
        /// the handlers attached to it decide whether the finished file is treated as the list or
        /// the installer.
        /// </summary>
        private WebClient webClient;
        /// <summary>
        /// Single light box description reused by every showLightBox and CheckUpdateWorker call;
        /// each case sets only the fields it needs, so fields it leaves alone keep the values of an
        /// earlier call.
        /// </summary>
        private CLightBox.light_box_info m_info;
        /// <summary>
        /// Selects which light box showLightBox builds; download_failed shares the default case.
        /// </summary>
        private enum mUpdateStatus
        {
            checking_result,
            download_update,
            download_completed,
            download_failed,
            network_error,
            launch_failed
        }
        /// <summary>
        /// Filled by init; the list and installer paths are built by plain concatenation with it,
        /// so it has to end with a path separator.
        /// </summary>
        private string m_output_directory = string.Empty;
        /// <summary>
        /// Server subfolders for the list: CheckForUpdates chooses the Stage one only when the
        /// PROJECTID registry value is exactly DBTST.
        /// </summary>
        private string LISTA_URL = "config/";
        private string LISTA_URL_TEST = "Stage/config/";
        private string LISTA_NAME = "lista_updater.xml";
        private string EC_SETUP_NAME = "DorsaLiaSetup.exe";
        /// <summary>
        /// Server URL plus the dashboard's server folder, set by CheckForUpdates; the installer URL
        /// read from the list is appended to it.
        /// </summary>
        private string m_project_url;
        private string m_lista_url;
        private string m_new_version;
        private string m_current_version;
        private string m_lista = string.Empty;
        /// <summary>
        /// Local path the installer is downloaded to, deleted before each download and started by
        /// launchSetup.
        /// </summary>
        private string m_new_application_file = string.Empty;
        /// <summary>
        /// Stays empty until a downloaded list has been parsed, and doApplicationUpdate downloads
        /// nothing while it is empty.
        /// </summary>
        private string m_new_application_url = string.Empty;
        private bool m_is_new_version;
        /// <summary>
        /// True when the current check or download was started by the user; only then are light
        /// boxes and error dialogs shown.
        /// </summary>
        private bool m_is_from_user;
        /// <summary>
        /// Set at the start of a check and cleared on every path that ends it; while true, new
        /// CheckForUpdates calls start nothing and CheckUpdateWorker keeps cycling its progress
        /// bar.
        /// </summary>
        private bool m_checking_for_updates;
        #region majorCode
        /*  ============================================================================
            FUNCTION:           init
            INTERFACE FUNCTION: N/A
            NOTES:              initialize member variables
        ============================================================================*/
        public void init(Dashboard mainForm)
        {
            // Order matters: the dashboard is needed to read the output directory and version, and
            // both local paths depend on the directory. Example: an output directory D ending in a
            // separator gives D + lista_updater.xml and D + DorsaLiaSetup.exe.
            m_dashboard = mainForm;
            m_output_directory = m_dashboard.getRegHelperInstance().GetOutputDirectory();
            m_lista = m_output_directory + LISTA_NAME;
            m_new_application_file = m_output_directory + EC_SETUP_NAME;
            m_current_version = m_dashboard.getAppVersion();
            // A fresh light box description per init, shared by every later light box call.
            m_info = new CLightBox.light_box_info();          
            m_dashboard.getDebugPrintInstance().print("Lista: " + m_lista);
            m_dashboard.getDebugPrintInstance().print("New application file: " + m_new_application_file);
        }
        /*  ============================================================================
            FUNCTION:           isNewApplication
            INTERFACE FUNCTION: bool isNewApplication()
            RETURNS:            TRUE if there is a new application update
            NOTES:              Get function indicating if there is new application update
        ============================================================================*/
        public bool isNewApplication()
        {
            // Reflects only the last completed list check; CheckForUpdates resets it to false when
            // a check starts, so it reads false until the new list has been parsed.
            return m_is_new_version;
        }

        #endregion
        #region uiCode
        /*  ============================================================================
            FUNCTION:           showMain
            INTERFACE FUNCTION: void showMain()
            NOTES:              Loads the main settings page for application update UI
        ============================================================================*/
        public void showMain()
        {
            // Each placeholder tag is replaced in turn; a tag missing from the template is left
            // unchanged by Replace.
            string settingsHTML = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);
            // A newer version turns the button into an update action and shows the new version
            // number; otherwise the button runs another check and the current version is shown.
            if (m_is_new_version) // New update available
            {
                settingsHTML = settingsHTML.Replace("<TITLE/>", m_dashboard.getText("application_update_new_version"));
                settingsHTML = settingsHTML.Replace("<BUTTON_LINK/>", "javascript:external.NavUpdateApplication();");
                settingsHTML = settingsHTML.Replace("<CHECK_UPDATES/>", m_dashboard.getText("but_update_application"));
                settingsHTML = settingsHTML.Replace("<VERSION/>", m_dashboard.getText("text_new_version") + ": " + m_new_version);
            }
            else
            {
                settingsHTML = settingsHTML.Replace("<TITLE/>", m_dashboard.getText("application_update_up_to_date"));
                settingsHTML = settingsHTML.Replace("<BUTTON_LINK/>", "javascript:external.NavApplicationUpdateCheck();");
                settingsHTML = settingsHTML.Replace("<CHECK_UPDATES/>", m_dashboard.getText("but_check_for_updates"));
                settingsHTML = settingsHTML.Replace("<VERSION/>", m_dashboard.getText("application_update_current_version") + ": " + m_current_version);
            }
            // Release notes link and label are the same in both states.
            settingsHTML = settingsHTML.Replace("<RN_LINK/>", "javascript:external.NavDashboardReleaseNotes();");
            settingsHTML = settingsHTML.Replace("<VIEW_RN/>", m_dashboard.getText("but_view_release_notes"));
            m_dashboard.getJavascriptInstance().PutInnerJS("SettingsSubPanel", settingsHTML);
            m_dashboard.getTooltipsInstance().createTooltip("ApplicationUpdateTip", m_dashboard.getText("tooltip_application_update_title"), m_dashboard.getText("tooltip_application_update"), 20, -24);
        }
        /*  ============================================================================
            FUNCTION:           showLightBox
            INTERFACE FUNCTION: private void showLightBox(mUpdateStatus status)
            NOTES:              Function to help loading light box UI for various states of upate
                                checking
            PARAMETERS:         status - Status of application update used to construct light box UI
        ============================================================================*/
        private void showLightBox(mUpdateStatus status)
        {
            // Each case fills the shared m_info and the single show call at the end displays it; a
            // case that hides a button leaves that button's old name and link in place.
            switch (status)
            {
                case mUpdateStatus.checking_result:
                    {
                        m_info.title = m_dashboard.getText("text_please_note");
                        // The message follows m_is_new_version, so this status is only meaningful
                        // after downloadListaCompleted has set that flag.
                        if (m_is_new_version)
                        {
                            m_info.message = m_dashboard.getText("application_update_new_version");
                        }
                        else
                        {
                            m_info.message = m_dashboard.getText("application_update_up_to_date");
                        }
                        m_info.button1.name = m_dashboard.getText("but_ok");
                        m_info.button1.link = "javascript:hideLightBox();";
                        m_info.show_button1 = true;
                        m_info.show_button2 = false;
                        m_info.show_progressbar = false;
                        break;
                    }
                // Shows only a progress bar, which ProgressChanged moves as the installer
                // downloads.
                case mUpdateStatus.download_update:
                    {
                        m_info.title = m_dashboard.getText("text_please_note");
                        m_info.message = m_dashboard.getText("text_downloading_updates");
                        m_info.show_button1 = false;
                        m_info.show_button2 = false;
                        m_info.show_progressbar = true;						
						break;
                    }
                // Two buttons: OK runs the install action in the page's host, Cancel just closes
                // the box while the downloaded installer stays on disk.
                case mUpdateStatus.download_completed:
                    {
                        m_info.title = m_dashboard.getText("text_please_note");
                        m_info.message = m_dashboard.getText("text_update_completed");
                        m_info.button1.name = m_dashboard.getText("but_ok");
                        m_info.button1.link = "javascript:external.NavInstallUpdate();";
                        m_info.show_button1 = true;
                        m_info.button2.name = m_dashboard.getText("but_cancel");
                        m_info.button2.link = "javascript:hideLightBox();";
                        m_info.show_button2 = true;
                        m_info.show_progressbar = false;
                        break;
                    }
                case mUpdateStatus.network_error:
                    {
                        m_info.title = m_dashboard.getText("text_failed");
                        m_info.message = m_dashboard.getText("error_no_network");
                        m_info.button1.name = m_dashboard.getText("but_ok");
                        m_info.button1.link = "javascript:hideLightBox();";
                        m_info.show_button1 = true;
                        m_info.show_button2 = false;
                        m_info.show_progressbar = false;
                        break;
                    }
                case mUpdateStatus.launch_failed:
                    {
                        m_info.title = m_dashboard.getText("text_failed");
                        m_info.message = m_dashboard.getText("application_update_launch_failed");
                        m_info.button1.name = m_dashboard.getText("but_ok");
                        m_info.button1.link = "javascript:hideLightBox();";
                        m_info.show_button1 = true;
                        m_info.show_button2 = false;
                        m_info.show_progressbar = false;
                        break;
                    }
                case mUpdateStatus.download_failed:
                // Any status not listed above falls back to the download failure message.
                default:
                    {
                        m_info.title = m_dashboard.getText("text_failed");
                        m_info.message = m_dashboard.getText("text_update_download_failed");
                        m_info.button1.name = m_dashboard.getText("but_ok");
                        m_info.button1.link = "javascript:hideLightBox();";
                        m_info.show_button1 = true;
                        m_info.show_button2 = false;
                        m_info.show_progressbar = false;
                        break;
                    }
            }
            m_dashboard.getLightBoxInstance().show(m_info);
        }
        #endregion
        #region helperCode
        /*  ============================================================================
            FUNCTION:           readXML
            INTERFACE FUNCTION: public lista readXML(string strFullPath)
            RETURNS:            lista class containing xml fields
            NOTES:              Function to read xml fields found in lista
            PARAMETERS:         strFullPath - fullpath to lista xml file
        ============================================================================*/
        public lista readXML(string strFullPath)
        {
            // Deserializes the whole file into a lista object; any failure, whether the file is
            // missing, unreadable or does not match the schema, is logged and gives null, which
            // downloadListaCompleted treats as a failed check.
            lista list;
            TextReader txtReader = null;
            m_dashboard.getDebugPrintInstance().print("readXML: lista: " + strFullPath);

            try
            {
                txtReader = new StreamReader(strFullPath);
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(lista));
                list = (lista)xmlSerializer.Deserialize(txtReader);
                // Closed before returning; the catch closes it too when it was opened, so the file
                // is released on both paths.
                txtReader.Close();

                return list;
            }
            catch (Exception ex)
            {
                if (txtReader != null) { txtReader.Close(); }
                m_dashboard.getDebugPrintInstance().print("readXML: Exception: " + ex.Message);

                return null;
            }
        }
        /*  ============================================================================
            FUNCTION:           CheckUpdateWorker
            INTERFACE FUNCTION: private void CheckUpdateWorker()
            NOTES:              Loads progress bar while checking for updates
        ============================================================================*/
        private void CheckUpdateWorker()
        {
            // Runs on its own thread, started only for user checks, and writes to the shared
            // m_info before showing the progress box.
            m_info.title = m_dashboard.getText("text_please_note");
            m_info.message = m_dashboard.getText("text_checking_for_updates");
            m_info.show_button1 = false;
            m_info.show_button2 = false;
            m_info.show_progressbar = true;            
			m_dashboard.getLightBoxInstance().show(m_info);
			
			// Each step sleeps 100 ms, so one sweep from 0 to 100 takes about ten seconds. When i
			// reaches 100 while the check still runs, it is set back to 1, the bar is drawn at 1
			// and the loop continues from 2; once the flag is cleared the loop ends after drawing
			// 100.
			for (int i = 0; i <= 100; i ++)
            {
                Thread.Sleep(100);
                if (i == 100 && m_checking_for_updates) { i = 1; }
                m_dashboard.getJavascriptInstance().updateProgressBarJS("ProgressSoFar", i, 0);
            }
        }
        /*  ============================================================================
            FUNCTION:           CheckForUpdates
            INTERFACE FUNCTION: public void CheckForUpdates(bool isFromUser)
            NOTES:              Function to check for updates through network connection
            PARAMETERS:         isFromUser - Show light box if checking for updates is
                                invoked by user
        ============================================================================*/
        public void CheckForUpdates(bool isFromUser)
        {
            // Both fields are written before the guard, so a call made while a check is running
            // changes how that check reports its result even though it starts nothing new.
            m_is_new_version = false;
            m_is_from_user = isFromUser;

            m_dashboard.getDebugPrintInstance().print("Checking for updates");

            if (!m_checking_for_updates)
            {
                m_checking_for_updates = true;
                // Only user checks get the animated progress box; background checks run silently.
                if (m_is_from_user)
                {
                    Thread thread = new Thread(() => CheckUpdateWorker());
                    thread.Name = "CheckUpdateWorker";
                    thread.Start();
                }
                // The registry value is compared case-sensitively with DBTST; a missing value
                // compares as unequal and selects the normal folder.
                m_lista_url = m_dashboard.getRegHelperInstance().GetValueKey("PROJECTID");
                if (string.Compare(m_lista_url, "DBTST") == 0)
                {
                    m_lista_url = LISTA_URL_TEST;
                }
                else
                {
                    m_lista_url = LISTA_URL;
                }
                m_project_url = m_dashboard.getCodeHelperInstance().getServerURL() + m_dashboard.m_server_folder;
                // Example: server URL S and folder F give S + F + config/lista_updater.xml, or S +
                // F + Stage/config/lista_updater.xml for the test project. The list is fetched to
                // m_lista and the result arrives later in downloadListaCompleted.
                m_lista_url = m_project_url + m_lista_url + LISTA_NAME;
                downloadFile(m_lista_url, m_lista, true);
            }
        }
        /*  ============================================================================
            FUNCTION:           getListaUrl
            INTERFACE FUNCTION: public string getListaUrl()
            RETURNS:            m_lista_url - url path of lista file
            NOTES:              Get function to return url path of lista file
        ============================================================================*/
        public string getListaUrl()
        {
            // Returns the URL built by the last CheckForUpdates that passed its guard, or null
            // before any such check.
            return m_lista_url;
        }
        /*  ============================================================================
            FUNCTION:           downloadFile
            INTERFACE FUNCTION: private void downloadFile(string strURL, string strDestination, bool IsLista)
            NOTES:              Function to download lista or application update
            PARAMETERS:         strURL       - URL to file
                                strDestination - local path to store new application file
                                IsLista      - if downloading lista xml file
        ============================================================================*/
        private void downloadFile(string strURL, string strDestination, bool IsLista)
        {
            string return_string = "";
            // The connection test comes first; when it fails, return_string picks the message,
            // with an empty string treated as no internet and any other text shown as a connection
            // error.
            if (m_dashboard.getCodeHelperInstance().IsConnectionAvailable(strURL, ref return_string))
            {                
                webClient = new WebClient();
				// An old file at the destination is removed first; a failed delete is only logged
				// and the download still goes ahead.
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
                // The flag picks the handlers: the list gets downloadListaCompleted only, the
                // installer also gets ProgressChanged for the progress bar.
                if (IsLista)
                {
                    try 
                    {
                        webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(downloadListaCompleted);
                    }
                    catch (Exception ex)
                    {
                        m_checking_for_updates = false;
                        m_dashboard.getDebugPrintInstance().print("downloadFile: Exception: " + ex.Message);
                    }
                }
                else
                {
                    try 
                    {
                        webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(downloadUpdateCompleted);
                        webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged);
                    }
                    catch (Exception ex)
                    {
                        m_dashboard.getDebugPrintInstance().print("downloadFile: Exception: " + ex.Message);
                    }
                }
                try
                {
                    // Starts the download and returns at once; results arrive in the handlers
                    // attached above. Only a WebException thrown here is handled, by ending the
                    // check and, for user requests, showing the download error.
                    webClient.DownloadFileAsync(new Uri(strURL), strDestination);
                }
                catch (WebException ex)
                {
                    m_dashboard.getDebugPrintInstance().print("downloadFile: Exception: " + ex.Message);
                    m_checking_for_updates = false;
                    if (m_is_from_user)
                    {
                        m_dashboard.getErrorsInstance().show((int)NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_DOWNLOAD);
                    }
                }
            }
            else 
            {
                if (m_is_from_user)
                {
                    if (return_string == string.Empty)
                    {
                        m_dashboard.getErrorsInstance().show((int)NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_NO_INTERNET);
                    }
                    else
                    {
                        m_dashboard.getErrorsInstance().showConnectionError(return_string); // Connection error
                    }
                }                
                // Ends the check so a later CheckForUpdates can start again.
                m_checking_for_updates = false;
            }
        }
        /*  ============================================================================
            FUNCTION:           ProgressChanged
            INTERFACE FUNCTION: private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
            NOTES:              Callback function to update progress bar below 100%
            PARAMETERS:         sender  - WebClient object
                                e       - download progress information
        ============================================================================*/
        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Only values below 100 are sent; the finished state is shown when
            // downloadUpdateCompleted replaces the progress box.
            if (e.ProgressPercentage < 100)
            {
                m_dashboard.getJavascriptInstance().updateProgressBarJS("ProgressSoFar", e.ProgressPercentage, 1);
            }
        }
        /*  ============================================================================
            FUNCTION:           downloadListaCompleted
            INTERFACE FUNCTION: private void downloadListaCompleted(object sender, AsyncCompletedEventArgs e)
            NOTES:              Callback function to handle lista xml file download after completion
            PARAMETERS:         sender  - WebClient object
                                e       - download statistics
        ============================================================================*/
        private void downloadListaCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A transport error skips parsing, and a parse failure also gives null, so both end in
            // the same error branch.
            lista list = (e.Error == null) ? readXML(m_lista) : null;
            if (list != null)
            {
                listaApplication_Installer installer = list.Application_Installer;
                string newVersion  = installer.version;
                
                // The installer URL in the list is relative to m_project_url, which
                // CheckForUpdates set for this check.
                m_new_application_url = m_project_url + installer.url;

                Version newVersionNumber;
                Version.TryParse(newVersion, out newVersionNumber);	//null when not a version, which is never newer
                // m_current_version has to be in version form for this constructor. Version
                // compares part by part numerically: with current 1.2.0 and list 1.10.0, 10 is
                // greater than 2, so the list version counts as newer; equal versions do not.
                Version currVersionNumber = new Version(m_current_version);
                m_dashboard.getDebugPrintInstance().print("CompletedLista: New application: " + m_new_application_url);
                m_dashboard.getDebugPrintInstance().print("CompletedLista: Current version: " + m_current_version);
                m_dashboard.getDebugPrintInstance().print("CompletedLista: Lista version: " + newVersion);
                if (newVersionNumber > currVersionNumber)
                {
                    m_is_new_version = true;
                    m_new_version = installer.version;
                    // Other notification areas are refreshed only when a newer version is found.
                    m_dashboard.getCodeHelperInstance().updateOtherNotifications();
                }
                else
                {
                    m_is_new_version = false;
                }
                if (m_is_from_user)
                {
                    Thread.Sleep(8000);		//We need to wait 8 seconds so CheckUpdateWorker triggers at least once
                    // The settings panel is redrawn so its button matches the result, then the
                    // result box replaces the progress box.
                    showMain();
                    showLightBox(mUpdateStatus.checking_result);			//Alert user if there is an update
                }
            }
            else if (m_is_from_user)
            {
                m_dashboard.getErrorsInstance().show((int)NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_DOWNLOAD);
            }
			// Cleared on every path, which also lets CheckUpdateWorker's loop end the next time it
			// reaches 100.
			m_checking_for_updates = false;           
        }
        /*  ============================================================================
            FUNCTION:           downloadUpdateCompleted
            INTERFACE FUNCTION: private void downloadUpdateCompleted(object sender, AsyncCompletedEventArgs e)
            NOTES:              Callback function to handle new application file download after completion
            PARAMETERS:         sender  - WebClient object
                                e       - download statistics
        ============================================================================*/
        private void downloadUpdateCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Three outcomes: a cancelled download deletes the partial installer without showing
            // any box, an error shows the failure box, and success offers installation.
            if (e.Cancelled)
            {
                m_dashboard.getDebugPrintInstance().print("CompletedUpdates: Application update cancelled");
                if (m_new_application_file != string.Empty)
                {
                    if (File.Exists(m_new_application_file))
                    {
                        try
                        {
                            File.Delete(m_new_application_file);
                        }
                        catch (Exception ex)
                        {
                            m_dashboard.getDebugPrintInstance().print("CompletedUpdates: failed to delete application file" + ex.Message);
                        }
                    }
                }
            }
            else if (e.Error != null)
            {
                m_dashboard.getDebugPrintInstance().print("CompletedUpdates: " + e.Error.Message);
                showLightBox(mUpdateStatus.download_failed);
            }
            else
            {
                showLightBox(mUpdateStatus.download_completed);
            }
         
        }
        /*  ============================================================================
            FUNCTION:           launchSetup
            INTERFACE FUNCTION: public void launchSetup()
            NOTES:              Function to handle exit and launch of new application file
        ============================================================================*/
        public void launchSetup()
        {
            // Does nothing while the installer path is empty; a failed start shows the launch
            // failure box and returns before the exit, so the application keeps running.
            if (m_new_application_file != string.Empty)
            {
                try
                {
                    Process.Start(m_new_application_file);
                }
                catch (Exception)
                {
                    showLightBox(mUpdateStatus.launch_failed);
                    return;
                }
                
                m_dashboard.ApplicationExitWithDelay(2000);		//delay exit to give time for process to launch
            }
        }
        /*  ============================================================================
            FUNCTION:           doApplicationUpdate
            INTERFACE FUNCTION: public void doApplicationUpdate()
            NOTES:              Function to update application
        ============================================================================*/
        public void doApplicationUpdate()
        {
            m_dashboard.getDebugPrintInstance().print("doApplicationUpdate: Downloading new application");
            // Treated as a user action so that download and connection errors are shown.
            m_is_from_user = true;
            showLightBox(mUpdateStatus.download_update);
            // The installer file is removed before downloading; File.Delete does nothing for a
            // missing file, and other failures are only logged.
            if (m_new_application_file != string.Empty)
            {
                try
                {
                    File.Delete(m_new_application_file);
                }
                catch (Exception ex)
                {
                    m_dashboard.getDebugPrintInstance().print("doApplicationUpdate Exception: " + ex.Message);
                }
            }
            // Downloads to m_new_application_file with progress reporting; the outcome comes back
            // through downloadUpdateCompleted.
            if (m_new_application_url != string.Empty)
            {
                downloadFile(m_new_application_url, m_new_application_file, false);
            }
        }
        #endregion
    }
}
