/*
 * Gives callers an object over NativeMethods and holds no state of its own. Most methods return
 * the engine's int unchanged. Two flag queries become bool by comparing the result with 1. The two
 * info getters create a zeroed struct, let the engine fill it by ref, and return it by value.
 */
namespace DorsaLia
{
    /// <summary>
    /// Thin calls into the device engine. Everything but Scan, GetDeviceInfo and the USB list works
    /// on the device the engine has selected.
    /// </summary>
    public class SanMiddle
    {
        public int Scan()
        {
            return NativeMethods.ScanDevices();
        }

        public NativeMethods.device_list GetDeviceInfo(int index)
        {
            NativeMethods.device_list device = new NativeMethods.device_list();
            // The engine's status is dropped here. The caller gets only the struct, which starts
            // with zero numbers and null strings and arrays.
            NativeMethods.GetDeviceInfo(index, ref device);
            return device;
        }

        public int GetDiskInfo(ref NativeMethods.DiskInfo disk)
        {
            return NativeMethods.GetDiskInfo(ref disk);
        }

        public int GetSystemInformation(ref NativeMethods.SysInfo sysInfo)
        {
            return NativeMethods.GetSystemInformation(ref sysInfo);
        }

        public bool IsDriveSED()
        {
            // Only exactly 1 counts as true, so 2 or -1 read as false.
            return NativeMethods.IsDriveSED() == 1;
        }

        public bool IsActivatedSecurityDrive()
        {
            return NativeMethods.IsActivatedSecurityDrive() == 1;
        }

        /// <summary>
        /// Unlike the two flag queries above, this one returns the engine's int as it is.
        /// </summary>
        public int IsSystemDrive()
        {
            return NativeMethods.IsSystemDrive();
        }

        public int PSIDRevert(string psid)
        {
            return NativeMethods.PSIDRevert(psid);
        }

        public int CreateUSBBootPSID(int usbNumber)
        {
            return NativeMethods.CreateUSBBootPSID(usbNumber);
        }

        public int GenerateReport(string file)
        {
            return NativeMethods.GenerateReport(file);
        }

        public int GenerateMSINFOReport(string file)
        {
            return NativeMethods.GenerateMSINFOReport(file);
        }

        public int GetUSBDriveCount()
        {
            return NativeMethods.GetUSBDriveCount();
        }

        public NativeMethods.UsbDriveInfo GetUSBDriveInfo(int index)
        {
            NativeMethods.UsbDriveInfo usb = new NativeMethods.UsbDriveInfo();
            NativeMethods.GetUSBDriveInfo(index, ref usb);
            return usb;
        }
    }
}
