/*
 * Runs the e-mail alert settings panel. It fills HTML templates into the dashboard's settings
 * panel and handles callbacks from the page script: checkbox state, address validity, subscribe,
 * unsubscribe and option toggles. It keeps the subscribed address, the user id and five alert
 * switches in the registry through the dashboard's registry helper. init must run first, because
 * every other method reaches the dashboard through the reference it stores and uses the m_info it
 * creates. Subscribing and unsubscribing start or stop a Windows service on short-lived threads
 * and tell the dashboard's subscription helper, while init also fetches a small XML file in the
 * background whose url element, when non-empty, goes to the dashboard.
 */
using Ionic.Zip;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.ServiceProcess;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.IO;

namespace DorsaLia
{
    /// <summary>
    /// Keeps state between script callbacks. m_is_selected and m_is_email_valid must be set by the
    /// page before onSubscribe will act, and showMain resets both each time it renders.
    /// </summary>
    public class CEmailAlerts
    {
        //private members
        private Dashboard m_dashboard;
        /// <summary>
        /// One light-box description is reused for every box. Each case of showLightBox sets the
        /// three show flags, but a name or link that a case does not set keeps the text of an
        /// earlier box.
        /// </summary>
        private CLightBox.light_box_info m_info;
        /// <summary>
        /// Address typed on the page and passed to onSubscribe. checkAndFixEmail rewrites it in
        /// place before startSubscribe stores it.
        /// </summary>
        private String m_current_email = String.Empty;
        /// <summary>
        /// Address of the current subscription, as read from or written to the CurrentEmail
        /// registry value. Empty means not subscribed, and several handlers check it before acting.
        /// </summary>
        private String m_current_email_reg = String.Empty;
        private NativeMethods.SysInfo m_si;

        private const String m_resource_html = "email_alerts.html";
        private const String m_resource_options_html = "email_alerts_options.html";
        private const String m_resource_eula_html = "help_about_eula.html";

        /// <summary>
        /// User id read from the registry in init and replaced with the subscription helper's id in
        /// showMain. init treats only values above zero as a valid subscription.
        /// </summary>
        private int m_current_user_id_reg;
        private const String m_current_email_string = "CurrentEmail";
        private const String m_current_user_id_string = "user_id";
        /// <summary>
        /// Windows service that StartDashboardService and StopDashboardService control by name.
        /// </summary>
        private String m_service_name = "DALMEVIA SSD Dashboard Service";

        /// <summary>
        /// Checkbox state reported by onEmailIsSelected. onSubscribe and onOptions act only while
        /// it is true.
        /// </summary>
        private bool m_is_selected;
        /// <summary>
        /// Set by onEmailIsValid and cleared on every showMain, so the page must report validity
        /// again after each render before onSubscribe proceeds.
        /// </summary>
        private bool m_is_email_valid;
        /// <summary>
        /// Markup for the unsubscribed view: two disabled input boxes whose prompt texts showMain
        /// fills in. Their ids are the ones later passed to setEmailAlertsDefaultJS.
        /// </summary>
        private const String m_html_email_inputbox = 
            "<input class=\"emailAlertsText\" " +
            "id=\"emailAlertsDefault\" type=\"text\" disabled " +
            "value=\"<email_alerts_default/>\"/>" +
            "<input class=\"emailAlertsText2\" " +
            "id=\"emailAlertsDefault2\" type=\"text\" disabled " +
            "value=\"<email_alerts_default2/>\"/>";
        /// <summary>
        /// Markup for the subscribed view, which shows the stored address as plain text in place of
        /// the input boxes.
        /// </summary>
        private const String m_html_email_textbox = 
            "<div class=\"emailCurrent\" id=\"emailAlertsDefault\">" +
            "<current_email/>" +
            "</div>";

        /// <summary>
        /// Frame for showEula. The EULA placeholder takes the file text, and the button
        /// placeholders take the OK label and link.
        /// </summary>
        private const String m_eula_html = 
            "<div class=\"helpAboutEula\" id=\"EmailAboutEula\">" +
            "<EULA/>" +
            "</div>" +
            "<div class=\"helpAboutEulaOk\">" +
            "<a href = \"<BUTTON_LINK/>\" class=\"linkButton\"><BUTTON_NAME/></a>" +
            "</div>";

        /// <summary>
        /// Client for the XML download. downloadFile makes a new one on each call and hooks
        /// downloadCompleted to it.
        /// </summary>
        private WebClient webClient;
        private const String m_email_alerts_xml = "email_alerts.xml";
        private const String m_email_alerts_tag = "email_alerts";
        private const String m_url_tag = "url";
        /// <summary>
        /// Set in init from the registry helper. Both the download target and the path that
        /// downloadCompleted reads back are built from it.
        /// </summary>
        private String m_output_folder = String.Empty;
        /// <summary>
        /// Base address for server files, built in init from the server URL, the dashboard's server
        /// folder and "email_alerts/".
        /// </summary>
        private String m_project_url = String.Empty;
        private const String EMAIL_ALERTS_URL = "email_alerts/";
        /// <summary>
        /// Address probed with IsConnectionAvailable before subscribing. init replaces it with a
        /// registry value when that value is non-empty.
        /// </summary>
        private String m_marketo_url = "http://www.marketo.com";

        //options
        private const String m_ea_app_update_string = "ea_app_update";
        private const String m_ea_fw_update_string = "ea_fw_update";
        private const String m_ea_drive_full_string = "ea_drive_full";
        private const String m_ea_temperature_string = "ea_temperature";
        private const String m_ea_smart_string = "ea_smart";

        /// <summary>
        /// In-memory copies of the five alert switches: 0 means off and any other value means on.
        /// changeOption flips them and writes the same value to the registry key named by the
        /// matching string above.
        /// </summary>
        private int m_ea_app_update_reg;
        private int m_ea_fw_update_reg;
        private int m_ea_drive_full_reg;
        private int m_ea_temperature_reg;
        private int m_ea_smart_reg;
        /// <summary>
        /// Suffixes appended to each option key for the extra values startSubscribe writes, e.g.
        /// "ea_app_update" + "_frequency" gives "ea_app_update_frequency".
        /// </summary>
        private const String m_ea_frequency = "_frequency";
        private const String m_ea_max_time = "_max_time";

        /// <summary>
        /// Result of the last subscription check in showMain. It is also true while the helper
        /// reports a request still in progress.
        /// </summary>
        private bool m_is_subscribed;


        //implementation
        public void init(Dashboard mainForm)
        {
            // The dashboard reference is stored first because every following step reads the
            // registry and server helpers through it.
            m_dashboard = mainForm;
            m_info = new CLightBox.light_box_info();
            if (m_dashboard.getRegHelperInstance().GetValueKey("MARKETOURL") != String.Empty)
            {
                m_marketo_url = m_dashboard.getRegHelperInstance().GetValueKey("MARKETOURL");
            }
            m_current_email_reg = m_dashboard.getRegHelperInstance().GetValueKey(m_current_email_string);
            m_current_user_id_reg = m_dashboard.getRegHelperInstance().GetIntValueKey(m_current_user_id_string);
            // A stored address together with a positive user id counts as an existing
            // subscription. The saved switches are then loaded, and the service is started on its
            // own thread so init does not wait up to ten seconds for it.
            if (m_current_email_reg != String.Empty && m_current_user_id_reg > 0)
            {
                m_ea_app_update_reg = m_dashboard.getRegHelperInstance().GetIntValueKey(m_ea_app_update_string);
                m_ea_fw_update_reg = m_dashboard.getRegHelperInstance().GetIntValueKey(m_ea_fw_update_string);
                m_ea_drive_full_reg = m_dashboard.getRegHelperInstance().GetIntValueKey(m_ea_drive_full_string);
                m_ea_temperature_reg = m_dashboard.getRegHelperInstance().GetIntValueKey(m_ea_temperature_string);
                m_ea_smart_reg = m_dashboard.getRegHelperInstance().GetIntValueKey(m_ea_smart_string);

                // The thread lambda drops the bool from StartDashboardService, so a failed start
                // has no effect on the panel.
                Thread t = new Thread(() => StartDashboardService());
                t.Start();
            }
            else
            {
                //if the user has not subscribed yet, start with default values
                m_ea_app_update_reg = m_ea_fw_update_reg = m_ea_drive_full_reg = m_ea_temperature_reg = m_ea_smart_reg = 1;
                // Otherwise all five switches default to on, and the stored address is blanked.
                // This clears an address that was stored without a positive user id.
                m_dashboard.getRegHelperInstance().SetValueKey(m_current_email_string, "");
            }
            m_output_folder = m_dashboard.getRegHelperInstance().GetOutputDirectory();
            // Example: server URL "S" and server folder "F/" give "SF/email_alerts/", and the file
            // is saved in the output folder under the same name.
            m_project_url = m_dashboard.getCodeHelperInstance().getServerURL() + m_dashboard.m_server_folder + EMAIL_ALERTS_URL;
            // The download runs asynchronously and its bool result is ignored. The alerts server
            // URL is set later, if at all, by downloadCompleted.
            downloadFile(m_project_url + m_email_alerts_xml, m_output_folder + m_email_alerts_xml);
        }
        public void showMain()
        {
            String strEmail;
            // Builds the page by replacing placeholders in the email_alerts.html resource. Replace
            // leaves the text unchanged when a placeholder is absent.
            String htmlPage = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);

            // Validity must be reported again by the page after each render.
            m_is_email_valid = false;
            htmlPage = htmlPage.Replace("<email_alerts_title1/>", m_dashboard.getText("email_alerts_text1"));
            htmlPage = htmlPage.Replace("<email_alerts_title2/>", m_dashboard.getText("email_alerts_text2"));
            htmlPage = htmlPage.Replace("<email_alerts_title3/>", m_dashboard.getText("email_alerts_text3"));
            // The subscription is rechecked on every render. With a stored address, the user id
            // comes from the subscription helper, a request still in progress counts as
            // subscribed, and otherwise only a positive id is checked against the address.
            m_is_subscribed = false;
            if (m_current_email_reg != String.Empty)
            {
                m_current_user_id_reg = m_dashboard.getMarketoInstance().getUserId();
                if (m_dashboard.getMarketoInstance().isProcessing())
                {
                    m_is_subscribed = true;
                }
                else if (m_current_user_id_reg > 0)
                {
                    m_is_subscribed = m_dashboard.getMarketoInstance().isSubscribed(m_current_email_reg,
                        m_current_user_id_reg.ToString(), true);
                }
            }
            // Unsubscribed view: unticked box, two prompt input boxes and a disabled Options
            // button. The registry address is blanked and the service is stopped in the
            // background, but m_current_email_reg itself keeps its value here.
            if (!m_is_subscribed)
            {
                htmlPage = htmlPage.Replace("<email_alerts_value/>", "");
                strEmail = m_html_email_inputbox;
                strEmail = strEmail.Replace("<email_alerts_default/>", m_dashboard.getText("email_alerts_enter_text"));
                strEmail = strEmail.Replace("<email_alerts_default2/>", m_dashboard.getText("email_alerts_reenter_text"));
                htmlPage = htmlPage.Replace("<email_text/>", strEmail);
                htmlPage = htmlPage.Replace("<options_class/>", "disabledButton");
                m_is_selected = false;

                m_dashboard.getRegHelperInstance().SetValueKey(m_current_email_string, "");

                Thread t = new Thread(() => StopDashboardService());
                t.Start();
            }
            else
            {
                // Subscribed view: ticked box, the stored address shown as text and an active
                // Options link.
                htmlPage = htmlPage.Replace("<email_alerts_value/>", "checked");
                strEmail = m_html_email_textbox;
                strEmail = strEmail.Replace("<current_email/>", m_current_email_reg);
                htmlPage = htmlPage.Replace("<email_text/>", strEmail);
                htmlPage = htmlPage.Replace("<options_class/>", "linkButton");
                m_is_selected = true;
            }
            htmlPage = htmlPage.Replace("<subscribe/>", m_dashboard.getText("but_subscribe"));
            htmlPage = htmlPage.Replace("<options/>", m_dashboard.getText("but_options"));
            htmlPage = htmlPage.Replace("<options_url/>", "javascript:external.NavEmailAlertsOptions();");

            // The %s1 and %s2 markers in the localized privacy text become links that call back
            // into the host for the privacy statement and the e-mail EULA.
            strEmail = m_dashboard.getText("email_privacy_statement");
            strEmail = strEmail.Replace("%s1", "<a href=\"javascript:external.CallPrivacyStatement();\" class=\"underlineButtonBlue\">" +
                m_dashboard.getText("help_about_Privacy_Statement") + "</a>");
            strEmail = strEmail.Replace("%s2", "<a href='javascript:external.CallEmailEULA();' class=\"underlineButtonBlue\">" +
                m_dashboard.getText("text_eula") + "</a>");
            htmlPage = htmlPage.Replace("<email_privacy_statement/>", strEmail);

            // The prompt setup runs after PutInnerJS because the input boxes exist only once the
            // page is in the panel, and they exist only in the unsubscribed view.
            m_dashboard.getJavascriptInstance().PutInnerJS("SettingsSubPanel", htmlPage);
            if (!m_is_selected)
            {
                m_dashboard.getJavascriptInstance().setEmailAlertsDefaultJS("emailAlertsDefault", "emailAlertsDefault2");
            }
            // Tooltips are created after the HTML is placed so their target elements are present.
            m_dashboard.getTooltipsInstance().createTooltip("EmailAlertsTip", m_dashboard.getText("email_alerts_text_title"),
                m_dashboard.getText("email_alerts_phone2"), 20, -24);
            m_dashboard.getTooltipsInstance().createTooltip("EmailTextTip", m_dashboard.getText("email_alerts_options_title"),
                m_dashboard.getText("email_alerts_options_tip"), 20, -24);
        }
        /// <summary>
        /// Fills the shared m_info for the given status and shows it. Button links are script that
        /// hides the box and, for subscribe, unsubscribe and email_failed, also calls back into the
        /// host.
        /// </summary>
        public void showLightBox(mStatus status)
        {
            String option_item;
            switch (status)
            {
                case mStatus.subscribe:
                    // The subscribe box shows the pending address m_current_email, not the stored
                    // one, with a single OK that calls NavStartSubscribe.
                    m_info.title = m_dashboard.getText("text_please_note");
                    m_info.message = m_dashboard.getText("email_confirmation") +
                        "</br></br>" + m_current_email + "</br></br>" +
                        m_dashboard.getText("email_confirmation_2");
                    m_info.button1.name = m_dashboard.getText("but_ok");
                    m_info.button1.link = "javascript:hideLightBox();window.external.NavStartSubscribe();";
                    m_info.show_button1 = true;
                    m_info.show_button2 = false;
                    m_info.show_progressbar = false;
                    break;
                case mStatus.unsubscribe:
                    // In the unsubscribe box, OK passes 1 and Cancel passes 0 to
                    // NavStartUnsubscribe, the same flag that startUnsubscribe tests.
                    m_info.title = m_dashboard.getText("text_please_note");
                    m_info.message = m_dashboard.getText("email_unsubscribe") + "</br></br>" + m_current_email_reg;
                    m_info.show_button1 = true;
                    m_info.show_button2 = true;
                    m_info.button1.name = m_dashboard.getText("but_ok");
                    m_info.button1.link = "javascript:hideLightBox();window.external.NavStartUnsubscribe(1);";
                    m_info.button2.name = m_dashboard.getText("but_cancel");
                    m_info.button2.link = "javascript:hideLightBox();window.external.NavStartUnsubscribe(0);";
                    m_info.show_progressbar = false;
                    break;
                case mStatus.options:
                    // Each checkbox is ticked when its switch is non-zero. Each click calls
                    // NavEmailAlertsChangeOption with the number changeOption expects, 1 to 5 in
                    // the order of the fields.
                    option_item = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_options_html);
                    if (m_ea_app_update_reg == 0)
                    {
                        option_item = option_item.Replace("<email_alerts_option1/>", "");
                    }
                    else
                    {
                        option_item = option_item.Replace("<email_alerts_option1/>", "checked");
                    }
                    if (m_ea_fw_update_reg == 0)
                    {
                        option_item = option_item.Replace("<email_alerts_option2/>", "");
                    }
                    else
                    {
                        option_item = option_item.Replace("<email_alerts_option2/>", "checked");
                    }
                    if (m_ea_drive_full_reg == 0)
                    {
                        option_item = option_item.Replace("<email_alerts_option3/>", "");
                    }
                    else
                    {
                        option_item = option_item.Replace("<email_alerts_option3/>", "checked");
                    }
                    if (m_ea_temperature_reg == 0)
                    {
                        option_item = option_item.Replace("<email_alerts_option4/>", "");
                    }
                    else
                    {
                        option_item = option_item.Replace("<email_alerts_option4/>", "checked");
                    }
                    if (m_ea_smart_reg == 0)
                    {
                        option_item = option_item.Replace("<email_alerts_option5/>", "");
                    }
                    else
                    {
                        option_item = option_item.Replace("<email_alerts_option5/>", "checked");
                    }
                    option_item = option_item.Replace("<on_click_email_alerts_option1/>", "javascript:external.NavEmailAlertsChangeOption(1);");
                    option_item = option_item.Replace("<on_click_email_alerts_option2/>", "javascript:external.NavEmailAlertsChangeOption(2);");
                    option_item = option_item.Replace("<on_click_email_alerts_option3/>", "javascript:external.NavEmailAlertsChangeOption(3);");
                    option_item = option_item.Replace("<on_click_email_alerts_option4/>", "javascript:external.NavEmailAlertsChangeOption(4);");
                    option_item = option_item.Replace("<on_click_email_alerts_option5/>", "javascript:external.NavEmailAlertsChangeOption(5);");
                    option_item = option_item.Replace("<email_alerts_option1_title/>", m_dashboard.getText("email_alerts_application_updates"));
                    option_item = option_item.Replace("<email_alerts_option2_title/>", m_dashboard.getText("email_alerts_firmware_updates"));
                    option_item = option_item.Replace("<email_alerts_option3_title/>", m_dashboard.getText("email_alerts_drive_full"));
                    option_item = option_item.Replace("<email_alerts_option4_title/>", m_dashboard.getText("email_alerts_temperature_above"));
                    option_item = option_item.Replace("<email_alerts_option5_title/>", m_dashboard.getText("email_alerts_smart"));

                        // The options text is followed by the filled option list, so the whole
                        // form sits inside the box's message.
                        m_info.title = m_dashboard.getText("email_alerts_options_title");
                    m_info.message = m_dashboard.getText("email_alerts_options_text") + "</br></br>" + option_item;
                    m_info.show_button1 = true;
                    m_info.button1.name = m_dashboard.getText("but_ok");
                    m_info.button1.link = "javascript:hideLightBox();";
                    m_info.show_button2 = false;
                    m_info.show_progressbar = false;
                    break;
                case mStatus.network_error:
                    m_info.title = m_dashboard.getText("text_failed");
                    m_info.message = m_dashboard.getText("error_no_network");
                    m_info.button1.name = m_dashboard.getText("but_ok");
                    m_info.button1.link = "javascript:hideLightBox();";
                    m_info.show_button1 = true;
                    m_info.show_button2 = false;
                    m_info.show_progressbar = false;
                    break;
                case mStatus.email_failed:
                    m_info.title = m_dashboard.getText("text_failed");
                    m_info.message = m_dashboard.getText("email_alerts_failed");
                    m_info.button1.name = m_dashboard.getText("but_ok");
                    // This OK link unsubscribes with flag 1 before hiding the box.
                    m_info.button1.link = "javascript:external.NavStartUnsubscribe(1);hideLightBox();";
                    m_info.show_button1 = true;
                    m_info.show_button2 = false;
                    m_info.show_progressbar = false;
                    break;
                case mStatus.test_email_failed:
                // test_email_failed and any status not listed share the generic failure text.
                default:
                    m_info.title = m_dashboard.getText("text_failed");
                    m_info.message = m_dashboard.getText("text_update_download_failed");
                    m_info.button1.name = m_dashboard.getText("but_ok");
                    m_info.button1.link = "javascript:hideLightBox();";
                    m_info.show_button1 = true;
                    m_info.show_button2 = false;
                    m_info.show_progressbar = false;
                    break;
            }
            m_dashboard.getLightBoxInstance().show(m_info);
        }
        /// <summary>
        /// Toggles one alert switch chosen by the number from the options box and writes the new
        /// value to its registry key. Example: with m_ea_fw_update_reg at 1, changeOption(2) sets
        /// it to 0 and stores 0. Any non-zero value counts as on and flips to 0, and numbers
        /// outside 1 to 5 do nothing.
        /// </summary>
        public void changeOption(int selected)
        {
            switch(selected)
            {
                case 1:
                    if (m_ea_app_update_reg == 0)
                    {
                        m_ea_app_update_reg = 1;
                        m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_app_update_string, 1);
                    }
                    else
                    {
                        m_ea_app_update_reg = 0;
                        m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_app_update_string, 0);
                    }
                    break;
                case 2:
                    if (m_ea_fw_update_reg == 0)
                    {
                        m_ea_fw_update_reg = 1;
                        m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_fw_update_string, 1);
                    }
                    else
                    {
                        m_ea_fw_update_reg = 0;
                        m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_fw_update_string, 0);
                    }
                    break;
                case 3:
                    if (m_ea_drive_full_reg == 0)
                    {
                        m_ea_drive_full_reg = 1;
                        m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_drive_full_string, 1);
                    }
                    else
                    {
                        m_ea_drive_full_reg = 0;
                        m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_drive_full_string, 0);
                    }
                    break;
                case 4:
                    if (m_ea_temperature_reg == 0)
                    {
                        m_ea_temperature_reg = 1;
                        m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_temperature_string, 1);
                    }
                    else
                    {
                        m_ea_temperature_reg = 0;
                        m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_temperature_string, 0);
                    }
                    break;
                case 5:
                    if (m_ea_smart_reg == 0)
                    {
                        m_ea_smart_reg = 1;
                        m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_smart_string, 1);
                    }
                    else
                    {
                        m_ea_smart_reg = 0;
                        m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_smart_string, 0);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Normalises an address whose part before the @ is a phone number: no letters and no two
        /// neighbouring non-digits. It drops a leading plus, then a listed country prefix, then any
        /// non-digit before the @. Example: "+15551234567@host" becomes "5551234567@host". Requires
        /// m_current_email to be non-empty.
        /// </summary>
        private void checkAndFixEmail()
        {
            bool same = true;
            int index = 0;

            //removes plus before the email
            if (m_current_email[0] == '+')
            {
                m_current_email = m_current_email.Remove(0, 1);
            }

            //checks is the email prefix is the phone number itself
            index = m_current_email.IndexOf("@");
            // same stays true unless a letter, or two neighbouring non-digits, come before the @.
            for (int i = 0; i < index; i++)
            {
                // Example: "555-123@x" keeps same true because the '-' has digits on both sides.
                // "55--1@x" or "ab1@x" set it false, so nothing beyond the plus is changed.
                if (Char.IsLetter(m_current_email[i])
                    || (i + 1 < index && !Char.IsNumber(m_current_email[i]) && !Char.IsNumber(m_current_email[i + 1])))
                {
                    same = false;
                }
            }
            // Only one prefix is stripped, tested as one character, then two, then three.
            // "4412345@x" becomes "12345@x", and its new leading 1 is not stripped again. With no
            // @, index is -1, so neither loop runs, but a matching prefix is still removed.
            if (same)
            {
                //removes codes until the phone format complies with a phone number
                if (m_current_email[0] == '1' || m_current_email[0] == '7')
                {
                    //checks USA and Russia
                    m_current_email = m_current_email.Remove(0, 1);
                }
                else if (m_current_email.StartsWith("33") ||
                        m_current_email.StartsWith("34") ||
                        m_current_email.StartsWith("39") ||
                        m_current_email.StartsWith("81") ||
                        m_current_email.StartsWith("82") ||
                        m_current_email.StartsWith("31") ||
                        m_current_email.StartsWith("44") ||
                        m_current_email.StartsWith("45") ||
                        m_current_email.StartsWith("46") ||
                        m_current_email.StartsWith("48") ||
                        m_current_email.StartsWith("49") ||
                        m_current_email.StartsWith("86") ||
                        m_current_email.StartsWith("90"))
                {
                    //checks France, Spain, Italy, Japan, Korea, Netherlands, United Kingdom, 
                    //Denmark, Sweden, Poland, Germany, China, Turkey
                    m_current_email = m_current_email.Remove(0, 2);
                }
                else if (m_current_email.StartsWith("420") ||
                        m_current_email.StartsWith("351") ||
                        m_current_email.StartsWith("886") ||
                        m_current_email.StartsWith("359"))
                {
                    //checks Czech, Portugal, Taiwan, Bulgaria
                    m_current_email = m_current_email.Remove(0, 3);
                }
                // The second pass drops non-digits before the @ and recomputes index after each
                // removal, so "555-123@x" ends as "555123@x".
                index = m_current_email.IndexOf("@");
                for (int i = 0; i < index; i++)
                {
                    if (!Char.IsNumber(m_current_email[i]))
                    {
                        //checks for other suffixes
                        m_current_email = m_current_email.Remove(i, 1);
                        index = m_current_email.IndexOf("@");
                    }
                }
            }
        }
        /// <summary>
        /// Acts only on a non-empty pending address, which also keeps checkAndFixEmail from
        /// indexing an empty string. After normalising the address, it probes the subscription site
        /// before anything is stored.
        /// </summary>
        public void startSubscribe()
        {
            String strError = String.Empty;
            String strURL = m_marketo_url;
            if (m_current_email != string.Empty)
            {
                checkAndFixEmail();
                if (m_dashboard.getCodeHelperInstance().IsConnectionAvailable(strURL, ref strError) == true)
                {
                    // When the site is reachable: start the service, store the address, reset all
                    // five switches to on with their frequency and max-time values, subscribe,
                    // send a confirmation and re-render.
                    Thread t = new Thread(() => StartDashboardService());
                    t.Start();
                    m_dashboard.getRegHelperInstance().SetValueKey(m_current_email_string, m_current_email);
                    m_ea_app_update_reg = m_ea_fw_update_reg = m_ea_drive_full_reg = m_ea_temperature_reg = m_ea_smart_reg = 1;
                    m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_app_update_string, 1);
                    m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_fw_update_string, 1);
                    m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_drive_full_string, 1);
                    m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_temperature_string, 1);
                    m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_smart_string, 1);
                    // Example keys: "ea_app_update_frequency" stores 7, and
                    // "ea_drive_full_max_time" stores 0.
                    m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_app_update_string + m_ea_frequency, 7);
                    m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_fw_update_string + m_ea_frequency, 7);
                    m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_drive_full_string + m_ea_frequency, 30);
                    m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_temperature_string + m_ea_frequency, 1);
                    m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_smart_string + m_ea_frequency, 1);
                    m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_app_update_string + m_ea_max_time, 3);
                    m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_fw_update_string + m_ea_max_time, 3);
                    m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_drive_full_string + m_ea_max_time, 0);
                    m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_temperature_string + m_ea_max_time, 0);
                    m_dashboard.getRegHelperInstance().SetIntValueKey(m_ea_smart_string + m_ea_max_time, 0);
                    // The stored copy must be set before showMain, which reads it to choose the
                    // subscribed view.
                    m_current_email_reg = m_current_email;
                    m_dashboard.getMarketoInstance().subscribe(m_current_email_reg, true);
                    m_dashboard.getEmailInstance().sendConfirmation(m_current_email_reg);
                    showMain();
                }
                else
                {
                    // An unreachable site shows only the network error box, and nothing is stored.
                    showLightBox(mStatus.network_error);
                }
            }
        }
        /// <summary>
        /// Records the typed address and asks for confirmation only when the page has reported both
        /// a valid address and a ticked box. Otherwise the call is ignored.
        /// </summary>
        public void onSubscribe(String strEmail)
        {
            if (m_is_email_valid && m_is_selected)
            {
                m_current_email = strEmail;
                showLightBox(mStatus.subscribe);
            }
        }
        /// <summary>
        /// Opens the options box only for a ticked box with a stored address.
        /// </summary>
        public void onOptions()
        {
            if (m_is_selected && m_current_email_reg != String.Empty)
            {
                showLightBox(mStatus.options);
            }
        }
        /// <summary>
        /// Receives the flag from the light box. 0 only re-ticks the box. Any other value stops the
        /// service and, if an address is stored, unsubscribes it and clears it in memory and in the
        /// registry. Both paths re-render through showMain.
        /// </summary>
        public void startUnsubscribe(int iOk)
        {
            if (iOk == 0)
            {
                //user cancelled, keep the subscription
                m_is_selected = true;
            }
            else
            {
                Thread t = new Thread(() => StopDashboardService());
                t.Start();
                if (m_current_email_reg != String.Empty)
                {
                    m_dashboard.getMarketoInstance().subscribe(m_current_email_reg, false);
                    m_current_email_reg = String.Empty;
                    m_dashboard.getRegHelperInstance().SetValueKey(m_current_email_string, "");
                }
                m_is_selected = false;
            }
            showMain();
        }
        /// <summary>
        /// Any non-zero value counts as valid.
        /// </summary>
        public void onEmailIsValid(int is_valid)
        {
            if (is_valid == 0)
            {
                //the email can't be subscribed
                m_is_email_valid = false;
            }
            else
            {
                //the email can be subscribed
                m_is_email_valid = true;
            }
        }
        /// <summary>
        /// Unticking the box while an address is stored opens the unsubscribe confirmation.
        /// m_is_selected is already false at that point, and startUnsubscribe(0) sets it back if
        /// the user cancels.
        /// </summary>
        public void onEmailIsSelected(int is_selected)
        {
            if (is_selected == 0)
            {
                m_is_selected = false;
                if (m_current_email_reg != String.Empty)
                {
                    showLightBox(mStatus.unsubscribe);
                }
            }
            else
            {
                m_is_selected = true;
            }
        }
        /// <summary>
        /// Returns true when the service is already running or reaches Running within the wait. Any
        /// exception, such as an unknown service name, a refused start or the wait timing out,
        /// returns false.
        /// </summary>
        public bool StartDashboardService()
        {
            try
            {
                ServiceController sc = new ServiceController(m_service_name);
                ServiceControllerStatus status = sc.Status;
                if (status != ServiceControllerStatus.Running)
                {
                    int iMaxWait = 10000;  // believe it or not this is in Milliseconds
                    try
                    {
                        TimeSpan timeout = TimeSpan.FromMilliseconds(iMaxWait);
                        sc.Start();
                        sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            catch (System.Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Mirrors StartDashboardService for the Stopped state: true if the service is already
        /// stopped or stops within the wait, false on any exception.
        /// </summary>
        public bool StopDashboardService()
        {
            try
            {
                ServiceController sc = new ServiceController(m_service_name);
                ServiceControllerStatus status = sc.Status;
                if (status != ServiceControllerStatus.Stopped)
                {
                    int iMaxWait = 10000;  // believe it or not this is in Milliseconds
                    try
                    {
                        TimeSpan timeout = TimeSpan.FromMilliseconds(iMaxWait);
                        sc.Stop();
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            catch (System.Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true once the asynchronous download has started, not when it has finished.
        /// Returns false if the connection check fails, an existing copy cannot be deleted or
        /// starting the download throws.
        /// </summary>
        private bool downloadFile(String strURL, String strDestination)
        {
            String strError = String.Empty;
            if (m_dashboard.getCodeHelperInstance().IsConnectionAvailable(strURL, ref strError))
            {
                webClient = new WebClient();
                // An existing copy is deleted first, so an older file is not read back if the new
                // download does not create one.
                if (File.Exists(strDestination))
                {
                    try
                    {
                        File.Delete(strDestination);
                    }
                    catch (Exception e)
                    {
                        m_dashboard.getDebugPrintInstance().print("downloadFile: Delete file Exception: " + e.Message);
                        return false;
                    }
                }
                try
                {
                    webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(downloadCompleted);
                    // The destination is also passed as the user token, which downloadCompleted
                    // reads back from e.UserState to tell which file arrived.
                    webClient.DownloadFileAsync(new Uri(strURL), strDestination, strDestination);
                }
                catch (Exception e)
                {
                    m_dashboard.getDebugPrintInstance().print("downloadFile: Exception: " + e.Message);
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs on the WebClient's completion event. When the token names the alerts XML and the
        /// file exists, it deserializes it as email_alerts and passes a non-empty url to the
        /// dashboard. Exceptions are logged and the reader is closed.
        /// </summary>
        private void downloadCompleted(Object sender, AsyncCompletedEventArgs e)
        {
            String result = String.Empty;
            String strFile = (String)e.UserState;
            TextReader fileRead = null;

            try
            {
                if (strFile.Contains(m_email_alerts_xml))
                {
                    result = m_output_folder + m_email_alerts_xml;
                    if (File.Exists(result))
                    {
                        fileRead = new StreamReader(result);
                        XmlReaderSettings settings = new XmlReaderSettings();
                        // The reader rejects DTDs and has no resolver, so parsing fetches no
                        // external resources.
                        settings.DtdProcessing = DtdProcessing.Prohibit;
                        settings.XmlResolver = null;
                        XmlReader reader = XmlReader.Create(fileRead, settings);
                        XmlSerializer xml = new XmlSerializer(typeof(email_alerts));
                        email_alerts email_alerts_xml = (email_alerts)xml.Deserialize(reader);
                        if (email_alerts_xml.url != String.Empty)
                        {
                            m_dashboard.setEmailAlertsServerUrl(email_alerts_xml.url);
                        }
                        fileRead.Close();
                    }
                }
            }
            catch (Exception e2)
            {
                if (fileRead != null) { fileRead.Close(); }
                m_dashboard.getDebugPrintInstance().print("downloadCompleted: Exception: " + e2.Message);
            }
        }

        /// <summary>
        /// Shows the EULA for the current culture, read from the eula folder under the install
        /// directory; for culture "X" the file is "X-eula.html". If that file is absent, the EULA
        /// placeholder stays in the markup. The OK link calls NavemailAlerts.
        /// </summary>
        public void showEula()
        {
            String strEula = m_eula_html;
            String textEula = "";
            String strFile = Path.Combine(m_dashboard.getRegHelperInstance().GetInstallDirectory(), "eula", m_dashboard.getCurrentCulture() + "-eula.html");
            if (File.Exists(strFile))
            {
                textEula = File.ReadAllText(strFile);
                strEula = strEula.Replace("<EULA/>", textEula);
            }
            strEula = strEula.Replace("<BUTTON_NAME/>", m_dashboard.getText("but_ok"));
            strEula = strEula.Replace("<BUTTON_LINK/>", "javascript:external.NavemailAlerts()");
            m_dashboard.getJavascriptInstance().PutInnerJS("SettingsSubPanel", strEula);
        }

        //mStatus enum for showLightBox
        public enum mStatus
        {
            subscribe,
            unsubscribe,
            options,
            network_error,
            email_failed,
            test_email_failed
        }
    }
}
