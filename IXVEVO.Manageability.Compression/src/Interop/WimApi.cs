/*
 * P/Invoke declarations for the Windows library wimgapi.dll. Every import sets SetLastError, so
 * after a failed call Marshal.GetLastWin32Error returns its code, as CompressionStreamWim reads
 * before throwing Win32Exception. ExactSpelling keeps the runtime from searching for A- or
 * W-suffixed names, and string arguments are marshalled as UTF-16. Handles are raw IntPtr values
 * that the caller must release with WimCloseHandle.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

namespace IXVEVO.Manageability.Compression.Interop
{
    public class WimApi
    {
        /// <summary>
        /// Returns IntPtr.Zero on failure, which is the value CompressionStreamWim.Create checks.
        /// </summary>
        [DllImport("Wimgapi.dll", EntryPoint = "WIMCreateFile", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr WimCreateFile([MarshalAs(UnmanagedType.LPWStr)]string WimPath, uint DesiredAccess, uint CreationDisposition, uint FlagsAndAttributes, uint CompressionType, out IntPtr CreationResult);

        [DllImport("Wimgapi.dll", EntryPoint = "WIMCloseHandle", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WimCloseHandle(IntPtr Handle);

        [DllImport("Wimgapi.dll", EntryPoint = "WIMSetTemporaryPath", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WimSetTemporaryPath(IntPtr Handle, [MarshalAs(UnmanagedType.LPWStr)]string TemporaryPath);

        /// <summary>
        /// Returns an image handle, or IntPtr.Zero on failure; the handle is released with
        /// WimCloseHandle.
        /// </summary>
        [DllImport("Wimgapi.dll", EntryPoint = "WIMLoadImage", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr WimLoadImage(IntPtr Handle, uint ImageIndex);

        /// <summary>
        /// Like WimLoadImage, returns an image handle that must be closed, as
        /// CompressionStreamWim.Capture does right away.
        /// </summary>
        [DllImport("Wimgapi.dll", EntryPoint = "WIMCaptureImage", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr WimCaptureImage(IntPtr Handle, [MarshalAs(UnmanagedType.LPWStr)]string Path, uint CaptureFlags);

        [DllImport("Wimgapi.dll", EntryPoint = "WIMGetImageCount", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int WimGetImageCount(IntPtr Handle);

        /// <summary>
        /// Mounts image ImageIndex of WimFileName into the existing folder MountPath, using
        /// TemporaryPath as scratch space.
        /// </summary>
        [DllImport("Wimgapi.dll", EntryPoint = "WIMMountImage", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WimMountImage([MarshalAs(UnmanagedType.LPWStr)]string MountPath, [MarshalAs(UnmanagedType.LPWStr)]string WimFileName, uint ImageIndex, [MarshalAs(UnmanagedType.LPWStr)]string TemporaryPath);

        [DllImport("Wimgapi.dll", EntryPoint = "WIMApplyImage", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WimApplyImage(IntPtr Handle, [MarshalAs(UnmanagedType.LPWStr)]string Path, uint Flags);

        [DllImport("Wimgapi.dll", EntryPoint = "WIMGetImageInformation", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WimGetImageInformation(IntPtr Handle, out IntPtr ImageInfo, out IntPtr SizeOfImageInfo);

        [DllImport("Wimgapi.dll", EntryPoint = "WIMSetImageInformation", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WimSetImageInformation(IntPtr Handle, IntPtr ImageInfo, uint SizeOfImageInfo);

        /// <summary>
        /// Passing CommitChanges false discards edits made in the mount folder.
        /// </summary>
        [DllImport("Wimgapi.dll", EntryPoint = "WIMUnmountImage", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WimUnmountImage([MarshalAs(UnmanagedType.LPWStr)]string MountPath, [MarshalAs(UnmanagedType.LPWStr)]string WimFileName, uint ImageIndex, bool CommitChanges);

        /// <summary>
        /// A delegate passed to WimRegisterMessageCallback must stay referenced from managed code
        /// while it is registered, or the garbage collector may free it.
        /// </summary>
        public delegate uint MessageCallback(uint MessageId, IntPtr wParam, IntPtr lParam, IntPtr UserData);

        [DllImport("Wimgapi.dll", EntryPoint = "WIMRegisterMessageCallback", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern uint WimRegisterMessageCallback(IntPtr hWim, MessageCallback MessageProc, IntPtr ImageInfo);

        [DllImport("Wimgapi.dll", EntryPoint = "WIMUnregisterMessageCallback", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WimUnregisterMessageCallback(IntPtr hWim, MessageCallback MessageProc);
    }
}
