namespace DorsaLia
{
    public class CUsbDrives
    {
        private Dashboard m_dashboard;

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
        }

        /// <summary>
        /// Reads the USB drives from the engine into the dashboard's list and returns their count.
        /// </summary>
        public int getUSBDrives()
        {
            m_dashboard.m_usb_drives_list.Clear();
            int count = m_dashboard.getSanMiddleInstance().GetUSBDriveCount();
            for (int i = 0; i < count; i++)
            {
                m_dashboard.m_usb_drives_list.Add(m_dashboard.getSanMiddleInstance().GetUSBDriveInfo(i));
            }
            return count;
        }
    }
}
