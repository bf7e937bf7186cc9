using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Xml.Serialization;

namespace DorsaLia
{
    /// <summary>
    /// Shared helpers: embedded resources, the server address and its reachability, the page's
    /// status notices, the USB configuration and the navigation state.
    /// </summary>
    public class CCodeHelper
    {
        public enum mPanelSelect
        {
            Home,
            Performance,
            Tools,
            Help,
            Settings
        }

        public enum mPanelPerformance
        {
            Charts,
            Trim
        }

        private const string m_usb_config_xml = "usb_config.xml";
        /// <summary>
        /// A reachability check gives up after this many milliseconds.
        /// </summary>
        private const int m_connection_timeout = 5000;

        private Dashboard m_dashboard;

        public mPanelSelect m_panel_selected = mPanelSelect.Home;
        public mPanelPerformance m_panel_performance = mPanelPerformance.Charts;

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
        }

        public string ReadResource(string name)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Writes the embedded resource into dir under its own name; true on success.
        /// </summary>
        public bool ExtractResource(string name, string dir)
        {
            try
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
                using (FileStream file = File.Create(Path.Combine(dir, name)))
                {
                    stream.CopyTo(file);
                }
                return true;
            }
            catch (Exception e)
            {
                m_dashboard.getDebugPrintInstance().print("ExtractResource: Exception: " + e.Message);
                return false;
            }
        }

        public string getServerURL()
        {
            return m_dashboard.m_server_url;
        }

        /// <summary>
        /// Sends a short HEAD request to url. False when no network is up (error left empty) or the
        /// server cannot be reached (error holds the failure text); an HTTP error status still means
        /// the server answered.
        /// </summary>
        public bool IsConnectionAvailable(string url, ref string error)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                error = "";
                return false;
            }
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "HEAD";
                request.Timeout = m_connection_timeout;
                request.GetResponse().Close();
                return true;
            }
            catch (WebException e)
            {
                if (e.Response != null)
                {
                    e.Response.Close();
                    return true;
                }
                error = e.Message;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            m_dashboard.getDebugPrintInstance().print("IsConnectionAvailable: " + url + ": " + error);
            return false;
        }

        /// <summary>
        /// Shows the page's notice that an application update is waiting.
        /// </summary>
        public void updateOtherNotifications()
        {
            m_dashboard.getJavascriptInstance().toggleLayerJS("UpdateNotification", true);
        }

        /// <summary>
        /// Ends the page's refreshing state once the home page has been drawn.
        /// </summary>
        public void refreshStatusDone()
        {
            m_dashboard.getJavascriptInstance().toggleLayerJS("Refreshing", false);
        }

        public usbConfig getUsbConfig()
        {
            using (StringReader reader = new StringReader(ReadResource(m_usb_config_xml)))
            {
                return (usbConfig)new XmlSerializer(typeof(usbConfig)).Deserialize(reader);
            }
        }

        /// <summary>
        /// True when the selected device's model string is text, blanks around either ignored.
        /// </summary>
        public bool checkModelString(string text)
        {
            if (m_dashboard.m_selected_device < 0 || text == null)
            {
                return false;
            }
            return m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.idInfo.Model_Name.Trim() == text.Trim();
        }

        /// <summary>
        /// The name shown for a model string: the string without its padding blanks.
        /// </summary>
        public string ChangeProductName(string model)
        {
            return model.Trim();
        }
    }
}
