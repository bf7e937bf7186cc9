using System;
using System.IO;
using Microsoft.Win32;

namespace DorsaLia
{
    /// <summary>
    /// Reads and writes the program's values under HKCU\Software\NORVENOR\DorsaLia, the RunOnce
    /// entry that starts the program with the system, and the program's folders.
    /// </summary>
    public class CRegHelper
    {
        private const string m_key = @"Software\NORVENOR\DorsaLia";
        private const string m_run_once_key = @"Software\Microsoft\Windows\CurrentVersion\RunOnce";
        private const string m_run_once_value = "DorsaLia";

        private Dashboard m_dashboard;

        /// <summary>
        /// The TRIM worker passes null: it has no window.
        /// </summary>
        public void Init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
        }

        /// <summary>
        /// The folder the program runs from, with a trailing separator.
        /// </summary>
        public string GetInstallDirectory()
        {
            return Path.GetDirectoryName(typeof(CRegHelper).Assembly.Location) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The per-user data folder for downloads and generated files, created when missing, with a
        /// trailing separator.
        /// </summary>
        public string GetOutputDirectory()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NORVENOR", "DorsaLia");
            Directory.CreateDirectory(dir);
            return dir + Path.DirectorySeparatorChar;
        }

        public string GetValueKey(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(m_key))
            {
                object value = (key == null) ? null : key.GetValue(name);
                return (value == null) ? "" : value.ToString();
            }
        }

        public void SetValueKey(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_key))
            {
                key.SetValue(name, value);
            }
        }

        public int GetIntValueKey(string name)
        {
            int value;
            return int.TryParse(GetValueKey(name), out value) ? value : 0;
        }

        public void SetIntValueKey(string name, int value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_key))
            {
                key.SetValue(name, value, RegistryValueKind.DWord);
            }
        }

        public bool GetBoolValueKey(string name)
        {
            return GetIntValueKey(name) != 0;
        }

        public void SetBoolValueKey(string name, bool value)
        {
            SetIntValueKey(name, value ? 1 : 0);
        }

        /// <summary>
        /// The RunOnce value starts the program at the next logon; MINIMIZED makes it start
        /// minimized.
        /// </summary>
        public void CreateRegRunOnceKey(bool minimized)
        {
            string command = "\"" + typeof(CRegHelper).Assembly.Location + "\"" + (minimized ? " MINIMIZED" : "");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_run_once_key))
            {
                key.SetValue(m_run_once_value, command);
            }
        }

        public void DeleteRegRunOnceKey()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_run_once_key))
            {
                key.DeleteValue(m_run_once_value, false);
            }
        }
    }
}
