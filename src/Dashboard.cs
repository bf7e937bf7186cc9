using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DorsaLia
{
    /// <summary>
    /// The main window: one browser showing the dashboard page. It holds one instance of every
    /// helper and panel, and the page calls its Nav methods through window.external.
    /// </summary>
    [ComVisible(true)]
    public class Dashboard : Form
    {
        /// <summary>
        /// A supported drive as the engine reported it, with its RAID kind and whether an earlier
        /// drive in the list has the same model and serial.
        /// </summary>
        public class device_info
        {
            public NativeMethods.device_list dl;
            public bool isHWRaid;
            public bool isSWRaid;
            public bool isDuplicate;
        }

        private const string m_company = "NORVENOR";
        private const string m_page_html = "dashboard.html";
        private const string m_default_culture = "en-US";
        private const string m_release_notes_html = "release_notes.html";
        private const string m_privacy_statement_url = "https://www.norvenor.example/privacy";
        /// <summary>
        /// The registry value that points the program at another download server.
        /// </summary>
        private const string m_reg_server_url = "SERVERURL";
        private const string m_reg_culture = "Culture";
        /// <summary>
        /// Connections a program may hold to one host at a time (2 by default): enough for the title
        /// and tooltip of all ten partners besides the start's own downloads.
        /// </summary>
        private const int m_connections_per_host = 32;

        public string m_server_url = "http://dashboard-downloads.example/";
        public string m_server_folder = "dashboard/";
        public string strApplicationName = "DorsaLia";
        /// <summary>
        /// Index into m_device_list, -1 when no supported drive is selected.
        /// </summary>
        public int m_selected_device = -1;
        public List<device_info> m_device_list = new List<device_info>();
        public List<NativeMethods.UsbDriveInfo> m_usb_drives_list = new List<NativeMethods.UsbDriveInfo>();

        private string m_email_alerts_server_url = "";
        private string m_culture;
        private Dictionary<string, string> m_texts;
        private bool m_page_loaded;
        private WebBrowser m_browser;

        private DebugPrint m_debug_print = new DebugPrint();
        private CRegHelper m_reg_helper = new CRegHelper();
        private CCodeHelper m_code_helper = new CCodeHelper();
        private CJavascript m_javascript = new CJavascript();
        private CLightBox m_light_box = new CLightBox();
        private CTooltips m_tooltips = new CTooltips();
        private CErrors m_errors = new CErrors();
        private SanMiddle m_san_middle = new SanMiddle();
        private CUsbDrives m_usb_drives = new CUsbDrives();
        private CPanelMenu m_panel_menu = new CPanelMenu();
        private CCapacityChart m_capacity_chart = new CCapacityChart();
        private CVolumeChart m_volume_chart = new CVolumeChart();
        private CDriveDetails m_drive_details = new CDriveDetails();
        private CCryptoErase m_crypto_erase = new CCryptoErase();
        private CHelpDisableEdrive m_help_disable_edrive = new CHelpDisableEdrive();
        private CHelpAbout m_help_about = new CHelpAbout();
        private CHelpGenerateReport m_help_generate_report = new CHelpGenerateReport();
        private CHelpOnlineSupport m_help_online_support = new CHelpOnlineSupport();
        private CApplicationUpdate m_application_update = new CApplicationUpdate();
        private CFeaturesInfo m_features_info = new CFeaturesInfo();
        private CPartner m_partner = new CPartner();
        private CMarketo m_marketo = new CMarketo();
        private CEmail m_email = new CEmail();
        private CEmailAlerts m_email_alerts = new CEmailAlerts();
        private COptions m_options = new COptions();
        private CMinimizeWindow m_minimize_window = new CMinimizeWindow();

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string className, string windowName);
        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr window, int command);
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr window);
        private const int SW_RESTORE = 9;

        /// <summary>
        /// Brings the running dashboard, found by its window title, to the front.
        /// </summary>
        public static void ShowToFront(string productName)
        {
            IntPtr window = FindWindow(null, productName);
            if (window != IntPtr.Zero)
            {
                ShowWindow(window, SW_RESTORE);
                SetForegroundWindow(window);
            }
        }

        /// <summary>
        /// DEBUG turns the debug print on; MINIMIZED (what the RunOnce entry adds) starts the window
        /// minimized. Opens the engine, scans the drives, selects the first, inits every part and
        /// loads the page.
        /// </summary>
        public Dashboard(string[] args)
        {
            // Under mono the downloads started here finish on the window's thread; a check such as
            // IsConnectionAvailable that holds this thread meanwhile needs a connection of its own.
            ServicePointManager.DefaultConnectionLimit = m_connections_per_host;
            StringDictionary arguments = CommonUtils.parseArguments(args);
            if (arguments.ContainsKey("DEBUG"))
            {
                m_debug_print.enable();
            }

            Text = Application.ProductName;
            ClientSize = new System.Drawing.Size(1100, 760);
            if (arguments.ContainsKey("MINIMIZED"))
            {
                WindowState = FormWindowState.Minimized;
            }
            m_browser = new WebBrowser();
            m_browser.Dock = DockStyle.Fill;
            m_browser.IsWebBrowserContextMenuEnabled = false;
            m_browser.ObjectForScripting = this;
            Controls.Add(m_browser);

            m_reg_helper.Init(this);
            string serverUrl = m_reg_helper.GetValueKey(m_reg_server_url);
            if (serverUrl != "")
            {
                m_server_url = serverUrl;
            }
            m_code_helper.init(this);
            m_culture = m_reg_helper.GetValueKey(m_reg_culture);
            if (m_culture == "")
            {
                m_culture = (CultureInfo.CurrentUICulture.Name != "") ? CultureInfo.CurrentUICulture.Name : m_default_culture;
            }
            loadTexts();
            m_javascript.init(this);
            m_light_box.init(this);
            m_tooltips.init(this);
            m_errors.init(this);
            m_usb_drives.init(this);

            string installDirectory = m_reg_helper.GetInstallDirectory();
            int ret = NativeMethods.OpenMiddelLayer(installDirectory, m_server_url, m_company);
            m_debug_print.print("OpenMiddelLayer(" + installDirectory + "): " + ret);
            scanDevices();

            m_panel_menu.Init(this);
            m_capacity_chart.init(this);
            m_volume_chart.init(this);
            m_drive_details.init(this);
            m_crypto_erase.init(this);
            m_help_disable_edrive.init(this);
            m_help_about.init(this);
            m_help_generate_report.init(this);
            m_help_online_support.init(this);
            m_application_update.init(this);
            m_features_info.init(this);
            m_partner.init(this);
            m_marketo.init(this);
            m_email.init(this);
            m_email_alerts.init(this);
            m_options.init(this);
            m_minimize_window.init(this);

            m_browser.DocumentCompleted += (sender, e) => onPageLoaded();
            Shown += onShown;
            m_browser.DocumentText = m_code_helper.ReadResource(m_page_html);
        }

        /// <summary>
        /// A browser without an HTML engine (mono's) never loads the page nor reports it, so
        /// the start goes on once the window shows.
        /// </summary>
        private void onShown(object sender, EventArgs e)
        {
            if (m_browser.ReadyState == WebBrowserReadyState.Uninitialized)
            {
                onPageLoaded();
            }
        }

        /// <summary>
        /// Runs once: draws the home page and starts the background checks.
        /// </summary>
        private void onPageLoaded()
        {
            if (m_page_loaded)
            {
                return;
            }
            m_page_loaded = true;
            showHome();
            m_application_update.CheckForUpdates(false);
            m_partner.CheckPartners();
            m_features_info.update();
            m_minimize_window.CheckAndReset();
        }

        #region texts and state

        /// <summary>
        /// Reads lang_&lt;culture&gt;.txt, or the en-US file when the culture has none: one
        /// key=value a line, # starts a comment.
        /// </summary>
        private void loadTexts()
        {
            string name = "lang_" + m_culture + ".txt";
            if (GetType().Assembly.GetManifestResourceInfo(name) == null)
            {
                name = "lang_" + m_default_culture + ".txt";
            }
            m_texts = new Dictionary<string, string>();
            foreach (string line in m_code_helper.ReadResource(name).Split('\n'))
            {
                int index = line.IndexOf('=');
                if (!line.StartsWith("#") && index > 0)
                {
                    m_texts[line.Substring(0, index).Trim()] = line.Substring(index + 1).TrimEnd('\r');
                }
            }
        }

        /// <summary>
        /// The text of key in the current culture, or the key itself when there is none.
        /// </summary>
        public string getText(string key)
        {
            string text;
            return m_texts.TryGetValue(key, out text) ? text : key;
        }

        public string getCurrentCulture()
        {
            return m_culture;
        }

        public string getAppVersion()
        {
            return GetType().Assembly.GetName().Version.ToString();
        }

        public WebBrowser getBrowser() { return m_browser; }
        public DebugPrint getDebugPrintInstance() { return m_debug_print; }
        public CRegHelper getRegHelperInstance() { return m_reg_helper; }
        public CCodeHelper getCodeHelperInstance() { return m_code_helper; }
        public CJavascript getJavascriptInstance() { return m_javascript; }
        public CLightBox getLightBoxInstance() { return m_light_box; }
        public CTooltips getTooltipsInstance() { return m_tooltips; }
        public CErrors getErrorsInstance() { return m_errors; }
        public SanMiddle getSanMiddleInstance() { return m_san_middle; }
        public CUsbDrives getUsbDrivesInstance() { return m_usb_drives; }
        public CMarketo getMarketoInstance() { return m_marketo; }
        public CEmail getEmailInstance() { return m_email; }
        public CEmailAlerts getEmailAlertsInstance() { return m_email_alerts; }
        public CPartner getPartnersInstance() { return m_partner; }

        public string getEmailAlertsServerUrl()
        {
            return m_email_alerts_server_url;
        }

        public void setEmailAlertsServerUrl(string url)
        {
            m_email_alerts_server_url = url;
        }

        #endregion

        #region drives

        /// <summary>
        /// Rebuilds m_device_list from the engine's supported drives and selects the first.
        /// </summary>
        private void scanDevices()
        {
            m_device_list.Clear();
            int count = m_san_middle.Scan();
            for (int i = 0; i < count; i++)
            {
                NativeMethods.device_list dl = m_san_middle.GetDeviceInfo(i);
                m_debug_print.print("Drive " + i + ": " + dl.idInfo.Model_Name + ", " + dl.idInfo.Serial_Num + (dl.supported == 1 ? "" : " (not supported)"));
                if (dl.supported == 1)
                {
                    device_info device = new device_info();
                    device.dl = dl;
                    device.isHWRaid = dl.raidType == 1;
                    device.isSWRaid = dl.raidType == 2;
                    device.isDuplicate = m_device_list.Exists(d => d.dl.idInfo.Model_Name == dl.idInfo.Model_Name && d.dl.idInfo.Serial_Num == dl.idInfo.Serial_Num);
                    m_device_list.Add(device);
                }
            }
            selectDevice(0);
        }

        /// <summary>
        /// Makes drive index the current one, in the dashboard and in the engine.
        /// </summary>
        private void selectDevice(int index)
        {
            m_selected_device = (index >= 0 && index < m_device_list.Count) ? index : -1;
            if (m_selected_device >= 0)
            {
                NativeMethods.SelectDevicebyDriveNum(m_device_list[m_selected_device].dl.devType, m_device_list[m_selected_device].dl.portId);
            }
        }

        public int getTotalSupportedDevices()
        {
            return m_device_list.Count;
        }

        /// <summary>
        /// Reads the selected drive's disk from the engine; false when no drive is selected or the
        /// engine fails.
        /// </summary>
        public bool getCurrentDiskInfo(ref NativeMethods.DiskInfo disk)
        {
            if (m_selected_device < 0)
            {
                return false;
            }
            NativeMethods.device_list dl = m_device_list[m_selected_device].dl;
            return NativeMethods.SelectDevicebyDriveNum(dl.devType, dl.portId) >= 0 && m_san_middle.GetDiskInfo(ref disk) == 0;
        }

        public NativeMethods.SysInfo getSystemInformation()
        {
            NativeMethods.SysInfo sysInfo = new NativeMethods.SysInfo();
            m_san_middle.GetSystemInformation(ref sysInfo);
            return sysInfo;
        }

        private ushort getIdentifyWord(int offset)
        {
            return (m_selected_device < 0) ? (ushort)0 : BitConverter.ToUInt16(m_device_list[m_selected_device].dl.idInfo.IdentifyBuf, offset);
        }

        /// <summary>
        /// The fastest SATA generation the selected drive supports (identify word 76).
        /// </summary>
        public string GetSataRevisionString()
        {
            ushort capabilities = getIdentifyWord(CDriveDetails.SATA_CAPABILITIES);
            if ((capabilities & (1 << CDriveDetails.GEN3_SUPPORTED_BIT)) != 0)
            {
                return "SATA 6.0Gb/s";
            }
            if ((capabilities & (1 << CDriveDetails.GEN2_SUPPORTED_BIT)) != 0)
            {
                return "SATA 3.0Gb/s";
            }
            if ((capabilities & (1 << CDriveDetails.GEN1_SUPPORTED_BIT)) != 0)
            {
                return "SATA 1.5Gb/s";
            }
            return getText("text_not_available");
        }

        /// <summary>
        /// The negotiated link speed in Gb/s (identify word 77, bits 3:1), 0 when not reported.
        /// </summary>
        public double GetSataLinkSpeed()
        {
            switch ((getIdentifyWord(CDriveDetails.SATA_ADDITIONAL_CAPABILITIES) >> 1) & CDriveDetails.SATA_NEGOTIATED_SPEED_MASK)
            {
                case CDriveDetails.SATA_1_SPEED_NEGOTIATED_VALUE:
                    return 1.5;
                case CDriveDetails.SATA_2_SPEED_NEGOTIATED_VALUE:
                    return 3.0;
                case CDriveDetails.SATA_3_SPEED_NEGOTIATED_VALUE:
                    return 6.0;
                default:
                    return 0;
            }
        }

        #endregion

        #region window

        /// <summary>
        /// Ends the program after ms milliseconds, for a started setup to come up first.
        /// </summary>
        public void ApplicationExitWithDelay(int ms)
        {
            Timer timer = new Timer();
            timer.Interval = ms;
            timer.Tick += (sender, e) => Application.Exit();
            timer.Start();
        }

        public void MinimizeWindow()
        {
            WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Hands url to the system's browser: through the shell on Windows, through xdg-open
        /// elsewhere, since mono's shell start does not reach it.
        /// </summary>
        private void openUrl(string url)
        {
            m_debug_print.print("Open " + url);
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    Process.Start("xdg-open", "\"" + url + "\"");
                }
                else
                {
                    Process.Start(url);
                }
            }
            catch (Exception e)
            {
                m_debug_print.print("openUrl: Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Shows the tab's layer and hides the others.
        /// </summary>
        private void showTab(CCodeHelper.mPanelSelect tab)
        {
            m_code_helper.m_panel_selected = tab;
            foreach (CCodeHelper.mPanelSelect panel in Enum.GetValues(typeof(CCodeHelper.mPanelSelect)))
            {
                m_javascript.toggleLayerJS(panel + "Panel", panel == tab);
            }
        }

        /// <summary>
        /// Shows the menu's tab with entry index selected in the menu.
        /// </summary>
        private void showMenu(CPanelMenu.mPanelMenu menu, int index)
        {
            showTab((CCodeHelper.mPanelSelect)Enum.Parse(typeof(CCodeHelper.mPanelSelect), menu.ToString()));
            m_panel_menu.setSubPanelEnable();
            m_panel_menu.buildPanelMenu(menu, index);
        }

        /// <summary>
        /// The home page: the drive selector and the selected drive's capacity and volume charts.
        /// </summary>
        private void showHome()
        {
            showTab(CCodeHelper.mPanelSelect.Home);
            m_javascript.toggleLayerJS("Refreshing", true);
            string list = "";
            for (int i = 0; i < m_device_list.Count; i++)
            {
                list += "<option value='" + i + "'" + (i == m_selected_device ? " selected" : "") + ">"
                    + m_code_helper.ChangeProductName(m_device_list[i].dl.idInfo.Model_Name) + "</option>";
            }
            m_javascript.PutInnerJS("DeviceList", (list == "") ? getText("text_no_drive")
                : "<select onchange='external.NavSelectDevice(this.value)'>" + list + "</select>");
            m_capacity_chart.drawChart();
            m_volume_chart.drawChart();
        }

        /// <summary>
        /// Every call from the page counts as activity for the minimize timer.
        /// </summary>
        private void navDone()
        {
            m_minimize_window.CheckAndReset();
        }

        #endregion

        #region calls from the page: tabs, drives and menu entries

        public void NavHome() { showHome(); navDone(); }

        public void NavPerformance() { NavperfMon(); }

        /// <summary>
        /// Opens the first enabled entry of the first tools row, or the drive details.
        /// </summary>
        public void NavTools()
        {
            Action[] entries = { NavfirmwareUpdate, NavsecureErase, Navsanitize, NavcryptoErase };
            m_panel_menu.setSubPanelEnable();
            int entry = m_panel_menu.checkPanelEnable(CPanelMenu.mPanelMenu.Tools, 0);
            if (entry < entries.Length)
            {
                entries[entry]();
            }
            else
            {
                NavdriveDetails();
            }
            m_partner.show();
        }

        public void NavHelp() { NavonlineSupport(); }

        public void NavSettings() { NavapplicationUpdate(); }

        public void NavSelectDevice(int index)
        {
            selectDevice(index);
            showHome();
            navDone();
        }

        public void NavScanDevices()
        {
            scanDevices();
            showHome();
            navDone();
        }

        /// <summary>
        /// A menu entry: selected in its menu, with its panel shown.
        /// </summary>
        private void showEntry(CPanelMenu.mPanelMenu menu, int index, Action showPanel)
        {
            showMenu(menu, index);
            showPanel();
            navDone();
        }

        public void NavperfMon()
        {
            m_code_helper.m_panel_performance = CCodeHelper.mPanelPerformance.Charts;
            showEntry(CPanelMenu.mPanelMenu.Performance, 0, () => m_javascript.PutInnerJS("PerformanceSubPanel", ""));
        }

        public void Navtrim()
        {
            m_code_helper.m_panel_performance = CCodeHelper.mPanelPerformance.Trim;
            showEntry(CPanelMenu.mPanelMenu.Performance, 1, () => m_javascript.PutInnerJS("PerformanceSubPanel", ""));
        }

        /// <summary>
        /// A tools entry whose panel has no code in this program: selected, with an empty panel.
        /// </summary>
        private void showEmptyTool(int index)
        {
            showEntry(CPanelMenu.mPanelMenu.Tools, index, () => m_javascript.PutInnerJS("ToolsSubPanel", ""));
        }

        public void NavfirmwareUpdate() { showEmptyTool(0); }
        public void NavsecureErase() { showEmptyTool(1); }
        public void Navsanitize() { showEmptyTool(2); }
        public void Navsmart() { showEmptyTool(4); }
        public void NavsystemDetails() { showEmptyTool(6); }
        public void NavcryptoErase() { showEntry(CPanelMenu.mPanelMenu.Tools, 3, m_crypto_erase.showMain); }
        public void NavdriveDetails() { showEntry(CPanelMenu.mPanelMenu.Tools, 5, () => m_drive_details.showMain(false)); }
        public void NavonlineSupport() { showEntry(CPanelMenu.mPanelMenu.Help, 0, m_help_online_support.showMain); }
        public void NavgenerateReport() { showEntry(CPanelMenu.mPanelMenu.Help, 1, m_help_generate_report.showMain); }
        public void NavaboutDashboard() { showEntry(CPanelMenu.mPanelMenu.Help, 2, m_help_about.showMain); }
        public void NavdisableEdrive() { showEntry(CPanelMenu.mPanelMenu.Help, 3, m_help_disable_edrive.showMain); }
        public void NavapplicationUpdate() { showEntry(CPanelMenu.mPanelMenu.Settings, 0, m_application_update.showMain); }
        public void Navoptions() { showEntry(CPanelMenu.mPanelMenu.Settings, 1, m_options.showMain); }
        public void NavemailAlerts() { showEntry(CPanelMenu.mPanelMenu.Settings, 2, m_email_alerts.showMain); }

        #endregion

        #region calls from the page: panels

        public void NavVolumeControlPrev() { m_volume_chart.showPrevVolume(); m_volume_chart.drawChart(); navDone(); }
        public void NavVolumeControlNext() { m_volume_chart.showNextVolume(); m_volume_chart.drawChart(); navDone(); }

        public void NavDriveDetailsShowOption() { m_drive_details.showMain(true); navDone(); }
        public void NavDriveDetailsHideOption() { m_drive_details.showMain(false); navDone(); }

        public void NavCryptoEraseNow() { m_crypto_erase.CryptoEraseNow(); navDone(); }
        public void NavCryptoEraseEnableProceed() { m_crypto_erase.enableProceed(); navDone(); }
        public void NavCryptoEraseDisableProceed() { m_crypto_erase.disableProceed(); navDone(); }
        public void NavCryptoEraseProceed(string psid) { m_crypto_erase.proceed(psid); navDone(); }
        public void NavCryptoEraseProceedUsbDrive() { m_crypto_erase.proceedUsbDrive(); navDone(); }
        public void NavCryptoEraseRefreshUsbDrives() { m_crypto_erase.refreshUsbDrives(); navDone(); }

        /// <summary>
        /// number is the chosen USB drive's, or 99 for the "select a drive" placeholder.
        /// </summary>
        public void NavCryptoEraseUsbDrive(int number)
        {
            if (number == 99)
            {
                m_crypto_erase.usbNotValid();
            }
            else
            {
                m_crypto_erase.usbDrives(number);
            }
            navDone();
        }

        public void NavDisableEdriveRefreshUsbDrives() { m_help_disable_edrive.refreshUsbDrives(); navDone(); }

        public void NavDisableEdriveUsbDrive(int number)
        {
            if (number == 99)
            {
                m_help_disable_edrive.usbNotValid();
            }
            else
            {
                m_help_disable_edrive.usbDrives(number);
            }
            navDone();
        }

        public void NavSelectReportFile() { m_help_generate_report.selectReportFile(); navDone(); }
        public void NavAboutEula() { m_help_about.showEula(); navDone(); }
        public void NavChatLive() { m_help_online_support.chatLive(); navDone(); }
        public void NavAskQuestion() { m_help_online_support.askQuestion(); navDone(); }
        public void NavManual() { openUrl(m_help_online_support.getManualLink()); navDone(); }
        public void NavUrl(string url) { openUrl(url); navDone(); }
        public void NavPartner(string url) { openUrl(url); navDone(); }

        public void NavApplicationUpdateCheck() { m_application_update.CheckForUpdates(true); navDone(); }
        public void NavUpdateApplication() { m_application_update.doApplicationUpdate(); navDone(); }
        public void NavInstallUpdate() { m_application_update.launchSetup(); navDone(); }
        public void NavDashboardReleaseNotes() { openUrl(m_code_helper.getServerURL() + m_server_folder + m_release_notes_html); navDone(); }

        public void NavEmailIsValid(int isValid) { m_email_alerts.onEmailIsValid(isValid); navDone(); }
        public void NavEmailIsSelected(int isSelected) { m_email_alerts.onEmailIsSelected(isSelected); navDone(); }
        public void NavSubscribe(string email) { m_email_alerts.onSubscribe(email); navDone(); }
        public void NavStartSubscribe() { m_email_alerts.startSubscribe(); navDone(); }
        public void NavStartUnsubscribe(int ok) { m_email_alerts.startUnsubscribe(ok); navDone(); }
        public void NavEmailAlertsOptions() { m_email_alerts.onOptions(); navDone(); }
        public void NavEmailAlertsChangeOption(int option) { m_email_alerts.changeOption(option); navDone(); }
        public void CallEmailEULA() { m_email_alerts.showEula(); navDone(); }
        public void CallPrivacyStatement() { openUrl(m_privacy_statement_url); navDone(); }

        public void NavStartWithWindows() { m_options.setStartWithWindows(); navDone(); }
        public void NavStartMinimized() { m_options.setStartMinimized(); navDone(); }
        public void NavCachePolicy(int policy) { m_options.setCachePolicy(policy); navDone(); }

        /// <summary>
        /// Stores the chosen culture and redraws in it: texts, the culture's server files and the
        /// options panel.
        /// </summary>
        public void NavLanguage(string culture)
        {
            m_culture = culture;
            m_reg_helper.SetValueKey(m_reg_culture, culture);
            loadTexts();
            m_features_info.update();
            m_partner.CheckPartners();
            Navoptions();
        }

        #endregion
    }
}
