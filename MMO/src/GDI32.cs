using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace MMO
{
	/// <summary>
	/// GDI32 API
	/// </summary>
	internal class GDI32
	{
        /// <summary>
        /// Retrieves device-specific information about a specified device.
        /// </summary>
        /// <param name="hdc">Handle to the DC. </param>
        /// <param name="nIndex">
        /// [in] Specifies the item to return.
        /// </param>
        /// <returns>The return value specifies the value of the desired item.</returns>
        [DllImport("GDI32.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, DeviceCap nIndex);
	}

	/// <summary>
	/// GetDeviceCaps items: width of the screen in millimetres and in pixels.
	/// </summary>
	internal enum DeviceCap
	{
		HORZSIZE = 4,
		HORZRES = 8
	}
}
