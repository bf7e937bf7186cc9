using System;

namespace DorsaLia
{
    /// <summary>
    /// Calls the page's functions. Each call runs on the window's thread, since most callers are
    /// worker threads, and is printed through DebugPrint first, so the page's input can be followed
    /// where the browser shows nothing.
    /// </summary>
    public class CJavascript
    {
        private Dashboard m_dashboard;

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
        }

        /// <summary>
        /// Calls the page function of that name with args, unless the window is closed; CLightBox
        /// and CTooltips call the page through here too.
        /// </summary>
        public void invokeJS(string function, params object[] args)
        {
            m_dashboard.getDebugPrintInstance().print(function + "(" + string.Join(", ", args) + ")");
            Action call = () =>
            {
                if (m_dashboard.getBrowser().Document != null)
                {
                    m_dashboard.getBrowser().Document.InvokeScript(function, args);
                }
            };
            if (m_dashboard.InvokeRequired)
            {
                try
                {
                    m_dashboard.BeginInvoke(call);
                }
                catch (InvalidOperationException)
                {
                    // The window is closed, and its page with it: nothing to send.
                }
            }
            else
            {
                call();
            }
        }

        public void PutInnerJS(string id, string html)
        {
            invokeJS("PutInnerJS", id, html);
        }

        public void changeBackgroundColorJS(string id, string colour)
        {
            invokeJS("changeBackgroundColorJS", id, colour);
        }

        public void drawCapacityPieJS(int used, int free, int unallocated, int other)
        {
            invokeJS("drawCapacityPieJS", used, free, unallocated, other);
        }

        public void drawChartBarJS(int slot, int bar, int used, int legend, int type2)
        {
            invokeJS("drawChartBarJS", slot, bar, used, legend, type2);
        }

        public void hideChartBarJS(int slot)
        {
            invokeJS("hideChartBarJS", slot);
        }

        public void hideAllChartBarJS()
        {
            invokeJS("hideAllChartBarJS");
        }

        public void updateProgressBarJS(string id, int percent, int mode = 0)
        {
            invokeJS("updateProgressBarJS", id, percent, mode);
        }

        public void toggleLayerJS(string id, bool show)
        {
            invokeJS("toggleLayerJS", id, show);
        }

        public void setEmailAlertsDefaultJS(string id1, string id2)
        {
            invokeJS("setEmailAlertsDefaultJS", id1, id2);
        }

        public void featuresLoadCarouselJS()
        {
            invokeJS("featuresLoadCarouselJS");
        }

        public void featuresScrollCarouselJS()
        {
            invokeJS("featuresScrollCarouselJS");
        }

        public void partnersLoadCarouselJS()
        {
            invokeJS("partnersLoadCarouselJS");
        }
    }
}
