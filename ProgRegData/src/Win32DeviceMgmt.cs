/*
 * Declares P/Invoke entry points for Windows SetupAPI device enumeration and the Kernel32 error
 * call. In the usual SetupAPI sequence, SetupDiGetClassDevsEx returns a device information set
 * handle, SetupDiEnumDeviceInfo is called with indexes 0, 1, 2 and so on until it returns zero,
 * and SetupDiDestroyDeviceInfoList then frees the handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DeviceInterfaceConsole
{
    /// <summary>
    /// The SetupAPI and Kernel32 declarations that ProgramRegistryData.SerialPortSpecialEnumeration
    /// and its Guid helpers call.
    /// </summary>
    public class Win32DeviceMgmt
    {
        /// <summary>
        /// With this flag a zero ClassGuid pointer asks for devices of every setup class.
        /// </summary>
        public const int DIGCF_ALLCLASSES = 0x00000004;
        /// <summary>
        /// GetLastError reports this value once SetupDiEnumDeviceInfo runs past the last device,
        /// which ends the enumeration loop.
        /// </summary>
        public const int ERROR_NO_MORE_FILES = 259;

        [StructLayout(LayoutKind.Sequential)]
        public struct SP_DEVINFO_DATA
        {
            /// <summary>
            /// Must hold Marshal.SizeOf of this struct before each enumeration call, or SetupAPI
            /// rejects the buffer.
            /// </summary>
            public int cbSize;
            public Guid ClassGuid;
            public int DevInst;
            /// <summary>
            /// Pointer-sized, so the struct is 28 bytes in a 32-bit process and 32 bytes in a
            /// 64-bit one.
            /// </summary>
            public UIntPtr Reserved;
        }

        [DllImport("setupapi.dll", CharSet = CharSet.Ansi)]
        public static extern IntPtr SetupDiGetClassDevsEx(IntPtr ClassGuid, string Enumerator, IntPtr hwndParent,
            int Flags, IntPtr DeviceInfoSet, string MachineName, IntPtr Reserved);

        [DllImport("setupapi.dll")]
        public static extern int SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet, int MemberIndex, ref SP_DEVINFO_DATA DeviceInfoData);

        [DllImport("setupapi.dll")]
        public static extern int SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

        [DllImport("setupapi.dll", CharSet = CharSet.Ansi)]
        public static extern int SetupDiClassNameFromGuid(ref Guid ClassGuid, StringBuilder ClassName, int ClassNameSize, ref int RequiredSize);

        [DllImport("setupapi.dll", CharSet = CharSet.Ansi)]
        public static extern int SetupDiGetClassDescription(ref Guid ClassGuid, StringBuilder ClassDescription, int ClassDescriptionSize, ref int RequiredSize);

        [DllImport("setupapi.dll", CharSet = CharSet.Ansi)]
        public static extern int SetupDiGetDeviceInstanceId(IntPtr DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData,
            StringBuilder DeviceInstanceId, int DeviceInstanceIdSize, ref int RequiredSize);

        [DllImport("Kernel32.dll")]
        public static extern int GetLastError();
    }
}
