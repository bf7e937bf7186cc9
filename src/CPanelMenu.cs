/*
 * Builds the HTML side menus for the Performance, Tools, Help and Settings panels and writes them
 * into the page through the dashboard's script helper. Each menu is a pair of static grids: one
 * holds button names, with rows as titled groups and an empty string meaning no button, and a
 * parallel grid holds enabled flags. setSubPanelEnable resets the flags and then narrows them for
 * the selected device. buildMenu walks a grid to emit absolutely positioned titles and buttons and
 * syncs the disabled tooltips, and buildPanelMenu chooses the target element. Because the grids
 * are static, flags changed through one instance are seen by every instance.
 */
using System;

namespace DorsaLia
{
    class CPanelMenu
    {
        /// <summary>
        /// Chooses which grid, text-key prefix and target element a build uses.
        /// </summary>
        public enum mPanelMenu
        {
            Performance,
            Tools,
            Help,
            Settings
        };

        /// <summary>
        /// Button names per group; each name also forms the host callback, so "smart" links to
        /// window.external.Navsmart().
        /// </summary>
        private static string[,] mTools = new string[,] { 
                                                    {
                                                        "firmwareUpdate", 
                                                        "secureErase",
                                                        "sanitize",
                                                        "cryptoErase"},
                                                    {
                                                        "smart",
                                                        "",
                                                        "",
                                                        ""
                                                    },
                                                    {
                                                        "driveDetails",
                                                        "systemDetails",
                                                        "",
                                                        ""
                                                    }
                                                    };
        /// <summary>
        /// Enabled flags with the same shape as mTools; a false cell is rendered as grey text
        /// without a link.
        /// </summary>
        public static bool[,] mToolsEnable = new bool[,] { 
                                                    {
                                                        true, 
                                                        true,
                                                        true,
                                                        true},
                                                    {
                                                        true,
                                                        false,
                                                        false,
                                                        false
                                                    },
                                                    {
                                                        true,
                                                        true,
                                                        false,
                                                        false
                                                    }
                                                    };

        /// <summary>
        /// Four groups of one button each, so every help entry gets its own title.
        /// </summary>
        private static string[,] mHelp = new string[,] { 
                                                    {
                                                        "onlineSupport"},
                                                    {
                                                        "generateReport"},
                                                    {
                                                        "aboutDashboard"},
                                                    {
                                                        "disableEdrive"}
                                                    };
        public static bool[,] mHelpEnable = new bool[,] { 
                                                    {
                                                        true},
                                                    {
                                                        true},
                                                     {
                                                        true},
                                                    {
                                                        true}
                                                    };
        /// <summary>
        /// A single group of three buttons, all enabled by setSubPanelEnable.
        /// </summary>
        private static string[,] mSettings = new string[,] { 
                                                    {
                                                        "applicationUpdate",
                                                        "options", 
                                                        "emailAlerts"}
                                                    };
        public static bool[,] mSettingsEnable = new bool[,] { 
                                                    {
                                                        true,true,true
                                                        }
                                                    };

        /// <summary>
        /// Two groups of one button each; "trim" sits at [1,0], the cell that setSubPanelEnable may
        /// clear.
        /// </summary>
        private static string[,] mPerformance = new string[,] { 
                                                               
                                                                {
                                                                "perfMon",
                                                                },
                                                                {
                                                                "trim",
                                                                },
                                                    };
        public static bool[,] mPerformanceEnable = new bool[,] { 
                                                    {
                                                        true},
                                                    {
                                                        true}
                                                    };

        /// <summary>
        /// Templates for a group title, a linked button, the selected button and a disabled button;
        /// the last two are identical and differ only in the style inserted into them.
        /// </summary>
        private const string strPanelTitle = "<div style=\"<TITLE_STYLE/>\"><PANEL_TITLE/></div>";
        private const string strPanelButton = "<div style=\"<BUTTON_STYLE/>\"><a href=\"<PANEL_BUTTON_LINK/>\"  class=\"panelButton\"><PANEL_BUTTON/></a></div>";
        private const string strPanelButtonSelected = "<div style=\"<BUTTON_STYLE/>\"><PANEL_BUTTON/></div>";
        private const string strPanelButtonDisabled = "<div style=\"<BUTTON_STYLE/>\"><PANEL_BUTTON/></div>";
       

        /// <summary>
        /// Style templates; TITLE_TOP and BUTTON_TOP receive the pixel offsets computed in
        /// buildMenu.
        /// </summary>
        private const string strPanelTitleStyle = "z-index:3;position: absolute; top: <TITLE_TOP/>px;left: 20px;font-family: Segoe UI;font-size: 15px;color: #595959;";
        private const string strPanelButtonStyle = "z-index:3;position: absolute; top: <BUTTON_TOP/>px;left: 0px;width: 308px;height: 20px;";

        private const string strPanelButtonSelectedStyle = "z-index:3;position: absolute; top: <BUTTON_TOP/>px;left: 0px;display: inline-block;margin:0px;width:282px;height: 28px; color: #FFF;vertical-align: middle; background-color:#159fda; text-align: left;font-size: 18px;font-family: Segoe UI;outline: none;text-decoration:none; text-indent:35px;";
        private const string strPanelButtonDisabledStyle = "z-index:3;position: absolute; top: <BUTTON_TOP/>px;left: 35px;width: 300px;height: 20px;color: #c3c3c3;font-size: 18px;font-family: Segoe UI;";

        private Dashboard m_dashboard;

        public void Init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
        }

        /// <summary>
        /// Recomputes the enabled flags. Every flag is set back to true first, so a flag cleared
        /// for a previously selected device does not carry over; the selected device's state then
        /// narrows them. Only menus built after this call see the changes.
        /// </summary>
        public void setSubPanelEnable()
        {
            mHelpEnable[0, 0] = true;
            mHelpEnable[1, 0] = true;
            mHelpEnable[2, 0] = true;
            mHelpEnable[3, 0] = true;

            mToolsEnable[0, 0] = true;
            mToolsEnable[1, 0] = true;
            mToolsEnable[2, 0] = true;
            mToolsEnable[0, 1] = true;
            mToolsEnable[1, 1] = true;
            mToolsEnable[2, 1] = true;
            mToolsEnable[0, 2] = true;
            mToolsEnable[1, 2] = true;
            mToolsEnable[2, 2] = true;
            mToolsEnable[0, 3] = true;

            mPerformanceEnable[0, 0] = true;
            mPerformanceEnable[1, 0] = true;

            mSettingsEnable[0, 0] = true;
            mSettingsEnable[0, 1] = true;
            mSettingsEnable[0, 2] = true;
         
            // With at least one supported device, an activated security drive or a duplicate
            // device disables trim, and a duplicate device also disables the whole first tools
            // group.
            if (m_dashboard.getTotalSupportedDevices() > 0)
            {
                try
                {
                    if (m_dashboard.getSanMiddleInstance().IsActivatedSecurityDrive() == true)
                    {
                        mPerformanceEnable[1, 0] = false;
                    }

                    // Indexes the dashboard's device list with the selected index. An out-of-range
                    // index or a null entry throws into the catch, and any flags already changed
                    // stay changed.
                    if (m_dashboard.m_device_list[m_dashboard.m_selected_device].isHWRaid == true)
                    {
                        mToolsEnable[1, 0] = true;
                    }

                    if (m_dashboard.m_device_list[m_dashboard.m_selected_device].isDuplicate == true)
                    {
                        mPerformanceEnable[1, 0] = false;

                        mToolsEnable[0, 0] = false;
                        mToolsEnable[0, 1] = false;
                        mToolsEnable[0, 2] = false;
                        mToolsEnable[0, 3] = false;
                    }
   
                }
                catch (Exception)
                {
                    // Any exception in the device checks is reported through the dashboard's error
                    // helper with code 99.
                    m_dashboard.getErrorsInstance().show(99);
                }
            }
            else
            {
                // With no supported device, the first button of each tools group is disabled:
                // firmwareUpdate, smart and driveDetails.
                mToolsEnable[0, 0] = false;
                mToolsEnable[1, 0] = false;
                mToolsEnable[2, 0] = false;
            }
        }

        /// <summary>
        /// Uses only the first tools group, whatever menu is passed. Starting at iSelected, it
        /// advances to the first enabled column and returns it, or returns the column count, 4,
        /// when none is enabled. For example, with a duplicate device all four flags are false, so
        /// a start of 0 returns 4.
        /// </summary>
        public int checkPanelEnable(mPanelMenu menu,int iSelected)
        {
            int i = iSelected;
            for (i = iSelected; (i < mToolsEnable.GetLength(1) && mToolsEnable[0, i] != true);i++ );
            return i;
        }

        /// <summary>
        /// Hides the other panel's disabled tooltip, then shows or hides the current panel's
        /// tooltip based on one flag: trim for Performance, sanitize at [0,2] for Tools. Help and
        /// Settings leave both tooltips as they were.
        /// </summary>
        private void handleDisableTooltips(mPanelMenu menu)
        {
            switch (menu)
            {
                case mPanelMenu.Performance:
                    m_dashboard.getTooltipsInstance().hideDisable(3);
                    if (mPerformanceEnable[1, 0] != true)
                    {
                        m_dashboard.getTooltipsInstance().showDisable(1);
                    }
                    else
                    {
                        m_dashboard.getTooltipsInstance().hideDisable(1);
                    }
                    break;
                case mPanelMenu.Tools:
                    m_dashboard.getTooltipsInstance().hideDisable(1);
                    if (mToolsEnable[0, 2] != true)
                    {
                        m_dashboard.getTooltipsInstance().showDisable(3);
                    }
                    else
                    {
                        m_dashboard.getTooltipsInstance().hideDisable(3);
                    }
                    break;
            }

        }

        /// <summary>
        /// Hides both of the disabled tooltips that handleDisableTooltips can show.
        /// </summary>
        public void hideDisableTooltips()
        {
            m_dashboard.getTooltipsInstance().hideDisable(1);
            m_dashboard.getTooltipsInstance().hideDisable(3);
        }

        /// <summary>
        /// iSelected counts only the non-empty cells, in row-major order. For example, in tools,
        /// "smart" is index 4. The selected button is drawn without a link, even if it is disabled.
        /// Each button adds 28px to the top offset and each group adds 35px after it, so the tools
        /// titles sit at 0, 147 and 210.
        /// </summary>
        private string buildMenu(int iSelected,mPanelMenu menu)
        {
            string strResult = "";
            string strTemp;
            string strKey;
            string strButton;
            string strTitleKeyName = "";
            string strBtnKeyName = "";
            string strFormat;
            string strStyle;
            // Help is the starting grid, and the switch below replaces it for each enum value.
            string[,] mPanel = mHelp;
            bool [,] mPanelEnable = mHelpEnable;

            switch (menu)
            {
                case mPanelMenu.Help:
                    strTitleKeyName = "help_title_";
                    strBtnKeyName = "help_button_";
                    mPanel = mHelp;
                    mPanelEnable = mHelpEnable;
                    break;
                case mPanelMenu.Performance:
                    strTitleKeyName = "performance_title_";
                    strBtnKeyName = "performance_button_";
                    mPanel = mPerformance;
                    mPanelEnable = mPerformanceEnable;
                    break;
                case mPanelMenu.Settings:
                    strTitleKeyName = "settings_title_";
                    strBtnKeyName = "settings_button_";
                    mPanel = mSettings;
                    mPanelEnable = mSettingsEnable;
                    break;
                case mPanelMenu.Tools:
                    strTitleKeyName = "tools_title_";
                    strBtnKeyName = "tools_button_";
                    mPanel = mTools;
                    mPanelEnable = mToolsEnable;
                    break;
            }

            int rows = mPanel.GetLength(0);
            int cols = mPanel.GetLength(1);
            int total = 0;
            int offset = 0;

            // Each group emits its title at the current offset, then its non-empty buttons, and
            // then adds a 35px gap.
            for (int r = 0; r < rows; r++)
            {
                strKey = strTitleKeyName + (r + 1).ToString();
                strTemp = m_dashboard.getText(strKey); 
                strFormat = strPanelTitle;
                strStyle = strPanelTitleStyle;

                strFormat = strFormat.Replace("<PANEL_TITLE/>", strTemp);
                strStyle = strStyle.Replace("<TITLE_TOP/>", offset.ToString());
                strFormat = strFormat.Replace("<TITLE_STYLE/>", strStyle);

                strResult += strFormat;

                for (int c = 0; c < cols; c++)
                {
                    // The text key uses one-based row and column, so "smart" at [1,0] reads
                    // "tools_button_21"; empty cells still build a key but never look it up.
                    strKey = strBtnKeyName + (r + 1).ToString() + (c + 1).ToString();
                    // An empty name skips the cell entirely: no HTML, no offset growth, and no
                    // increase in the selection index.
                    if (mPanel[r,c].Length > 0)
                    {
                        strButton = m_dashboard.getText(strKey);

                        // The selected check comes before the enabled check, so the current button
                        // never gets a link.
                        if (iSelected == total)
                        {
                            strFormat = strPanelButtonSelected;
                            strStyle = strPanelButtonSelectedStyle;
                        }
                        else if (mPanelEnable[r,c] == true)
                        {
                            strFormat = strPanelButton;
                            strFormat = strFormat.Replace("<PANEL_BUTTON_LINK/>", "javascript:window.external.Nav" + mPanel[r, c] + "()");
                            strStyle = strPanelButtonStyle;
                        }
                        else
                        {
                            strFormat = strPanelButtonDisabled;
                            strStyle = strPanelButtonDisabledStyle;
                        }
                        // The offset grows before it is used, so a group's first button sits 28px
                        // below its title.
                        offset = offset + 28;
                        strStyle = strStyle.Replace("<BUTTON_TOP/>", offset.ToString());
                        strFormat = strFormat.Replace("<BUTTON_STYLE/>", strStyle);
                        strFormat = strFormat.Replace("<PANEL_BUTTON/>", strButton);
                        strResult += strFormat;

                        total++;
                    }
         
                }
                offset = offset + 35;
       
            }

            // The disabled tooltips are synced on every build, after the grid has been read.
            handleDisableTooltips(menu);
 
            return strResult;
        }


        /// <summary>
        /// Renders the chosen menu and replaces the inner content of its container: HelpMenu,
        /// PerformanceMenu, SettingsMenu or ToolsMenu. iSelected is passed through unchanged; a
        /// value that matches no button leaves every button in its linked or disabled form.
        /// </summary>
        public void buildPanelMenu(mPanelMenu panel_menu,int iSelected)
        {
            string strMenu = "";

            switch(panel_menu)
            {
                case mPanelMenu.Help:
                    strMenu = buildMenu(iSelected, panel_menu);
                    m_dashboard.getJavascriptInstance().PutInnerJS("HelpMenu", strMenu);
                    break;
                case mPanelMenu.Performance:
                    strMenu = buildMenu(iSelected, panel_menu);
                    m_dashboard.getJavascriptInstance().PutInnerJS("PerformanceMenu", strMenu);
                    break;
                case mPanelMenu.Settings:
                    strMenu = buildMenu(iSelected, panel_menu);
                    m_dashboard.getJavascriptInstance().PutInnerJS("SettingsMenu", strMenu);
                    break;
                case mPanelMenu.Tools:
                    strMenu = buildMenu(iSelected, panel_menu);
                    m_dashboard.getJavascriptInstance().PutInnerJS("ToolsMenu", strMenu);
                    break;
            }
        }
  


    }
}
