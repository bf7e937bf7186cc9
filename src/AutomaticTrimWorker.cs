/*
 * Runs a one-off TRIM of the volumes on one disk, chosen by model and serial number, on a
 * background thread. The constructor writes a header into an in-memory log, finds the install
 * directory through CRegHelper, adds it to the DLL search path and opens the native middle layer,
 * and only then starts the worker thread. The worker scans devices through SanMiddle, collects the
 * drive names of the matching disk's volumes and runs Defrag.exe on them. It then stamps the run
 * time in the registry, appends the log to trimLog.txt beside the executable and calls
 * Application.Exit. Wait lets a caller block until that thread has ended.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace DorsaLia
{
    class AutomaticTrimWorker
    {
        /// <summary>
        /// Collects every line of this run's log; it reaches the file in one append, either when
        /// the engine fails to open or at the end of the worker.
        /// </summary>
        System.Text.StringBuilder trimLog;
        private string model;
        private string serial;
        /// <summary>
        /// Result of GetSystemInformation; zero is the only value that lets the trim run.
        /// </summary>
        int m_ret = 0;
        /// <summary>
        /// Stays null when the constructor returns early, which is how Wait knows there is nothing
        /// to join.
        /// </summary>
        Thread m_thread;

        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)] 
        private static extern bool SetDllDirectory(string lpPathName);

        /// <summary>
        /// Prefix of the registry value name; the device's serial number is appended to it, giving
        /// one last-run value per disk.
        /// </summary>
        private const string m_auto_trim_last_run = "ATLR_";
	    private CRegHelper m_regHelper;
        private const string m_company = "NORVENOR";
        private const string m_server_url = "http://dashboard-downloads.example/"; 

        public AutomaticTrimWorker(string model, string serial)
        {
            trimLog = new System.Text.StringBuilder();
            trimLog.AppendLine();
            trimLog.AppendLine("---------------------------------");
            trimLog.AppendLine(DateTime.Today.ToLongDateString());
            trimLog.AppendLine(DateTime.Now.ToLongTimeString());
            trimLog.Append("model :").Append(model).Append(" , serial : ").AppendLine(serial);

            // The header is appended before this check, but this return and the next one write
            // nothing to trimLog.txt and start no thread.
            if (model == null || serial == null)
            {
                return;
            }
            this.model = model;
            this.serial = serial;
            m_regHelper = new CRegHelper();
            m_regHelper.Init(null);
            string dir = m_regHelper.GetInstallDirectory();
            if (string.IsNullOrEmpty(dir))
            {
                return;
            }
            // SetDllDirectory adds the install directory to the process's DLL search path, which
            // the native calls that follow depend on to resolve their libraries.
            SetDllDirectory(dir);
            int ret = NativeMethods.OpenMiddelLayer(dir, m_server_url, m_company);
            // Any nonzero result counts as failure; no worker will run, so the log is written here
            // instead.
            if (ret != 0)
            {
                trimLog.AppendLine("Failed to load the engine.dll.");
                File.AppendAllText(Path.Combine(System.Windows.Forms.Application.StartupPath, "trimLog.txt"), trimLog.ToString());
                return;
            }

            // A new thread is a foreground thread by default, so the process stays alive until the
            // work has ended.
            m_thread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                automaticTrimWorker_DoWork();
            }));
            m_thread.Start();
        }

        /// <summary>
        /// Returns once the work has ended, at once when the constructor returned early.
        /// </summary>
        public void Wait()
        {
            if (m_thread != null)
            {
                m_thread.Join();
            }
        }

        private void automaticTrimWorker_DoWork()
        {
            string drivesToTrim = "";
            string filename = "Defrag.exe";

            // Declared outside the loop so that, after the break, it still holds the matched
            // device, whose serial number names the registry value later.
            NativeMethods.device_list dev = new NativeMethods.device_list();
             try
             {
		         trimLog.AppendLine("start");
                 bool foundDrives = false;
                 SanMiddle san = new SanMiddle();
                 int num_dev = san.Scan();
                 if (num_dev > 0)
                 {
                     for (int i = 0; i < num_dev; i++)
                     {
                         dev = san.GetDeviceInfo(i);
                         // Only a supported device with an exact model and serial match is used;
                         // if selecting it fails, the scan goes on to later devices, and either
                         // break ends it at the first matching disk that could be selected.
                         if (dev.supported == 1 && model.Equals(dev.idInfo.Model_Name) && serial.Equals(dev.idInfo.Serial_Num))
                         {
                             int ret = NativeMethods.SelectDevicebyDriveNum(dev.devType, dev.portId);
                             if (ret >= 0)
                             {
                                 NativeMethods.DiskInfo disk = new NativeMethods.DiskInfo();
                                 // A zero result means success. Example: two volumes named C: and
                                 // D: give "C: D: ", and once the switches are added the argument
                                 // line is "C: D:  -O -H".
                                 if (san.GetDiskInfo(ref disk) == 0 && disk.VolumeCount > 0)
                                 {
                                     for (int j = 0; j < disk.VolumeCount; j++)
                                     {
                                         drivesToTrim = drivesToTrim + disk.VolumeInfos[j].driveName + " ";
                                     }
                                     foundDrives = true;
                                     trimLog.AppendLine("Device found!");
                                     trimLog.AppendLine("Drives " + drivesToTrim);
                                     // -O asks Defrag for the optimization suited to each media
                                     // type, and -H runs it at normal priority.
                                     drivesToTrim = drivesToTrim + " -O -H";
                                     break;
                                 }
                                 else
                                 {
                                     // This branch covers both a failed disk query and a disk with
                                     // no volumes; foundDrives stays false, so "drive was not
                                     // found." is logged as well.
                                     trimLog.AppendLine("Device found, but no drives to TRIM.");
                                     break;
                                 }
                             }
                         }
                     }
                 }

                if (foundDrives)
                {
                    NativeMethods.SysInfo sysInfo = new NativeMethods.SysInfo();
                    
                    m_ret = san.GetSystemInformation(ref sysInfo);
                    // When system information cannot be read, no trim runs, no time is stored and
                    // nothing about it is logged.
                    if (m_ret == 0)
                    {
                        if (sysInfo.m_bIs64Bit == 1)
                        {
                            // A 32-bit process on a 64-bit system is redirected away from the
                            // 64-bit System32; the Sysnative alias reaches the 64-bit Defrag.exe
                            // instead.
                            filename = Environment.ExpandEnvironmentVariables("%WINDIR%\\Sysnative") + "\\Defrag.exe";
                        }
                        if (LaunchExternalProcess(filename, drivesToTrim, true, true))
                        {
                            trimLog.AppendLine("trim completed successfuly.");
                        }

                        // The time is stored whether or not Defrag exited with 0, as long as the
                        // system information was read.
                        m_regHelper.SetValueKey(m_auto_trim_last_run + dev.idInfo.Serial_Num, DateTime.Now.ToString());
                    }
                }
                else
				{
					trimLog.AppendLine("drive was not found.");
				}
                
		        File.AppendAllText(Path.Combine(System.Windows.Forms.Application.StartupPath, "trimLog.txt"),trimLog.ToString());
                // Both the normal path and the failing path end the application from this worker
                // thread once the log has been written.
                System.Windows.Forms.Application.Exit();
             }
             catch (Exception ex)
             {
                 // Any exception from the scan, the launch, the registry write or the log write
                 // ends up here.
                 trimLog.AppendLine("trim failed.");
                 trimLog.AppendLine(ex.Message);
                 try
                 {
			         File.AppendAllText(Path.Combine(System.Windows.Forms.Application.StartupPath, "trimLog.txt"),trimLog.ToString());
                 }
                 catch (Exception)
                 {
                     // The log itself cannot be written: there is nowhere left to report to.
                 }
                 System.Windows.Forms.Application.Exit();
             }
        }

        /// <summary>
        /// Returns Process.Start's result, or, when waiting, true only if the process exited with
        /// code 0. A start failure such as a missing file throws out of this method to the caller's
        /// catch.
        /// </summary>
        private bool LaunchExternalProcess(string strProcessName, string strArg, bool isSilent = false, bool isWaitForExit = false)
        {
            bool ret_val = false;
            
            var proc = new System.Diagnostics.Process {
                StartInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = strProcessName
                }
            };

            if (isSilent)
            {
                // CreateNoWindow only takes effect with UseShellExecute off, so the two are set
                // together.
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.UseShellExecute = false;
            }
            else 
            {
                proc.StartInfo.CreateNoWindow = false;
                proc.StartInfo.UseShellExecute = true;
            }

            proc.StartInfo.Arguments = strArg;
            ret_val = proc.Start();

            if (isWaitForExit)
            {
                proc.WaitForExit();
                ret_val = proc.ExitCode == 0;
            }
            proc.Dispose();

            return ret_val;
        }
    }
}
