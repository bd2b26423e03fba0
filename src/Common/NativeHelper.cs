using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Evritra.Voice.Common
{
    /// <summary>
    /// Win32 structures and calls for the monitor a rectangle lies on.
    /// </summary>
    public static class NativeHelper
    {
        private const uint MONITOR_DEFAULTTONEAREST = 2;

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        public enum MONITOR_DPI_TYPE
        {
            /// <summary>
            /// The effective DPI, which includes the user's scale setting.
            /// </summary>
            MDT_DEFAULT = 0
        }

        /// <summary>
        /// Turns a rectangle in physical pixels into a RECT, so a rect at (10,20) of 30 by 40
        /// gives left 10, top 20, right 40 and bottom 60.
        /// </summary>
        public static RECT Rect2RECT(Rect rect)
        {
            return new RECT
            {
                left = (int)rect.X,
                top = (int)rect.Y,
                right = (int)(rect.X + rect.Width),
                bottom = (int)(rect.Y + rect.Height)
            };
        }

        /// <summary>
        /// Reads the DPI of the monitor nearest the rectangle. Returns the HRESULT of
        /// GetDpiForMonitor, 0 on success.
        /// </summary>
        public static int GetDpi(RECT rect, MONITOR_DPI_TYPE dpiType, out uint dpiX, out uint dpiY)
        {
            IntPtr monitor = MonitorFromRect(ref rect, MONITOR_DEFAULTTONEAREST);
            return GetDpiForMonitor(monitor, dpiType, out dpiX, out dpiY);
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromRect(ref RECT lprc, uint dwFlags);

        [DllImport("shcore.dll")]
        private static extern int GetDpiForMonitor(IntPtr hmonitor, MONITOR_DPI_TYPE dpiType, out uint dpiX, out uint dpiY);
    }
}
