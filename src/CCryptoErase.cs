/*
 * Drives the crypto erase tools panel. It fills HTML templates by replacing placeholder tags with
 * localized text, drive details and a USB drive list, then writes the result into the page. Two
 * actions start from there: a PSID revert of the selected drive, and creation of a bootable USB
 * drive. Each is reached through a disclaimer lightbox and runs as a worker thread paired with a
 * progress-bar thread, which keeps the bar cycling until the worker clears a shared flag. All
 * dialogs reuse one lightbox info object, and init must run before anything else because it sets
 * the dashboard, that object and the USB drive count.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;   //required for Property change message

namespace DorsaLia
{
    public class CCryptoErase
    {
        /* resources */
        private const string m_resource_html = "crypto_erase.html";
        private const string m_resource_usb_html = "crypto_erase_usb.html";
        private const string m_resource_no_usb_html = "crypto_erase_no_usb.html";
        private const string m_resource_win_no_usb_html = "crypto_erase_win_no_usb.html";

        /* tags */
        private const string m_usb_drives_option = "<option value=\"99\" selected><SELECT_USB_DRIVE/></option>";
        /// <summary>
        /// One option per USB drive: &lt;NUMBER/&gt; takes the drive's number and &lt;NAME/&gt; its
        /// HTML-encoded name.
        /// </summary>
        private const string m_usb_drives_item = "<option value=\"<NUMBER/>\"><NAME/></option>";
        /// <summary>
        /// Erase button for the panel; its link opens the in-Windows disclaimer through
        /// external.NavCryptoEraseNow.
        /// </summary>
        private const string m_crypto_erase_button = "<a href='javascript:external.NavCryptoEraseNow();' class='linkButton'><BUTTON_NAME/></a>";
        /// <summary>
        /// PSID entry form: four text boxes of up to eight characters, separated by dashes and each
        /// checked by CheckSpecialChar on key-up. showDisclaimer fills &lt;RESET_BUTTON/&gt; with
        /// m_button.
        /// </summary>
        private const string m_crypto_erase_psid = "</br></br><form name='psidRevertForm'><input type='text' size='10' name='psid1' id='psidValue1' maxlength='8' onkeyup='CheckSpecialChar(this)'/>-<input type='text' size='10' name='psid2' id='psidValue2' maxlength='8' onkeyup='CheckSpecialChar(this)'/>-<input type='text' size='10' name='psid3' id='psidValue3' maxlength='8' onkeyup='CheckSpecialChar(this)'/>-<input type='text' size='10' name='psid4' id='psidValue4' maxlength='8' onkeyup='CheckSpecialChar(this)'/></form><RESET_BUTTON/>"; 
        /// <summary>
        /// Clear-all button that submits to ResetPSID(); its &lt;BUTTON_NAME/&gt; is replaced only
        /// after the button has been inserted into the message.
        /// </summary>
        private const string m_button = "<div class='resetPSIDBut'><form action=\"javascript:ResetPSID();\"><input type='submit' class='lightboxButtonPsid' value='<BUTTON_NAME/>'></form></div>";
        /// <summary>
        /// Error boxes for bad PSID characters and bad PSID length; showDisclaimer fills in their
        /// text.
        /// </summary>
        private const string m_error_syntax = "<div id='ResetPSIDErrorSyntax' class='resetPSIDErrorSyntax'><ERROR_SYNTAX/></div>";
        private const string m_error_size = "<div id='ResetPSIDErrorSize' class='resetPSIDErrorSize'><ERROR_SIZE/></div>";

        /* variables */
        private int m_total_usb_drives;
        private string m_output_folder;
        /// <summary>
        /// Drive number chosen for USB creation and passed to CreateUSBBootPSID.
        /// </summary>
        private int m_usb_drive_selected;
        private Dashboard m_dashboard;
        /// <summary>
        /// Lightbox description shared by every dialog. Its fields stay set between dialogs, so
        /// each dialog must set every field it relies on; for example, usbNotValid re-enables
        /// button 1 after disableProceed may have disabled it.
        /// </summary>
        private CLightBox.light_box_info m_info;
        /// <summary>
        /// True while the PSID revert and the wait after it are running; progressInWindowsThread
        /// keeps cycling the bar while it is set.
        /// </summary>
        private bool m_crypto_erase_in_win;
        /// <summary>
        /// True from proceedUsbDrive until the USB worker finishes or fails; showProgressThread
        /// loops on it.
        /// </summary>
        private bool m_crypto_erase_usb;
        /// <summary>
        /// PSID handed from proceed to the worker thread.
        /// </summary>
        private string m_psid;

        /* methods */
        private enum methods 
        { 
            /// <summary>
            /// inWindows opens the disclaimer with the PSID form; usbDrive opens the one whose
            /// Proceed creates a USB drive.
            /// </summary>
            inWindows, 
            usbDrive 
        };   

        /// <summary>
        /// Caches the USB drive count so showMain can build the list without rescanning;
        /// refreshUsbDrives updates it.
        /// </summary>
        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
            m_info = new CLightBox.light_box_info();
            m_total_usb_drives = m_dashboard.getUsbDrivesInstance().getUSBDrives();
            m_output_folder = m_dashboard.getRegHelperInstance().GetOutputDirectory();
        }

        /// <summary>
        /// Fills &lt;TITLE/&gt;, &lt;TITLE_NA/&gt; and &lt;BUTTON/&gt; in a template, and returns
        /// early with a not-available message for RAID drives. For other drives, string.Replace
        /// does nothing once a tag is gone, so the first block to fill a tag decides its content.
        /// For a system drive (IsSystemDrive of 1) the block below therefore wins, and the later
        /// checks leave the title and button unchanged.
        /// </summary>
        private string buildHtmlTmp(string strTmp, int IsSystemDrive, bool IsUsbDisabled)
        {
            string strButton;
            bool isSED;

            //B26235
            isSED = m_dashboard.getSanMiddleInstance().IsDriveSED();

            if (m_dashboard.m_selected_device >= 0 && m_dashboard.m_device_list[m_dashboard.m_selected_device].isSWRaid)
            {                
                strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("crypto_erase_na_raid_system"));
                strTmp = strTmp.Replace("<TITLE_NA/>", "");
                strTmp = strTmp.Replace("<BUTTON/>", "");
                return strTmp;
            }
            else if (m_dashboard.m_selected_device >= 0 && m_dashboard.m_device_list[m_dashboard.m_selected_device].isHWRaid)
            {
                strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("crypto_erase_na_raid_system"));
                strTmp = strTmp.Replace("<BUTTON/>", "");
                return strTmp;
            }
            else
            {
                if (1 == IsSystemDrive)
                {
                    //B26235, check if system drive is not SED, then just show boot system message
                    if (isSED)
                    {
                        strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("crypto_erase_na_bootsystem"));
                        strTmp = strTmp.Replace("<TITLE_NA/>", "");
                        strTmp = strTmp.Replace("<BUTTON/>", "");
                    }
                    else
                    {
                        strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("crypto_erase_na"));
                        strTmp = strTmp.Replace("<TITLE_NA/>", "");
                        strTmp = strTmp.Replace("<BUTTON/>", "");
                    }
                }

                // Only an activated SED gets the erase title and button. An SED that is not
                // activated gets its own message, a non-SED with USB creation disabled gets the
                // disabled text, and any other drive gets the plain not-available text.
                if ((m_dashboard.getSanMiddleInstance().IsActivatedSecurityDrive()) && (isSED))
                {
                    strButton = m_crypto_erase_button;
                    strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("crypto_erase_title"));
                    strButton = strButton.Replace("<BUTTON_NAME/>", m_dashboard.getText("but_erase_now"));
                    strTmp = strTmp.Replace("<BUTTON/>", strButton);
                }

                //B26235   show not activated message if not activated instead of N/A
                else if (isSED) 
                {
                    strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("crypto_erase_na_SED_not_activated"));
                    strTmp = strTmp.Replace("<TITLE_NA/>", "");
                    strTmp = strTmp.Replace("<BUTTON/>", "");
                }
                else if (IsUsbDisabled)
                {
                    strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("text_crypto_erase_disabled"));
                    strTmp = strTmp.Replace("<TITLE_NA/>", "");
                    strTmp = strTmp.Replace("<BUTTON/>", "");
                }
                else
                {
                    strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("crypto_erase_na"));
                    strTmp = strTmp.Replace("<TITLE_NA/>", "");
                    strTmp = strTmp.Replace("<BUTTON/>", "");
                }
            }

            return strTmp;
        }

        /// <summary>
        /// Builds and shows the panel. With supported devices, the template depends on whether the
        /// selected drive is the system drive and whether USB creation is disabled for this model;
        /// with none, only the USB template is used.
        /// </summary>
        public void showMain()
        {
            string strUsbDriveTmp;
            string strUsbDriveList = "";
            string strTmp;
            int iIsSystemDrive = 0;
            
            bool bIsUSBDisabled = false;
            int iIs64Bit = m_dashboard.getSystemInformation().m_bIs64Bit;

            try
            {
                if (m_dashboard.getTotalSupportedDevices() > 0)
                {
                    usbConfig config = m_dashboard.getCodeHelperInstance().getUsbConfig();

                    //userFeatureId may not match the sku number.
                    if (config.model != null)
                    {
                        // A config entry named CryptoErase whose model text matches this drive
                        // disables USB creation; the first match ends the search.
                        for (int n = 0; n < config.model.Count; n++)
                        {
                            if (config.model[n].usbDisabledRow.name == "CryptoErase" && m_dashboard.getCodeHelperInstance().checkModelString(config.model[n].model_Text))
                            {
                                bIsUSBDisabled = true;
                                break;
                            }
                        }
                    }

                    iIsSystemDrive = m_dashboard.getSanMiddleInstance().IsSystemDrive();
                    if (1 == iIsSystemDrive)
                    {
                        // A system drive with USB creation disabled uses the no-USB page with its
                        // own title and skips buildHtmlTmp.
                        if (bIsUSBDisabled)
                        {
                            strTmp = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_no_usb_html);
                            strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("text_erase_boot_drive_disabled"));
                        }
                        else
                        {
                            strTmp = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);
                            strTmp = buildHtmlTmp(strTmp, iIsSystemDrive, bIsUSBDisabled);
                        }
                    }
                    else
                    {
                        if (bIsUSBDisabled)
                        {
                            strTmp = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_win_no_usb_html);
                            strTmp = buildHtmlTmp(strTmp, iIsSystemDrive, bIsUSBDisabled);
                        }
                        else
                        {
                            strTmp = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);
                            strTmp = buildHtmlTmp(strTmp, iIsSystemDrive, bIsUSBDisabled);
                        }
                    }

                    // Checks the selected index against the list bounds before reading serial
                    // number and model into the list items.
                    if (m_dashboard.m_selected_device >= 0 && m_dashboard.m_selected_device < m_dashboard.m_device_list.Count)
                    {
                        NativeMethods.IdentifyDataInfoStruct identifyInfo = m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.idInfo;

                        strTmp = strTmp.Replace("<SERIAL_TITLE/>", "<li>" + m_dashboard.getText("drive_serial_number") + ":");
                        strTmp = strTmp.Replace("<SERIAL/>", "<b>" + identifyInfo.Serial_Num + "</b></li>");
                        strTmp = strTmp.Replace("<MODEL_STRING_TITLE/>", "<li>" + m_dashboard.getText("drive_model_string") + ":");
                        strTmp = strTmp.Replace("<MODEL_STRING/>", "<b>" + identifyInfo.Model_Name + "</b></li>");
                    }
                }
                else
                {
                    strTmp = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_usb_html);
                }
                
                // The USB list is built only when USB creation is allowed; on the pages used when
                // it is disabled, these tags are not filled.
                if (false == bIsUSBDisabled)
                {
                    strTmp = strTmp.Replace("<USB_DRIVE/>", m_dashboard.getText("crypto_erase_create_usb"));
                    strTmp = strTmp.Replace("<CREATE_USB_DRIVE/>", m_dashboard.getText("but_create_usb_drive"));

                    if (m_total_usb_drives > 0)
                    {
                        // With exactly one drive, it is the only option and the create button
                        // starts active. With several, a placeholder option of value 99 comes
                        // first and the button starts disabled, so two drives give the placeholder
                        // plus two items.
                        if (m_total_usb_drives == 1)
                        {
                            strUsbDriveList = m_usb_drives_item;
                            strUsbDriveList = strUsbDriveList.Replace("<NUMBER/>", m_dashboard.m_usb_drives_list[0].number.ToString());
                            // Names are HTML-encoded because they go straight into option markup.
                            strUsbDriveList = strUsbDriveList.Replace("<NAME/>", WebUtility.HtmlEncode(m_dashboard.m_usb_drives_list[0].name));
                            strTmp = strTmp.Replace("<SELECT_USB_DRIVES_OPTION/>", "");
                            strTmp = strTmp.Replace("<CREATE_USB_BUTTON_CLASS/>", "linkButton");
                        }
                        else
                        {
                            strTmp = strTmp.Replace("<SELECT_USB_DRIVES_OPTION/>", m_usb_drives_option);
                            strTmp = strTmp.Replace("<SELECT_USB_DRIVE/>", m_dashboard.getText("text_select_usb_drive"));
                            strTmp = strTmp.Replace("<CREATE_USB_BUTTON_CLASS/>", "disabledButton");
                            for (int i = 0; i < m_total_usb_drives; i++)
                            {
                                strUsbDriveTmp = m_usb_drives_item;
                                strUsbDriveTmp = strUsbDriveTmp.Replace("<NUMBER/>", m_dashboard.m_usb_drives_list[i].number.ToString());
                                strUsbDriveTmp = strUsbDriveTmp.Replace("<NAME/>", WebUtility.HtmlEncode(m_dashboard.m_usb_drives_list[i].name));
                                strUsbDriveList += strUsbDriveTmp;
                            }
                        }

                        strTmp = strTmp.Replace("<SELECT_USB_DRIVES_LIST/>", strUsbDriveList);
                    }
                    else
                    {
                        // With no drives, the button is disabled and the placeholder option
                        // carries the no-drive text.
                        strTmp = strTmp.Replace("<CREATE_USB_BUTTON_CLASS/>", "disabledButton");
                        strTmp = strTmp.Replace("<SELECT_USB_DRIVES_OPTION/>", m_usb_drives_option);
                        strTmp = strTmp.Replace("<SELECT_USB_DRIVE/>", m_dashboard.getText("text_select_no_usb_drive"));
                    }
                }

                // Replaces the whole sub-panel, then creates the tooltips for cryptoEraseTip and
                // cryptoEraseUSBTip.
                m_dashboard.getJavascriptInstance().PutInnerJS("ToolsSubPanel", strTmp);

                m_dashboard.getTooltipsInstance().createTooltip("cryptoEraseTip", m_dashboard.getText("tools_button_14"), m_dashboard.getText("tooltip_crypto_erase"), 20, -24);
                m_dashboard.getTooltipsInstance().createTooltip("cryptoEraseUSBTip", m_dashboard.getText("title_ffu_usb"), m_dashboard.getText("tooltip_crypto_erase_usb"), 20, -24);
            }
            catch (Exception)
            {
                // Any failure while building the page goes to the error view as a general failure.
                m_dashboard.getErrorsInstance().show((int)NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED);
            }
        }

        /// <summary>
        /// Entry point for the panel's erase button; opens the PSID disclaimer with Proceed
        /// disabled.
        /// </summary>
        public void CryptoEraseNow()
        {
            showDisclaimer(methods.inWindows);
        }

        /// <summary>
        /// Stores the PSID before starting the threads so the worker can read it. The progress
        /// thread first checks the in-progress flag when its bar reaches 100, about ten seconds in.
        /// </summary>
        public void proceed(string psid)
        {
            m_psid = psid;

            Thread workerThread = new Thread(() => proceedInWindowsThread());
            workerThread.Start();
            Thread progressThread = new Thread(() => progressInWindowsThread());
            progressThread.Start();
        }

        private void proceedInWindowsThread()
        {
            int iOut = 0;

            m_crypto_erase_in_win = true;

            try
            {
                // Zero means success. Any other code, including the failed status used when an
                // exception is caught, leads to the PSID error message below.
                iOut = m_dashboard.getSanMiddleInstance().PSIDRevert(m_psid);
            }
            catch (Exception)
            {
                iOut = (int)NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED;
                m_dashboard.getErrorsInstance().show(iOut);
            }

            //B23947, UI is off while doing crypto erase
            Thread.Sleep(15000);
            
            // Clearing the flag lets the progress thread finish its current pass and exit.
            m_crypto_erase_in_win = false;

            if (0 != iOut)
            {
                m_dashboard.getErrorsInstance().showMessage(m_dashboard.getText("error_crypto_erase_psid"));
            }
            else
            {
                m_info.title = m_dashboard.getText("text_done_note");
                m_info.message = m_dashboard.getText("crypto_erase_done_message");
                m_info.button1.name = m_dashboard.getText("but_ok");
                m_info.button1.link = "javascript:hideLightBox();javascript:external.NavScanDevices();"; //go back to home screen after psid revert
                m_info.show_button1 = true;
                m_info.show_button2 = false;
                m_info.show_progressbar = false;
                m_dashboard.getLightBoxInstance().show(m_info);
            }
        }

        /// <summary>
        /// Shows the in-progress lightbox, then advances the bar one step every 100 ms. If erase is
        /// still running when the bar reaches 100, i is reset to 1 and the next step shows 2, so
        /// the bar wraps about every ten seconds. Once the flag is clear, the loop stops after 100.
        /// </summary>
        public void progressInWindowsThread()
        {
            m_info.message = m_dashboard.getText("secure_erase_in_windows");
            m_info.title = m_dashboard.getText("text_in_progress");
            m_info.show_button1 = false;
            m_info.show_button2 = false;
            m_info.show_progressbar = true;
            m_dashboard.getLightBoxInstance().show(m_info);

            for (int i = 0; i <= 100; i++)
            {
                Thread.Sleep(100);
                if (100 == i && m_crypto_erase_in_win)
                    i = 1;
                m_dashboard.getJavascriptInstance().updateProgressBarJS("ProgressSoFar", i);
            }
        }

        /// <summary>
        /// Rescans the USB drives and rebuilds the panel so the list matches the new count.
        /// </summary>
        public void refreshUsbDrives()
        {
            m_total_usb_drives = m_dashboard.getUsbDrivesInstance().getUSBDrives();
            showMain();
        }

        /// <summary>
        /// Remembers the chosen drive number for proceedUsbDriveThread and opens the USB
        /// disclaimer.
        /// </summary>
        public void usbDrives(int iUsbDrive)
        {
            m_usb_drive_selected = iUsbDrive;
            showDisclaimer(methods.usbDrive);           
        }

        /// <summary>
        /// Information lightbox with only an OK button, which closes it.
        /// </summary>
        public void usbNotValid()
        {
            m_info.title = m_dashboard.getText("text_please_note");
            m_info.message = m_dashboard.getText("tooltip_select_usb_drive");
            m_info.button1.name = m_dashboard.getText("but_ok");
            m_info.button1.link = "javascript:hideLightBox();";
            m_info.button1.disabled = false;
            m_info.show_button1 = true;
            m_info.show_button2 = false;
            m_info.show_progressbar = false;
            m_dashboard.getLightBoxInstance().show(m_info);
        }

        /// <summary>
        /// The flag is set before the threads start so that showProgressThread's while loop runs
        /// from its first check.
        /// </summary>
        public void proceedUsbDrive()
        {
            m_crypto_erase_usb = true;

            Thread workerThread = new Thread(() => proceedUsbDriveThread());
            workerThread.Start();
            Thread progressThread = new Thread(() => showProgressThread());
            progressThread.Start();


        }

        /// <summary>
        /// Cycles the bar the same way as progressInWindowsThread but shows no lightbox itself; the
        /// worker does that. When the flag clears, the inner loop runs to 100 and the outer loop
        /// ends.
        /// </summary>
        public void showProgressThread()
        {

            while (m_crypto_erase_usb)
            {
                for (int i = 0; i <= 100; i++)
                {
                    Thread.Sleep(100);
                    if (100 == i && m_crypto_erase_usb)
                        i = 1;
                    m_dashboard.getJavascriptInstance().updateProgressBarJS("ProgressSoFar", i);
                }
            }
        }

        private void proceedUsbDriveThread()
        {
            int iOut = 0;

            m_info.title = m_dashboard.getText("text_in_progress");
            m_info.message = m_dashboard.getText("secure_erase_creating");
            m_info.show_button1 = false;
            m_info.show_button2 = false;
            m_info.show_progressbar = true;
            m_dashboard.getLightBoxInstance().show(m_info);
            try
            {
                // Creates the boot drive on the chosen USB drive number. Zero means success; any
                // other code is shown through the error view.
                iOut = m_dashboard.getSanMiddleInstance().CreateUSBBootPSID(m_usb_drive_selected);
            }
            catch (Exception)
            {
                //B14616, close the progress bar while error and show error message 
                m_crypto_erase_usb = false;
                iOut = (int)NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED;
                m_dashboard.getErrorsInstance().show(iOut);
            }

            if (0 != iOut)
            {
                m_dashboard.getErrorsInstance().show(iOut);
            }
            else
            {
                m_info.title = m_dashboard.getText("text_done_note");
                m_info.message = m_dashboard.getText("text_usb_done_message");
                m_info.button1.name = m_dashboard.getText("but_ok");
                m_info.button1.link = "javascript:hideLightBox();";
                m_info.show_button1 = true;
                m_info.show_button2 = false;
                m_info.show_progressbar = false;
                m_dashboard.getLightBoxInstance().show(m_info);
            }

            // Cleared at the end whether the call succeeded or failed, which stops the bar.
            m_crypto_erase_usb = false;
        }

        /// <summary>
        /// Builds the disclaimer message and shows it with Proceed and Cancel. For inWindows, the
        /// PSID form and both error boxes are appended, and &lt;RESET_BUTTON/&gt; is replaced
        /// before &lt;BUTTON_NAME/&gt; so the inserted button gets its label.
        /// </summary>
        private void showDisclaimer(methods method)
        {
            m_info.title = m_dashboard.getText("text_please_note");
            m_info.message = m_dashboard.getText("crypto_erase_disclaimer");

            if (methods.inWindows == method)
            {
                m_info.message = m_info.message + m_dashboard.getText("crypto_erase_disclaimer_win") + m_crypto_erase_psid + m_error_size + m_error_syntax;
                m_info.message = m_info.message.Replace("<ERROR_SIZE/>", m_dashboard.getText("error_crypto_erase_psid_size"));
                m_info.message = m_info.message.Replace("<ERROR_SYNTAX/>", m_dashboard.getText("error_crypto_erase_psid_syntax"));
                m_info.message = m_info.message.Replace("<RESET_BUTTON/>", m_button);
                m_info.message = m_info.message.Replace("<BUTTON_NAME/>", m_dashboard.getText("but_clear_all"));
                // Proceed starts disabled here; only enableProceed sets its link, pointing it at
                // cryptoEraseProceed().
                disableProceed();
            }
            else
            {
                m_info.button1.name = m_dashboard.getText("but_proceed");
                m_info.button1.link = "javascript:external.NavCryptoEraseProceedUsbDrive();";
                m_info.button1.disabled = false;
            }
            m_info.show_button1 = true;
            m_info.button2.name = m_dashboard.getText("but_cancel");
            m_info.button2.link = "javascript:hideLightBox();";
            m_info.show_button2 = true;
            m_info.show_progressbar = false;
            m_dashboard.getLightBoxInstance().show(m_info);
        }  
 
        /// <summary>
        /// Updates both buttons in m_info and sends them to the lightbox through setButton rather
        /// than show, so m_info stays in line for later dialogs.
        /// </summary>
        public void enableProceed()
        {
            m_info.button1.name = m_dashboard.getText("but_proceed");            
            m_info.button1.disabled = false;
            m_info.show_button1 = true;
            m_info.button1.link = "javascript:cryptoEraseProceed();";
            m_info.button2.name = m_dashboard.getText("but_cancel");            
            m_info.button2.disabled = false;
            m_info.show_button2 = true;
            m_info.button2.link = "javascript:hideLightBox();";
            m_dashboard.getLightBoxInstance().setButton(m_info);
        }

        /// <summary>
        /// Same as enableProceed, except Proceed is disabled and its link is left as it was.
        /// </summary>
        public void disableProceed()
        {
            m_info.button1.name = m_dashboard.getText("but_proceed");            
            m_info.button1.disabled = true;
            m_info.show_button1 = true;
            m_info.button2.name = m_dashboard.getText("but_cancel");            
            m_info.button2.disabled = false;
            m_info.show_button2 = true;
            m_info.button2.link = "javascript:hideLightBox();";
            m_dashboard.getLightBoxInstance().setButton(m_info);
        }       

    }
}
