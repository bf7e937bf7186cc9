/*
 * Minimizes the dashboard after ten minutes on a one-shot timer, except while the performance
 * charts panel is showing. init must run before the other members. Reset and CheckAndReset restart
 * the countdown; Stop and Enabled pause or resume it. The timer fires on a thread-pool thread, so
 * the handler passes the minimize call to the form's UI thread.
 */
using System;
using System.Timers;

namespace DorsaLia
{
    public class CMinimizeWindow
    {
        private Dashboard m_dashboard;
        private Timer m_minimize_timer;

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;

            // 600000 ms is 600 s, ten minutes; AutoReset false makes it fire once per start.
            m_minimize_timer = new System.Timers.Timer(600000);
            m_minimize_timer.AutoReset = false;
            m_minimize_timer.Elapsed += new ElapsedEventHandler(onMinimizedTimerEvent);
        }

        public void Enabled(bool enable)
        {
            m_minimize_timer.Enabled = enable;
        }

        /// <summary>
        /// Stopping before starting makes the full ten minutes count again from now.
        /// </summary>
        public void Reset()
        {
            m_minimize_timer.Stop();
            m_minimize_timer.Start();
        }

        public void CheckAndReset()
        {
            // While the charts are shown the countdown stays stopped; any other panel restarts it.
            if (m_dashboard.getCodeHelperInstance().m_panel_selected == CCodeHelper.mPanelSelect.Performance && m_dashboard.getCodeHelperInstance().m_panel_performance == CCodeHelper.mPanelPerformance.Charts)
            {
                m_minimize_timer.Stop();
            }
            else
            {
                Reset();
            }            
        }

        public void Stop()
        {
            m_minimize_timer.Stop();
        }
        
        private delegate void MinimizeWindowCallback();
        private void MinimizeWindow()
        {
            m_dashboard.MinimizeWindow();
        }

        private void onMinimizedTimerEvent(Object source, ElapsedEventArgs e)
        {
            // Invoke blocks this timer thread until the UI thread has run MinimizeWindow.
            m_dashboard.Invoke(new MinimizeWindowCallback(this.MinimizeWindow));
        }
    }
}
