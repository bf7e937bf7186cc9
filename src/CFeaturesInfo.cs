/*
 * Downloads a features carousel page for the dashboard's current culture, puts it into the page
 * and scrolls it on a timer. update stops the timer, builds the URL and starts a thread that
 * checks the connection and begins an asynchronous download. downloadCompleted writes the HTML
 * into learnFeatures, loads the carousel and starts the timer. Each tick then scrolls the carousel
 * through the dashboard's Invoke. init must run before update or reset.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;

namespace DorsaLia
{
    public class CFeaturesInfo
    {
        private Dashboard m_dashboard;
        WebClient m_wc;
        string m_feature_info;
        /// <summary>
        /// Set by update before the download thread starts, then read by that thread.
        /// </summary>
        string m_url;

        string FEATURES_URL = "features/";
        string FEATURE_HTML = "featureinfo.html";
        string CARROUSEL_HTML = "featurecarrousel.html";

        System.Timers.Timer m_carrousel_timer;
        delegate void CarrouselCallback();

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
            // 15000 ms gives one scroll every 15 s, and AutoReset keeps it repeating until it is
            // stopped.
            m_carrousel_timer = new System.Timers.Timer(15000);
            m_carrousel_timer.AutoReset = true;
            m_carrousel_timer.Elapsed += new System.Timers.ElapsedEventHandler(onCarrouselTimerEvent);
        }

        public void update()
        {
            // Scrolling stops while new content loads. If the download fails or comes back empty,
            // the timer stays off.
            m_carrousel_timer.Enabled = false;
            m_carrousel_timer.Stop();
            m_url = m_dashboard.getCodeHelperInstance().getServerURL() + m_dashboard.m_server_folder
                + FEATURES_URL + m_dashboard.getCurrentCulture() + "/"
                + CARROUSEL_HTML;

            // The connection check runs on its own thread, so update returns without waiting for
            // it.
            System.Threading.Thread t = new System.Threading.Thread(() => {downloadStringThread(); });
            t.Start();
        }

        public void reset()
        {
            m_carrousel_timer.Stop();
            // Stop then Start restarts the count, so the next scroll comes a full 15 s after this
            // call.
            m_carrousel_timer.Start();
        }

        private void downloadStringThread()
        {
            string strErrorMessage = "";
            // If the check fails, nothing is downloaded and the filled-in message is not used.
            if (m_dashboard.getCodeHelperInstance().IsConnectionAvailable(m_url, ref strErrorMessage))
            {
                m_wc = new WebClient();
                try
                {
                    m_wc.DownloadStringCompleted += new DownloadStringCompletedEventHandler(downloadCompleted);
                }
                catch (Exception e)
                {
                    m_dashboard.getDebugPrintInstance().print("downloadFile: Exception: " + e.Message);
                }
                try
                {
                    // Errors that happen after the request starts arrive in downloadCompleted
                    // through e.Error, not in this catch.
                    m_wc.DownloadStringAsync(new Uri(m_url));
                }
                catch (WebException e)
                {
                    m_dashboard.getDebugPrintInstance().print("downloadFile: Exception: " + e.Message);
                }
            }
        }

        private void downloadCompleted(Object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Cancelled || e.Error != null)
            {
                if (e.Error != null)
                    m_dashboard.getDebugPrintInstance().print("downloadFile: Exception: " + e.Error.Message);
                return;
            }

            m_feature_info = e.Result;

            if (m_feature_info != String.Empty)
            {
                m_dashboard.getJavascriptInstance().PutInnerJS("learnFeatures", m_feature_info);
                m_dashboard.getJavascriptInstance().featuresLoadCarouselJS();

                m_carrousel_timer.Enabled = true;
                m_carrousel_timer.Start();
            }
        }

        private void onCarrouselTimerEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            // Elapsed is raised on a thread-pool thread, so the scroll goes through the
            // dashboard's Invoke instead of being called directly.
            m_dashboard.Invoke(new CarrouselCallback(CarrouselUpdate));
        }

        private void CarrouselUpdate()
        {
            m_dashboard.getJavascriptInstance().featuresScrollCarouselJS();
        }
    }
}
