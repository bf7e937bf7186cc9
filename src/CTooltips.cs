namespace DorsaLia
{
    /// <summary>
    /// Hover tooltips on page elements, and the notes on disabled menu entries.
    /// </summary>
    public class CTooltips
    {
        private Dashboard m_dashboard;

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
        }

        public void createTooltip(string id, string title, string text, int x, int y)
        {
            m_dashboard.getJavascriptInstance().invokeJS("createTooltip", id, title, text, x, y);
        }

        /// <summary>
        /// The volume chart's style of tooltip.
        /// </summary>
        public void createTooltip2(string id, string title, string text, int x, int y)
        {
            m_dashboard.getJavascriptInstance().invokeJS("createTooltip2", id, title, text, x, y);
        }

        public void showDisable(int entry)
        {
            m_dashboard.getJavascriptInstance().invokeJS("showDisable", entry);
        }

        public void hideDisable(int entry)
        {
            m_dashboard.getJavascriptInstance().invokeJS("hideDisable", entry);
        }
    }
}
