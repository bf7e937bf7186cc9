/*
 * Declares how managed code reaches the native device engine: its status codes, its volume types,
 * the structures it fills in and the functions it exports. The query functions take no device
 * argument, so they read whichever device was selected before them. Each structure is passed by
 * ref, so the engine writes straight into a managed copy whose layout is fixed by these
 * declarations. Strings cross as ANSI: either fixed inline buffers inside structures or plain char
 * pointers as arguments.
 */
using System.Runtime.InteropServices;

namespace DorsaLia
{
    /// <summary>
    /// The device engine, engine.dll (libengine.so beside the program under mono). Every call works
    /// on the device chosen last with SelectDevicebyDriveNum. The structures mirror the engine's
    /// own, field by field, so their order and sizes must stay as they are.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// Every import names this one constant, so the library file name is set in a single place.
        /// </summary>
        private const string m_engine = "engine.dll";

        /// <summary>
        /// These numbers are the engine's own. Renumbering a member breaks the mapping. A code not
        /// listed here, such as 97, still casts to this enum, but it prints as a bare number.
        /// </summary>
        public enum FENLAVAN_UTIL_STATUS
        {
            FENLAVAN_UTIL_STATUS_SUCCESS = 0,
            FENLAVAN_UTIL_STATUS_FAILED = 1,
            ERROR_DEVICE_TIMEOUT = 80,
            ERROR_DEVICE_UNPLUGGED = 81,
            ERROR_FAILED_GET_INFORMATION = 82,
            ERROR_FAILED_TO_REBOOT = 83,
            ERROR_FIRM_FAILED = 84,
            ERROR_FIRM_MAKE_USBBOOT = 85,
            ERROR_FIRM_USB = 86,
            ERROR_NO_SELECT_USB = 87,
            ERROR_NO_SUPPORT_TYPE_USB = 88,
            ERROR_NO_INTERNET = 89,
            ERROR_NOT_ENOUGH_SPACE = 90,
            ERROR_OS_NOT_SUPPORTED = 91,
            ERROR_PARSE_INFORMATION = 92,
            ERROR_CREATE_FOLDER = 93,
            ERROR_DEVICE_NOT_COMPATIBLE = 94,
            ERROR_FAILED_BCD = 95,
            ERROR_SCSI_INTERFACE = 96,
            ERROR_DOWNLOAD = 103,
            FENLAVAN_UTIL_STATUS_SECURITY_FROZEN = 110,
            FENLAVAN_UTIL_STATUS_FAILED_SECURITY_COUNT_EXPIRED = 111,
            FENLAVAN_UTIL_STATUS_FAILED_SET_PASSWORD = 112,
            FENLAVAN_UTIL_STATUS_FAILED_SECURITY_PREPARE = 113,
            FENLAVAN_UTIL_STATUS_SANITIZE_NOT_SUPPORT = 114,
            FENLAVAN_UTIL_STATUS_SANITIZE_FROZEN = 115
        }

        /// <summary>
        /// This enum has an int underlying type, so inside VolumeInfo it takes the same 4 bytes as
        /// a native enum field.
        /// </summary>
        public enum VDS_VOLUME_TYPE
        {
            VDS_VT_UNKNOWN = 0,
            VDS_VT_SIMPLE = 10,
            VDS_VT_SPAN = 11,
            VDS_VT_STRIPE = 12,
            VDS_VT_MIRROR = 13,
            VDS_VT_PARITY = 14
        }

        /// <summary>
        /// A ByValTStr buffer with SizeConst 48 is 48 bytes inline with CharSet.Ansi. It holds at
        /// most 47 characters before the terminator. With default packing the whole struct is 616
        /// bytes: 48+24, then the 8-byte count at offset 72, 24, and 512.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct IdentifyDataInfoStruct
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
            public string Model_Name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
            public string Serial_Num;
            /// <summary>
            /// Logical block count. The capacity test pairs lba 209715200 with 100 GiB, which works
            /// out to 512 bytes per block.
            /// </summary>
            public ulong Num_Lba;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
            public string WWN;
            /// <summary>
            /// The raw 512-byte identify block. The tests address it as 16-bit words, such as word
            /// 53 and word 88.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
            public byte[] IdentifyBuf;
        }

        /// <summary>
        /// raidType is 0 for none, 1 for a hardware RAID member and 2 for software RAID.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct device_list
        {
            public int supported;
            public int devType;
            public int portId;
            public int raidType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string name;
            /// <summary>
            /// This structure is embedded inline, not referenced by pointer, so the native device
            /// record must carry the full identify block at this spot.
            /// </summary>
            public IdentifyDataInfoStruct idInfo;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VolumeInfo
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string driveName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string VolumeName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string fileSystemType;
            /// <summary>
            /// Values outside VDS_VOLUME_TYPE pass through unchanged as numbers.
            /// </summary>
            public VDS_VOLUME_TYPE type;
            /// <summary>
            /// Both sizes are in bytes. A volume may report 0 for both, so any percentage built
            /// from them must handle 0/0.
            /// </summary>
            public ulong TotalNumberOfBytes;
            public ulong TotalNumberOfFreeBytes;
        }

        /// <summary>
        /// volumeIndex is -1 for unallocated space.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RegionInfo
        {
            public int volumeIndex;
            /// <summary>
            /// Size in bytes. The capacity test gives 32212254720 for 30 GiB unallocated.
            /// </summary>
            public ulong ullSize;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DiskInfo
        {
            /// <summary>
            /// The arrays always hold 32 volume slots and 64 region slots, whatever the counts
            /// report. Indexing must therefore be bounded by both the count and the array length.
            /// </summary>
            public ulong size;
            public int VolumeCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public VolumeInfo[] VolumeInfos;
            public int RegionCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public RegionInfo[] RegionInfos;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SysInfo
        {
            /// <summary>
            /// This is an int rather than bool so it keeps the native 4-byte size. The test data
            /// writes it as 64bit=0.
            /// </summary>
            public int m_bIs64Bit;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct UsbDriveInfo
        {
            public int number;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string name;
        }

        /// <summary>
        /// No import sets EntryPoint, so each C# method name must match the exported symbol
        /// exactly, spelling included. The tests pass the install directory with a trailing slash
        /// and empty strings for the other two arguments.
        /// </summary>
        [DllImport(m_engine, CharSet = CharSet.Ansi)]
        public static extern int OpenMiddelLayer(string installDir, string serverUrl, string company);
        [DllImport(m_engine)]
        public static extern int ScanDevices();
        [DllImport(m_engine)]
        public static extern int GetDeviceInfo(int index, ref device_list device);
        /// <summary>
        /// Takes the devType and portId from a device_list entry returned by GetDeviceInfo.
        /// </summary>
        [DllImport(m_engine)]
        public static extern int SelectDevicebyDriveNum(int devType, int portId);
        [DllImport(m_engine)]
        public static extern int GetDiskInfo(ref DiskInfo disk);
        [DllImport(m_engine)]
        public static extern int GetSystemInformation(ref SysInfo sysInfo);
        /// <summary>
        /// SanMiddle counts only a return of 1 as true, for this call and for
        /// IsActivatedSecurityDrive.
        /// </summary>
        [DllImport(m_engine)]
        public static extern int IsDriveSED();
        [DllImport(m_engine)]
        public static extern int IsActivatedSecurityDrive();
        [DllImport(m_engine)]
        public static extern int IsSystemDrive();
        [DllImport(m_engine, CharSet = CharSet.Ansi)]
        public static extern int PSIDRevert(string psid);
        /// <summary>
        /// The tests pass the number field of a UsbDriveInfo entry here, for example 3.
        /// </summary>
        [DllImport(m_engine)]
        public static extern int CreateUSBBootPSID(int usbNumber);
        [DllImport(m_engine, CharSet = CharSet.Ansi)]
        public static extern int GenerateReport(string file);
        [DllImport(m_engine, CharSet = CharSet.Ansi)]
        public static extern int GenerateMSINFOReport(string file);
        [DllImport(m_engine)]
        public static extern int GetUSBDriveCount();
        /// <summary>
        /// Fills the name as an inline 64-byte ANSI buffer. Index runs over the count reported by
        /// GetUSBDriveCount.
        /// </summary>
        [DllImport(m_engine)]
        public static extern int GetUSBDriveInfo(int index, ref UsbDriveInfo usb);
    }
}
