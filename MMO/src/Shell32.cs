using System;
using System.Runtime.InteropServices;

namespace MMO
{
    /// <summary>
    /// SHGetFileInfo API
    /// </summary>
    internal class Shell32
    {
        /// <summary>
        /// This function retrieves information about an object in the file system, such as a file, folder, 
        /// directory, or drive root.
        /// </summary>
        /// <param name="pszPath">
        /// A pointer to a null-terminated string of maximum length MAX_PATH 
        /// that contains the path and file name.
        /// </param>
        /// <param name="dwFileAttributes">
        /// A combination of one or more file attribute flags.
        /// </param>
        /// <param name="psfi">
        /// Pointer to a SHFILEINFO structure to receive file information.
        /// </param>
        /// <param name="cbFileInfo">
        /// The size, in bytes, of the SHFILEINFO structure pointed to by the psfi parameter.
        /// </param>
        /// <param name="uFlags">
        /// The flags that specify the file information to retrieve.
        /// </param>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(
            string pszPath,
            uint dwFileAttributes,
            ref SHFILEINFO psfi,
            uint cbFileInfo,
            uint uFlags
            );
      }

    /// <summary>
    /// File information returned by SHGetFileInfo.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }
}
