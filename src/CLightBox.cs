/*
 * Drives the page's modal box by passing its fields as one flat argument list to page functions
 * through CJavascript.invokeJS, which runs each call on the window's thread. show sends the whole
 * box; setButton sends only the two buttons of a box already open.
 */
namespace DorsaLia
{
    /// <summary>
    /// The page's modal box: a title, a message, up to two buttons and a progress bar.
    /// </summary>
    public class CLightBox
    {
        public struct light_box_button
        {
            public string name;
            public string link;
            public bool disabled;
        }

        public struct light_box_info
        {
            public string title;
            public string message;
            public light_box_button button1;
            public light_box_button button2;
            public bool show_button1;
            public bool show_button2;
            public bool show_progressbar;
        }

        private Dashboard m_dashboard;

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
        }

        public void show(light_box_info info)
        {
            // InvokeScript passes these by position, so their order must match the page function's
            // parameters: title, message, each button's show flag, name, link and disabled flag,
            // then the progress bar flag.
            m_dashboard.getJavascriptInstance().invokeJS("showLightBox", info.title, info.message,
                info.show_button1, info.button1.name, info.button1.link, info.button1.disabled,
                info.show_button2, info.button2.name, info.button2.link, info.button2.disabled,
                info.show_progressbar);
        }

        /// <summary>
        /// Redraws only the buttons of the open box.
        /// </summary>
        public void setButton(light_box_info info)
        {
            // Sends the same eight button values in the same order as show, leaving title, message
            // and progress bar as they are.
            m_dashboard.getJavascriptInstance().invokeJS("setLightBoxButtons",
                info.show_button1, info.button1.name, info.button1.link, info.button1.disabled,
                info.show_button2, info.button2.name, info.button2.link, info.button2.disabled);
        }
    }
}
