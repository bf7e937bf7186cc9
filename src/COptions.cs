/*
 * Keeps the application's start-with-Windows, start-minimized and disk cache policy options, and
 * renders them as an HTML settings panel. init stores the dashboard, reads the flags from the
 * registry through the dashboard's registry helper and rewrites the run-once entry. showMain fills
 * an HTML resource template by placeholder replacement and pushes it into the "SettingsSubPanel"
 * element. The set* methods flip a setting in both the registry and the fields, and most of them
 * then redraw the panel. The cache policy path finds fixed disks through WMI, opens each one, and
 * reads, edits and writes back its cache structures with DeviceIoControl. init must run before any
 * other member, because every method reaches the registry, texts, scripting and debug output
 * through the stored dashboard.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using System.Management;
using System.Runtime.InteropServices;

namespace DorsaLia
{
    public class COptions
    {
        /// <summary>
        /// Host window that supplies the registry helper, localized texts, resources, script
        /// injection, tooltips and debug output; it stays null until init runs.
        /// </summary>
        private Dashboard m_dashboard;

        /// <summary>
        /// Name of the embedded HTML template that showMain loads and fills on every call.
        /// </summary>
        private const string m_resource_html = "settings_options.html";
        /// <summary>
        /// Template for one language entry; buildLanguages fills in the culture code, the display
        /// name, and either "selected" or nothing.
        /// </summary>
        private const string m_language_item = "<option value=\"<NUMBER/>\" <SELECTED/> ><NAME/></option>";
        /// <summary>
        /// Registry value names read and written through the registry helper; the start-minimized
        /// name is public, so code outside this class can use the same value.
        /// </summary>
        private const string m_reg_start_with_windows = "StartWithWindows";
        private const string m_reg_cache_policy = "IsCachePolicy";
        public const string m_reg_start_minimized = "StartMinimized";

        /// <summary>
        /// In-memory mirrors of the registry flags; showMain draws the panel from these fields and
        /// does not read the registry again.
        /// </summary>
        private bool m_is_cache_policy;
        private bool m_is_start_windows;
        private bool m_is_minimized;

        /// <summary>
        /// Stores the dashboard and loads the flags. Start-minimized takes priority over
        /// start-with-Windows: when it is set, both fields become true and the run-once entry is
        /// rewritten with true. Otherwise, a set start-with-Windows value rewrites the entry with
        /// false. When neither value is set, both fields keep their default of false and the
        /// run-once entry is left alone.
        /// </summary>
        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
            // The cache policy flag is only loaded into the field here; the run-once logic below
            // does not depend on it.
            m_is_cache_policy = m_dashboard.getRegHelperInstance().GetBoolValueKey(m_reg_cache_policy);


            if (m_dashboard.getRegHelperInstance().GetBoolValueKey(m_reg_start_minimized) == true)
            {
                m_dashboard.getRegHelperInstance().CreateRegRunOnceKey(true);
                m_is_minimized = true;
                m_is_start_windows = true;
            }
            else if (m_dashboard.getRegHelperInstance().GetBoolValueKey(m_reg_start_with_windows) == true)
            {
                m_dashboard.getRegHelperInstance().CreateRegRunOnceKey(false);
                m_is_start_windows = true;
                m_is_minimized = false;
            }
        }
        /// <summary>
        /// Returns the in-memory flag as last set by init or setStartWithWindows, without reading
        /// the registry.
        /// </summary>
        public bool isStartWithWindows()
        {
            return m_is_start_windows;
        }

        #region Options Panel

        /// <summary>
        /// Builds the options panel from the template, replaces the "SettingsSubPanel" content with
        /// it, and then attaches the start-with-Windows tooltip. Each call reloads the resource
        /// text, so repeated calls start from clean placeholders instead of stacking replacements.
        /// </summary>
        public void showMain()
        {
            string strBody = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);

            //set texts
            strBody = strBody.Replace("<START_WINDOWS_TITLE/>", m_dashboard.getText("options_start_with_windows"));
            strBody = strBody.Replace("<START_MINIMIZED_TITLE/>", m_dashboard.getText("options_start_minimized_windows"));
            strBody = strBody.Replace("<WRITE_CACHE_TITLE/>", m_dashboard.getText("options_enable_cache_policy"));
            strBody = strBody.Replace("<SELECT_LANGUAGE_TITLE/>", m_dashboard.getText("options_select_language"));
                        
            // The checkbox click calls back into the host through the page's external object.
            strBody = strBody.Replace("<ON_CLICK_START_WINDOWS/>", "javascript:external.NavStartWithWindows();");

            // Start-minimized only applies together with start-with-Windows. When
            // start-with-Windows is on, the minimized control is enabled by clearing the DISABLED
            // placeholder.
            if (m_is_start_windows == true)
            {
                strBody = strBody.Replace("<START_WINDOWS_VALUE/>", "checked");
                strBody = strBody.Replace("<DISABLED/>", "");
            }
            else
            {
                // When start-with-Windows is off, the minimized control is rendered disabled and
                // the in-memory minimized flag is cleared; the registry value itself is not
                // touched here.
                strBody = strBody.Replace("<START_WINDOWS_VALUE/>", "");
                strBody = strBody.Replace("<DISABLED/>", "disabled");
                m_is_minimized = false;
            }

            strBody = strBody.Replace("<ON_CLICK_MINIMIZED/>", "javascript:external.NavStartMinimized();");
 
            if (m_is_minimized == true)
            {
                strBody = strBody.Replace("<MINIMIZED_WINDOWS_VALUE/>", "checked");
            }
            else
            {
                strBody = strBody.Replace("<MINIMIZED_WINDOWS_VALUE/>", "");
            }

            // Marks the option that matches the dashboard's current culture name as selected.
            strBody = strBody.Replace("<SELECT_LANGUAGE/>", buildLanguages(m_dashboard.getCurrentCulture()));
            
            m_dashboard.getJavascriptInstance().PutInnerJS("SettingsSubPanel", strBody);

            // The tooltip uses the title and body texts shown, with the fixed offsets 20 and -24
            // passed to the tooltip helper.
            m_dashboard.getTooltipsInstance().createTooltip("StartWindowsTip", m_dashboard.getText("tooltip_options_start_with_windows_title"), m_dashboard.getText("tooltip_options_start_with_windows"), 20, -24);
        }


        /// <summary>
        /// Returns the concatenated option tags for a fixed list of 17 languages, in the order
        /// written here. Each entry starts from a fresh copy of the template, so one entry's
        /// replacements never leak into the next. String.Compare is case-sensitive here: "en-US"
        /// selects English, while "en-us", an unlisted code or null selects nothing, and the
        /// browser then shows the first option, Čeština.
        /// </summary>
        private string buildLanguages(string strSelected)
        {
            String strBuffer = m_language_item;
            strBuffer = strBuffer.Replace("<NUMBER/>", "cs-CZ");
            strBuffer = strBuffer.Replace("<NAME/>", "Čeština");
            if (String.Compare(strSelected, "cs-CZ") == 0)
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "selected");
            }
            else
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "");
            }
            
            // The first entry starts the result string; every later entry is appended after it.
            string strResults = strBuffer;
            
            strBuffer = m_language_item;
            strBuffer = strBuffer.Replace("<NUMBER/>", "da-DK");
            strBuffer = strBuffer.Replace("<NAME/>", "Dansk");
            if (String.Compare(strSelected, "da-DK") == 0)
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "selected");
            }
            else
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "");
            }
            strResults += strBuffer;

            strBuffer = m_language_item;
            strBuffer = strBuffer.Replace("<NUMBER/>", "nl-NL");
            strBuffer = strBuffer.Replace("<NAME/>", "Nederlands");
            if (String.Compare(strSelected, "nl-NL") == 0)
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "selected");
            }
            else
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "");
            }
            strResults += strBuffer;

            strBuffer = m_language_item;
            strBuffer = strBuffer.Replace("<NUMBER/>", "en-US");
            strBuffer = strBuffer.Replace("<NAME/>", "English");
            if (String.Compare(strSelected, "en-US") == 0)
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "selected");
            }
            else
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "");
            }
            strResults += strBuffer;

            strBuffer = m_language_item;
            strBuffer = strBuffer.Replace("<NUMBER/>", "fr-FR");
            strBuffer = strBuffer.Replace("<NAME/>", "Français");
            if (String.Compare(strSelected, "fr-FR") == 0)
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "selected");
            }
            else
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "");
            }
            strResults += strBuffer;

            strBuffer = m_language_item;
            strBuffer = strBuffer.Replace("<NUMBER/>", "de-DE");
            strBuffer = strBuffer.Replace("<NAME/>", "Deutsch");
            if (String.Compare(strSelected, "de-DE") == 0)
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "selected");
            }
            else
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "");
            }
            strResults += strBuffer;

            strBuffer = m_language_item;
            strBuffer = strBuffer.Replace("<NUMBER/>", "it-IT");
            strBuffer = strBuffer.Replace("<NAME/>", "Italiano");
            if (String.Compare(strSelected, "it-IT") == 0)
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "selected");
            }
            else
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "");
            }
            strResults += strBuffer;

            strBuffer = m_language_item;
            strBuffer = strBuffer.Replace("<NUMBER/>", "ja-JP");
            strBuffer = strBuffer.Replace("<NAME/>", "日本語");
            if (String.Compare(strSelected, "ja-JP") == 0)
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "selected");
            }
            else
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "");
            }
            strResults += strBuffer;

            strBuffer = m_language_item;
            strBuffer = strBuffer.Replace("<NUMBER/>", "ko-KR");
            strBuffer = strBuffer.Replace("<NAME/>", "한국어");
            if (String.Compare(strSelected, "ko-KR") == 0)
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "selected");
            }
            else
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "");
            }
            strResults += strBuffer;

            strBuffer = m_language_item;
            strBuffer = strBuffer.Replace("<NUMBER/>", "pl-PL");
            strBuffer = strBuffer.Replace("<NAME/>", "Polski");
            if (String.Compare(strSelected, "pl-PL") == 0)
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "selected");
            }
            else
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "");
            }
            strResults += strBuffer;

            strBuffer = m_language_item;
            strBuffer = strBuffer.Replace("<NUMBER/>", "pt-PT");
            strBuffer = strBuffer.Replace("<NAME/>", "Português");
            if (String.Compare(strSelected, "pt-PT") == 0)
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "selected");
            }
            else
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "");
            }
            strResults += strBuffer;

            strBuffer = m_language_item;
            strBuffer = strBuffer.Replace("<NUMBER/>", "ru-RU");
            strBuffer = strBuffer.Replace("<NAME/>", "Pусский");
            if (String.Compare(strSelected, "ru-RU") == 0)
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "selected");
            }
            else
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "");
            }
            strResults += strBuffer;

            strBuffer = m_language_item;
            // The two Chinese entries use the codes zh-CHS and zh-CHT, so the current culture must
            // be reported in exactly these forms for either one to be marked.
            strBuffer = strBuffer.Replace("<NUMBER/>", "zh-CHS");
            strBuffer = strBuffer.Replace("<NAME/>", "简体中文");
            if (String.Compare(strSelected, "zh-CHS") == 0)
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "selected");
            }
            else
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "");
            }
            strResults += strBuffer;

            strBuffer = m_language_item;
            strBuffer = strBuffer.Replace("<NUMBER/>", "es-ES");
            strBuffer = strBuffer.Replace("<NAME/>", "Español");
            if (String.Compare(strSelected, "es-ES") == 0)
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "selected");
            }
            else
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "");
            }
            strResults += strBuffer;

            strBuffer = m_language_item;
            strBuffer = strBuffer.Replace("<NUMBER/>", "sv-SE");
            strBuffer = strBuffer.Replace("<NAME/>", "Svenskt");
            if (String.Compare(strSelected, "sv-SE") == 0)
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "selected");
            }
            else
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "");
            }
            strResults += strBuffer;

            strBuffer = m_language_item;
            strBuffer = strBuffer.Replace("<NUMBER/>", "zh-CHT");
            strBuffer = strBuffer.Replace("<NAME/>", "繁體中文");
            if (String.Compare(strSelected, "zh-CHT") == 0)
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "selected");
            }
            else
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "");
            }
            strResults += strBuffer;

            strBuffer = m_language_item;
            strBuffer = strBuffer.Replace("<NUMBER/>", "tr-TR");
            strBuffer = strBuffer.Replace("<NAME/>", "Türkçe");
            if (String.Compare(strSelected, "tr-TR") == 0)
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "selected");
            }
            else
            {
                strBuffer = strBuffer.Replace("<SELECTED/>", "");
            }
            strResults += strBuffer;

            return strResults;
        }

        /// <summary>
        /// Toggles start-with-Windows based on the stored registry value rather than the field, so
        /// the toggle follows whatever the registry holds. When the stored value is true, it
        /// deletes the run-once entry and clears both the start and minimized values. Otherwise, it
        /// creates a non-minimized run-once entry and stores true. The panel is then redrawn, so
        /// the minimized checkbox's enabled state follows the new value.
        /// </summary>
        public void setStartWithWindows()
        {    
            m_is_start_windows =  m_dashboard.getRegHelperInstance().GetBoolValueKey(m_reg_start_with_windows);

            if (m_is_start_windows == true)
            {
                m_dashboard.getRegHelperInstance().DeleteRegRunOnceKey();
                m_dashboard.getRegHelperInstance().SetBoolValueKey(m_reg_start_with_windows, false);
                // Turning start-with-Windows off also clears start-minimized in both the registry
                // and the field, keeping the rule that minimized needs start-with-Windows.
                m_dashboard.getRegHelperInstance().SetBoolValueKey(m_reg_start_minimized, false);
                m_is_start_windows = false;
                m_is_minimized = false;
            }
            else
            {
                m_dashboard.getRegHelperInstance().CreateRegRunOnceKey(false);
                m_dashboard.getRegHelperInstance().SetBoolValueKey(m_reg_start_with_windows, true);
                m_is_start_windows = true;
            }

            showMain();
        }

        /// <summary>
        /// Toggles start-minimized from the stored registry value. It switches off only when
        /// start-with-Windows is on and minimized is stored as true; in that case it rewrites the
        /// run-once entry as non-minimized. In every other case, it stores true and writes a
        /// minimized run-once entry. Unlike setStartWithWindows, this method does not redraw the
        /// panel.
        /// </summary>
        public void setStartMinimized()
        {
            m_is_minimized = m_dashboard.getRegHelperInstance().GetBoolValueKey(m_reg_start_minimized);

            if ((m_is_start_windows == true) && (m_is_minimized == true))
            {
                m_dashboard.getRegHelperInstance().SetBoolValueKey(m_reg_start_minimized, false);
                m_dashboard.getRegHelperInstance().CreateRegRunOnceKey(false);
                m_is_minimized = false;
            }
            else
            {
                m_dashboard.getRegHelperInstance().SetBoolValueKey(m_reg_start_minimized, true);
                m_dashboard.getRegHelperInstance().CreateRegRunOnceKey(true);
                m_is_minimized = true;
            }

            
        }
       


        /// <summary>
        /// Policy 0 only clears the power-protected flag on the disks. Any other value first
        /// enables write caching and, only if at least one disk accepted that, then sets the
        /// power-protected flag. The panel is redrawn only when every step taken returns true, so a
        /// failure leaves the old panel on screen.
        /// </summary>
        public void setCachePolicy(int policy)
        {
            if (policy == 0)
            {
                if (setWriteCacheBufferFlushing(false) == true)
                {
                    showMain();
                }           
            }
            else
            {
                if (setWriteCaching(true) == true)
                {
                    if (setWriteCacheBufferFlushing(true) == true)
                    {
                        showMain();
                    }
                }
               
            }
        }

        /// <summary>
        /// P/Invoke declarations for opening a disk device, sending it I/O control requests and
        /// closing the handle; SetLastError lets the callers read the failure code with
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        public static extern IntPtr CreateFile(
                string FileName,                       // file name
                uint DesiredAccess,                    // access mode
                uint ShareMode,                        // share mode
                IntPtr SecurityAttributes,              // Security Attr
                uint CreationDisposition,               // how to create
                uint FlagsAndAttributes,                // file attributes
                IntPtr hTemplate                        // handle to template file
                );

        [DllImport("KERNEL32", SetLastError = true)]
        public static extern bool DeviceIoControl(
            IntPtr hDevice,                 // handle to device
            uint IoControlCode,             // operation flag
            IntPtr lpInBuffer,          // input buffer
            uint InBufferSize,          // size of input buffer
            IntPtr lpOutBuffer,             // output buffer
            uint nOutBufferSize,            // size of output buffer
            ref uint lpBytesReturned,       // byte count
            IntPtr lpOverlapped             // overlapped information
            );

        [DllImport("KERNEL32", SetLastError = true)]
        public static extern int CloseHandle(
              IntPtr hObject                   // handle to object
              );

        /// <summary>
        /// Managed values for the state field carried in DiskCacheSetting.
        /// </summary>
        public enum DiskCacheState
        {
            Normal = 0,
            WriteThroughNotSupported = 1,
            ModifyUnsuccessful = 2
        }

        /// <summary>
        /// Managed image of the structure exchanged with the get and set cache-setting requests;
        /// sequential layout keeps the field order for PtrToStructure and StructureToPtr.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DiskCacheSetting
        {
            public int Version;
            public DiskCacheState State;
            /// <summary>
            /// Marshalled as a single byte, so the flag matches a one-byte native field instead of
            /// the default four-byte boolean.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            public bool IsPowerProtected;

            /// <summary>
            /// Computed once, when the type is first used.
            /// </summary>
            public static readonly int SizeOf = Marshal.SizeOf(typeof(DiskCacheSetting));
        }

        /// <summary>
        /// Managed image of the structure read and written by the get and set cache-information
        /// requests; the byte flags hold 0 for off and 1 for on.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DISK_CACHE_INFORMATION
        {
            public byte ParametersSavable;
            public byte ReadCacheEnabled;
            public byte WriteCacheEnabled;
            public int ReadRetentionPriority;
            public int WriteRetentionPriority;
            public short DisablePrefetchTransferLength;
            public byte PrefetchScalar;
            /// <summary>
            /// The native union that follows: ScalarPrefetch's Minimum, Maximum and MaximumBlocks,
            /// whose first two words BlockPrefetch shares.
            /// </summary>
            public short PrefetchMinimum;
            public short PrefetchMaximum;
            public short PrefetchMaximumBlocks;
        }

        /// <summary>
        /// I/O control codes passed to DeviceIoControl by the two cache methods below.
        /// </summary>
        private const Int32 IOCTL_DISK_GET_CACHE_SETTING = 0x740E0;
        private const Int32 IOCTL_DISK_SET_CACHE_SETTING = 0x7C0E4;

        private const Int32 IOCTL_DISK_SET_CACHE_INFORMATION = 0x7C0D8;
        private const Int32 IOCTL_DISK_GET_CACHE_INFORMATION = 0x740D4;
        /// <summary>
        /// The failure value returned by CreateFile, compared as a pointer-sized -1.
        /// </summary>
        private const Int32 INVALID_HANDLE_VALUE= -1;

        /// <summary>Sets the power-protected flag of the write cache on fixed disks.</summary>
        /// <param name="bValue">value = false/true</param>
        private bool setWriteCacheBufferFlushing(bool bValue)
        {
            // The unmanaged buffers are declared outside the loop, so the finally block can free a
            // get buffer left over when an exception interrupts a disk.
            IntPtr sptrGetCacheOutBuffer = IntPtr.Zero;
            IntPtr sptrSetCacheInBuffer = IntPtr.Zero;
            bool bSuccess;
            IntPtr devHandle = IntPtr.Zero;
            string strDeviceID;
            string strPNPDeviceID;
            int indexOf = 0;

            try
            {
                //Find all disk drives on this system.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive WHERE MediaType='Fixed hard disk media'");
                foreach (ManagementObject drive in searcher.Get())
                {
                    strDeviceID = drive["DeviceID"].ToString();
                    strPNPDeviceID = drive["PNPDeviceID"].ToString();
                    // Keeps the part between the first and second backslash; for example, "A\B\C"
                    // gives "B". With fewer than two backslashes, Substring throws and the catch
                    // makes the whole call return false.
                    indexOf = strPNPDeviceID.IndexOf("\\");
                    strPNPDeviceID = strPNPDeviceID.Substring(indexOf + 1);
                    indexOf = strPNPDeviceID.IndexOf("\\");
                    strPNPDeviceID = strPNPDeviceID.Substring(0, indexOf);

                    // Opens the drive through its WMI DeviceID path, using fixed access, share,
                    // creation and attribute arguments.
                    devHandle = CreateFile(strDeviceID, 3, 7, IntPtr.Zero, 3, 0x80, IntPtr.Zero);
                    
                    // A drive that cannot be opened is only logged, and the loop continues with
                    // the next drive.
                    if (devHandle == new IntPtr(INVALID_HANDLE_VALUE))
                    {
                        m_dashboard.getDebugPrintInstance().print("setWriteCacheBufferFlushing: Cannot open driver handle");
                    }
                    else
                    {
                        uint nGetCacheOutBytes;  // size of the output buffer
                        uint nSetCacheInBytes;  // size of the input buffer
                        uint bytesReturned = 0;      // number of bytes returned
                        IntPtr overlapped = IntPtr.Zero;    // OVERLAPPED structure
                        DiskCacheSetting dcs = new DiskCacheSetting();


                        // The get request receives a 1000-byte buffer, larger than the structure,
                        // and bytesReturned records how many bytes the driver filled.
                        nGetCacheOutBytes = 1000;  // size of the output buffer
                        sptrGetCacheOutBuffer = Marshal.AllocHGlobal((int)nGetCacheOutBytes);

                        bSuccess = DeviceIoControl(devHandle, IOCTL_DISK_GET_CACHE_SETTING, IntPtr.Zero, 0, sptrGetCacheOutBuffer, nGetCacheOutBytes,
                                                        ref bytesReturned, overlapped);
                        if(bSuccess == true)
                        {
                            
                            // Read-modify-write: the current setting is copied out, only
                            // IsPowerProtected changes, and Version and State go back exactly as
                            // they were read.
                            dcs = (DiskCacheSetting)Marshal.PtrToStructure(sptrGetCacheOutBuffer, typeof(DiskCacheSetting));
                            dcs.IsPowerProtected = bValue;

                            sptrSetCacheInBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(dcs));
                            Marshal.StructureToPtr(dcs, sptrSetCacheInBuffer, true);

                            // The set request sends as many bytes as the get request returned, not
                            // the size of the allocation.
                            nSetCacheInBytes = bytesReturned;
                            bSuccess = DeviceIoControl(devHandle, IOCTL_DISK_SET_CACHE_SETTING, sptrSetCacheInBuffer, nSetCacheInBytes, IntPtr.Zero, 0,
                                                            ref bytesReturned, overlapped);
                        
                            if (bSuccess == true)
                            {
                                if (sptrGetCacheOutBuffer != IntPtr.Zero)
                                {
                                    // Freed here on success; the failure branches below free
                                    // them too, before the next disk.
                                    Marshal.FreeHGlobal(sptrGetCacheOutBuffer);
                                    sptrGetCacheOutBuffer = IntPtr.Zero;
                                }   
                            
                                if (sptrSetCacheInBuffer != IntPtr.Zero)
                                {
                                    Marshal.FreeHGlobal(sptrSetCacheInBuffer);
                                    sptrSetCacheInBuffer = IntPtr.Zero;
                                }
                            }
                            else
                            {
                                int err = Marshal.GetLastWin32Error();
                                m_dashboard.getDebugPrintInstance().print("setWriteCacheBufferFlushing DeviceIOControl exception: " + err);
                                Marshal.FreeHGlobal(sptrGetCacheOutBuffer);
                                sptrGetCacheOutBuffer = IntPtr.Zero;
                                Marshal.FreeHGlobal(sptrSetCacheInBuffer);
                                sptrSetCacheInBuffer = IntPtr.Zero;
                            }
                        }
                        else
                        {
                            int err = Marshal.GetLastWin32Error();
                            m_dashboard.getDebugPrintInstance().print("setWriteCacheBufferFlushing exception: " + err);
                            Marshal.FreeHGlobal(sptrGetCacheOutBuffer);
                            sptrGetCacheOutBuffer = IntPtr.Zero;
                        }
                    }

                    // The handle is closed for every drive, whichever branch ran.
                    CloseHandle(devHandle);
                }
            }
            catch (Exception ex)
            {
                m_dashboard.getDebugPrintInstance().print("setWriteCacheBufferFlushing exception: " + ex.Message);
                return false;
            }
            finally
            {
                // On the normal paths the buffer has already been freed and zeroed, so this only
                // frees a buffer left behind by an exception.
                if (sptrGetCacheOutBuffer != System.IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(sptrGetCacheOutBuffer);
                }
            }

            // Per-disk failures are only logged. Once the loop finishes, the value is stored in
            // the registry and the field, and true is returned, even if no disk changed.
            m_dashboard.getRegHelperInstance().SetBoolValueKey(m_reg_cache_policy, bValue);
            m_is_cache_policy = bValue;
            return true;
        }

        /// <summary>Disables/Enables write caching on volumes/disks which are not removable.</summary>
        /// <param name="bValue">value = false/true</param>
        /// <returns>false when no disk took the setting</returns>
        private bool setWriteCaching(bool bValue)
        {
            IntPtr sptrGetCacheOutBuffer = IntPtr.Zero;
            IntPtr sptrSetCacheInBuffer = IntPtr.Zero;
            bool bSuccess;
            // Becomes true as soon as any disk accepts the set request, and is the method's return
            // value.
            bool bCacheSet = false;
            IntPtr devHandle = IntPtr.Zero;
            
            try
            {
                string strDeviceID;

                //Find all disk drives on this system.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive WHERE MediaType='Fixed hard disk media'");
                foreach (ManagementObject drive in searcher.Get())
                {
                    strDeviceID = drive["DeviceID"].ToString();

                    //Get a handle to the drive to query.
                    devHandle = CreateFile(strDeviceID, 3, 7, IntPtr.Zero, 3, 0x80, IntPtr.Zero);    
                    
                    if (devHandle == new IntPtr(INVALID_HANDLE_VALUE))
                    {
                        
                        m_dashboard.getDebugPrintInstance().print("setWriteCaching exception: Cannot open driver handle");
                    }
                    else
                    {
                        uint nGetCacheOutBytes;  // size of the output buffer
                        uint nSetCacheInBytes;  // size of the input buffer
                        uint bytesReturned = 0;      // number of bytes returned
                        IntPtr overlapped = IntPtr.Zero;    // OVERLAPPED structure
                        // Starts as an empty structure and is overwritten by the copy read from
                        // the driver before any field is changed.
                        DISK_CACHE_INFORMATION dcs = new DISK_CACHE_INFORMATION();

                        //
                        // Get the current cache settings
                        //

                        nGetCacheOutBytes = 1000;  // size of the output buffer
                        sptrGetCacheOutBuffer = Marshal.AllocHGlobal((int)nGetCacheOutBytes);

                        bSuccess = DeviceIoControl(devHandle, IOCTL_DISK_GET_CACHE_INFORMATION, IntPtr.Zero, 0, sptrGetCacheOutBuffer, nGetCacheOutBytes, ref bytesReturned, overlapped);
                        if (bSuccess == true)
                        {
                            //
                            // Convert the returned buffer into a struct, modify it
                            // then put back the structure buffer for the set request
                            //

                            dcs = (DISK_CACHE_INFORMATION)Marshal.PtrToStructure(sptrGetCacheOutBuffer, typeof(DISK_CACHE_INFORMATION));

                            // Only WriteCacheEnabled follows bValue: 1 for true, 0 for false.
                            if (bValue == true)
                            {
                                dcs.WriteCacheEnabled = 1;
                            }
                            else
                            {
                                dcs.WriteCacheEnabled = 0;
                            }

                            // Read caching is always switched on and DisablePrefetchTransferLength
                            // is always set to 1, whatever the previous values were.
                            dcs.ReadCacheEnabled = 1;
                            dcs.DisablePrefetchTransferLength = 1;

                            //
                            // Set the new cache information for this request
                            //

                            sptrSetCacheInBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(dcs));

                            Marshal.StructureToPtr(dcs, sptrSetCacheInBuffer, true);
                            // As in the power-protected path, the set request sends the
                            // bytesReturned count from the get request.
                            nSetCacheInBytes = bytesReturned;

                            bSuccess = DeviceIoControl(devHandle, IOCTL_DISK_SET_CACHE_INFORMATION, sptrSetCacheInBuffer, nSetCacheInBytes, IntPtr.Zero, 0, ref bytesReturned, overlapped);

                            if (bSuccess == true)
                            {
                                // One successful disk is enough for the method to report success,
                                // even if other disks fail.
                                bCacheSet = true;
                                if (sptrGetCacheOutBuffer != IntPtr.Zero)
                            {
                                Marshal.FreeHGlobal(sptrGetCacheOutBuffer);
                                sptrGetCacheOutBuffer = IntPtr.Zero;
                            }

                            if (sptrSetCacheInBuffer != IntPtr.Zero)
                            {
                                Marshal.FreeHGlobal(sptrSetCacheInBuffer);
                                sptrSetCacheInBuffer = IntPtr.Zero;
                            }
                               
                            }
                            else
                            {
                                int err = Marshal.GetLastWin32Error();
                                m_dashboard.getDebugPrintInstance().print("setWriteCaching exception: DeviceIOControl failed " + err);
                                Marshal.FreeHGlobal(sptrGetCacheOutBuffer);
                                sptrGetCacheOutBuffer = IntPtr.Zero;
                                Marshal.FreeHGlobal(sptrSetCacheInBuffer);
                                sptrSetCacheInBuffer = IntPtr.Zero;
                            }
                        }
                        else
                        {
                            int err = Marshal.GetLastWin32Error();
                            m_dashboard.getDebugPrintInstance().print("setWriteCaching exception: DeviceIOControl failed " + err);
                            Marshal.FreeHGlobal(sptrGetCacheOutBuffer);
                            sptrGetCacheOutBuffer = IntPtr.Zero;
                        }
                    }

                    CloseHandle(devHandle);
                }
            }
            catch (Exception ex)
            {
                m_dashboard.getDebugPrintInstance().print("setWriteCaching exception: " + ex.Message);
                // An exception stops the loop and returns false, even if earlier disks already
                // took the new setting.
                return false;
            }
            finally
            {
                if (sptrGetCacheOutBuffer != System.IntPtr.Zero)
                {
                   Marshal.FreeHGlobal(sptrGetCacheOutBuffer);
                }
            }

            // False when no drive matched, none could be opened, or every request failed.
            return bCacheSet;
        }
        #endregion

    }
}
