/*
 * Exposes the gdi32 GetDeviceCaps call through one internal static method, so callers can read a
 * device context capability, such as bits per pixel, by passing its index.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;



namespace Infragistics.Shared
{



	[SuppressUnmanagedCodeSecurity] // for perf
	[ComVisibleAttribute(false)]
	internal class NativeWindowMethods
	{
		#region Native Methods
		[DllImport("gdi32", ExactSpelling=true,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		private static extern int GetDeviceCaps(IntPtr hDC, int nIndex);
		#endregion //Native Methods
	
		#region Constants
		/// <summary>
		/// Passed as nIndex to GetDeviceCapsApi.
		/// </summary>
		internal const int BITSPIXEL = 12; // # of bits per pixel
		#endregion //Constants

		#region GetDeviceCapsApi
		internal static int GetDeviceCapsApi(IntPtr hDC, int nIndex)
		{
			// Passes the handle and index straight to GDI and returns its result unchanged.
			return NativeWindowMethods.GetDeviceCaps(hDC, nIndex);
		}
		#endregion //GetDeviceCapsApi
	}
}
