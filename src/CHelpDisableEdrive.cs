/*
 * Builds a help panel that extracts two resource files onto a chosen USB drive. showMain lists the
 * drives counted by the dashboard's USB helper as select options, and usbDrives starts the work
 * for the chosen drive number. A worker thread resolves the drive letter, creates a folder named
 * after the application and extracts README.txt and then the .reg file into it. A second thread
 * advances the progress bar on its own timer. The shared m_info light box shows progress and then
 * the result, and m_disable_edrive_usb blocks a second request while one runs.
 */
using Ionic.Zip;
using Microsoft.Win32;
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace DorsaLia
{
    public class CHelpDisableEdrive
    {
        //private members
        private Dashboard m_dashboard;
        private CLightBox.light_box_info m_info;

        private const String m_resource_html = "help_disable_edrive.html";
        /// <summary>
        /// One select option per drive. The NUMBER placeholder takes the drive number that
        /// proceedUsbDriveThread matches later, and NAME takes the HTML-encoded drive name.
        /// </summary>
        private const string m_usb_drives_item =
            "<option value=\"<NUMBER/>\"><NAME/></option>";
        /// <summary>
        /// Preselected prompt option, used when there are zero or several drives so the user must
        /// pick one.
        /// </summary>
        private const string m_usb_drives_option =
            "<option value=\"99\" selected><SELECT_USB_DRIVE/></option>";

        /// <summary>
        /// Drive count from getUSBDrives, taken in init and refreshUsbDrives. showMain and the
        /// worker index m_usb_drives_list up to this value.
        /// </summary>
        private int m_total_usb_drives;
        private String m_output_folder;
        private int m_usb_drive_selected;
        /// <summary>
        /// True from usbDrives until the worker finishes. Further usbDrives calls are ignored in
        /// the meantime.
        /// </summary>
        private bool m_disable_edrive_usb = false;
        private String m_usb_directory;


        //implementation
        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
            m_total_usb_drives = m_dashboard.getUsbDrivesInstance().getUSBDrives();
            m_output_folder = m_dashboard.getRegHelperInstance().GetOutputDirectory();
        }
        public void showMain()
        {
            String item, list = "", htmlPage = m_dashboard.getCodeHelperInstance().
                ReadResource(m_resource_html);
            htmlPage = htmlPage.Replace("<TITLE/>", m_dashboard.getText("text_disable_edrive"));
            htmlPage = htmlPage.Replace("<CREATE_USB_DRIVE/>", m_dashboard.getText("but_create_usb_drive"));
            if (m_total_usb_drives > 0)
            {
                // With one drive, its option alone fills the list and the create button is enabled
                // at once.
                if (m_total_usb_drives == 1)
                {
                    //only 1 USB drive. No need to select a specific drive
                    list = m_usb_drives_item;
                    list = list.Replace("<NUMBER/>", m_dashboard.m_usb_drives_list[0].number.ToString());
                    list = list.Replace("<NAME/>", WebUtility.HtmlEncode(m_dashboard.m_usb_drives_list[0].name));
                    htmlPage = htmlPage.Replace("<SELECT_USB_DRIVES_OPTION/>", "");
                    htmlPage = htmlPage.Replace("<CREATE_USB_BUTTON_CLASS/>", "linkButton");
                }
                else
                {
                    // With several drives, the button starts disabled and the prompt option is
                    // preselected above the list.
                    htmlPage = htmlPage.Replace("<CREATE_USB_BUTTON_CLASS/>", "disabledButton");
                    htmlPage = htmlPage.Replace("<SELECT_USB_DRIVES_OPTION/>", m_usb_drives_option);
                    htmlPage = htmlPage.Replace("<SELECT_USB_DRIVE/>", m_dashboard.getText("text_select_usb_drive"));
                    for (int i = 0; i < m_total_usb_drives; i++)
                    {
                        item = m_usb_drives_item;
                        item = item.Replace("<NUMBER/>", m_dashboard.m_usb_drives_list[i].number.ToString());
                        item = item.Replace("<NAME/>", WebUtility.HtmlEncode(m_dashboard.m_usb_drives_list[i].name));
                        list += item;
                    }
                }
                htmlPage = htmlPage.Replace("<SELECT_USB_DRIVES_LIST/>", list);
            }
            else
            {
                // With no drives, only the prompt carrying the no-drive text is placed.
                htmlPage = htmlPage.Replace("<CREATE_USB_BUTTON_CLASS/>", "disabledButton");
                htmlPage = htmlPage.Replace("<SELECT_USB_DRIVES_OPTION/>", m_usb_drives_option);
                htmlPage = htmlPage.Replace("<SELECT_USB_DRIVE/>", m_dashboard.getText("text_select_no_usb_drive"));
            }
            m_dashboard.getJavascriptInstance().PutInnerJS("HelpSubPanel", htmlPage);
        }
        public void refreshUsbDrives()
        {
            m_total_usb_drives = m_dashboard.getUsbDrivesInstance().getUSBDrives();
            showMain();

        }
        public void usbDrives(int iUsbDrive)
        {
            if (!m_disable_edrive_usb)
            {
                m_usb_drive_selected = iUsbDrive;
                m_disable_edrive_usb = true;
                // The two threads are not joined: the progress bar runs for its fixed time whether
                // the worker finishes earlier or later.
                Thread workerThread = new Thread(() => proceedUsbDriveThread());
                workerThread.Start();
                Thread progressThread = new Thread(() => showProgressThread());
                progressThread.Start();
            }
        }
        public void usbNotValid()
        {
            // Shows a note with a single OK button, reusing the select-drive tooltip text as its
            // message.
            m_info.title = m_dashboard.getText("text_please_note");
            m_info.message = m_dashboard.getText("tooltip_select_usb_drive");
            m_info.button1.name = m_dashboard.getText("but_ok");
            m_info.button1.link = "javascript:hideLightBox();";
            m_info.show_button1 = true;
            m_info.show_button2 = false;
            m_info.show_progressbar = false;
            m_dashboard.getLightBoxInstance().show(m_info);
        }
        private void proceedUsbDriveThread()
        {
            bool valid = false;
            String strLetter;
            for (int i = 0; i < m_total_usb_drives; i++)
            {
                if (m_usb_drive_selected == m_dashboard.m_usb_drives_list[i].number)
                {
                    // The drive letter is the name up to and including the first colon, so "E:
                    // Data" gives "E:". A name without a colon gives an empty string,
                    // Directory.Exists fails and the run reports failure.
                    strLetter = m_dashboard.m_usb_drives_list[i].name.Substring(0, m_dashboard.m_usb_drives_list[i].name.IndexOf(":") + 1);
                    if (!Directory.Exists(strLetter))
                    {
                        break;
                    }
                    // Example: "E:" and application name "App" give "E:\App".
                    m_usb_directory = strLetter + Path.DirectorySeparatorChar + m_dashboard.strApplicationName;
                    valid = true;
                    break;
                }
            }
            if (valid)
            {
                m_info.title = m_dashboard.getText("text_in_progress");
                m_info.message = m_dashboard.getText("disable_edrive_creating");
                m_info.show_button1 = false;
                m_info.show_button2 = false;
                m_info.show_progressbar = true;
                m_dashboard.getLightBoxInstance().show(m_info);

                Thread.Sleep(1000);

                // Exceptions from creating the folder or extracting either file end in the failure
                // text through the catch below.
                try
                {
                    if (!Directory.Exists(m_usb_directory))
                    {
                        Directory.CreateDirectory(m_usb_directory);
                    }
                    Thread.Sleep(1000);
                    valid = m_dashboard.getCodeHelperInstance().ExtractResource("README.txt", m_usb_directory);
                    Thread.Sleep(1000);
                    // The .reg file is written only if README.txt was extracted. The success text
                    // is set only when both were.
                    if (valid)
                    {
                        valid = m_dashboard.getCodeHelperInstance().ExtractResource("block_eDrive_auto_enable.reg", m_usb_directory);
                    }
                    Thread.Sleep(1000);
                    m_info.title = m_dashboard.getText(valid ? "text_done_note" : "text_failed");
                    m_info.message = m_dashboard.getText(valid ? "disable_edrive_succeeded" : "disable_edrive_failed");
                }
                catch (Exception)
                {
                    m_info.title = m_dashboard.getText("text_failed");
                    m_info.message = m_dashboard.getText("disable_edrive_failed");
                }
            }
            else
            {
                m_info.title = m_dashboard.getText("text_failed");
                m_info.message = m_dashboard.getText("disable_edrive_failed");
            }
            m_info.button1.name = m_dashboard.getText("but_ok");
            m_info.button1.link = "javascript:hideLightBox();";
            m_info.show_button1 = true;
            m_info.show_button2 = false;
            m_info.show_progressbar = false;
            m_dashboard.getLightBoxInstance().show(m_info);
            // Cleared last, so a new run can start only after the result box is shown.
            m_disable_edrive_usb = false;
        }
        public void showProgressThread()
        {
            // Sends 101 updates, 0 to 100, about 50 ms apart, so the bar fills in roughly five
            // seconds regardless of the worker's progress.
            for (int i = 0; i <= 100; i++)
            {
                Thread.Sleep(50);
                m_dashboard.getJavascriptInstance().updateProgressBarJS("ProgressSoFar", i, 1);
            }
        }
    }
}
