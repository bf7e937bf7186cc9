/*
 * Turns failure codes and message strings into an error dialog in the dashboard's light box. init
 * must run first, because it stores the dashboard and creates the single light_box_info that every
 * later call fills in and reuses. show maps a numeric status to a text key, gets the dashboard's
 * text for that key and passes the result to showMessage. showConnectionError passes its string
 * straight through. Each dialog has a failure title and one OK button.
 */
using System.Security.Principal;

namespace DorsaLia
{
    public class CErrors
    {
        private Dashboard m_dashboard;
        /// <summary>
        /// One info object is shared by all messages. showMessage overwrites each field it uses
        /// before every show, so those fields never carry over from an earlier message.
        /// </summary>
        private CLightBox.light_box_info m_info;

        /// <summary>
        /// Must be called before any other member: until it runs, m_dashboard and m_info are null
        /// and every show call throws.
        /// </summary>
        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
            m_info = new CLightBox.light_box_info();
        }

        public void showMessage(string msg)
        {
            m_info.message = msg;
            m_info.title = m_dashboard.getText("text_failed");
            m_info.button1.name = m_dashboard.getText("but_ok");
            // The button's link runs the page script hideLightBox instead of navigating anywhere.
            m_info.button1.link = "javascript:hideLightBox();";
            m_info.show_button1 = true;
            // Only one button is shown, and no progress bar, since this is a plain notice with
            // nothing to wait on.
            m_info.show_button2 = false;
            m_info.show_progressbar = false;
            m_dashboard.getLightBoxInstance().show(m_info);
        }

        /// <summary>
        /// The string is shown unchanged, with no text lookup.
        /// </summary>
        public void showConnectionError(string strErrorMessage)
        {
            showMessage(strErrorMessage);
        }

        /// <summary>
        /// Casts ret to the status enum and picks a text key for it. A value that matches no case,
        /// say 7, gives the error_generic text with "7" appended.
        /// </summary>
        public void show(int ret)
        {
            string error = "";
            switch ((NativeMethods.FENLAVAN_UTIL_STATUS)ret)
            {
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_DEVICE_TIMEOUT:
                    error = m_dashboard.getText("error_device_timeout");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_DEVICE_UNPLUGGED:
                    error = m_dashboard.getText("error_device_unplugged");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_DOWNLOAD:
                    error = m_dashboard.getText("error_download");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_FAILED_GET_INFORMATION:
                    error = m_dashboard.getText("error_get_information");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_FAILED_TO_REBOOT:
                    error = m_dashboard.getText("error_reboot_failed");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_FIRM_FAILED:
                    error = m_dashboard.getText("error_firmware_update_failed");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_FIRM_MAKE_USBBOOT:
                    error = m_dashboard.getText("error_creating_usb_drive");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_FIRM_USB:
                    error = m_dashboard.getText("error_load_usb_drive");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_NO_INTERNET:
                    error = m_dashboard.getText("error_no_internet");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_NO_SELECT_USB:
                    error = m_dashboard.getText("error_select_usb_drive");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_NO_SUPPORT_TYPE_USB:
                    error = m_dashboard.getText("error_usb_drive_not_supported");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_NOT_ENOUGH_SPACE:
                    error = m_dashboard.getText("error_not_enough_space");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_OS_NOT_SUPPORTED:
                    error = m_dashboard.getText("error_os_not_supported");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_PARSE_INFORMATION:
                    error = m_dashboard.getText("error_parse_information");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_CREATE_FOLDER:
                    error = m_dashboard.getText("error_creating_folder");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_DEVICE_NOT_COMPATIBLE:
                    error = m_dashboard.getText("error_device_not_compatible");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_FAILED_BCD:
                    error = m_dashboard.getText("error_bcd");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_SECURITY_FROZEN:
                    error = m_dashboard.getText("secure_erase_frozen");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED_SECURITY_COUNT_EXPIRED:
                    error = m_dashboard.getText("secure_erase_count_expired");
                    break;
                // These four secure-erase and sanitize statuses share one general failure text
                // rather than each having its own.
                case NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED_SET_PASSWORD:
                case NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED_SECURITY_PREPARE:
                case NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_SANITIZE_NOT_SUPPORT:
                case NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_SANITIZE_FROZEN:
                   error = m_dashboard.getText("secure_erase_failed_message");
                   break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_SCSI_INTERFACE:
                    error = m_dashboard.getText("error_scsi_interface");
                    break;
                // FENLAVAN_UTIL_STATUS_FAILED is treated like an unknown code: the generic text
                // followed by the raw number.
                case NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED:
                default:
                    error = m_dashboard.getText("error_generic") + ret.ToString();
                    break;
            }
            // The lookup above also runs for 0, but a return of 0 never opens the dialog, so a
            // caller can pass any result without checking it first.
            if (ret != 0)
                showMessage(error);
        }
    }
}
