using System;
using System.Runtime.InteropServices;

namespace Evritra.Voice.Common
{
    /// <summary>
    /// Where the Windows taskbar is docked, read from the shell.
    /// </summary>
    public static class Taskbar
    {
        private const uint ABM_GETTASKBARPOS = 5;

        /// <summary>
        /// The screen edge the taskbar is docked to, in the order of Win32's ABE_ values.
        /// </summary>
        public enum Edge
        {
            Left,
            Top,
            Right,
            Bottom
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct APPBARDATA
        {
            public uint cbSize;
            public IntPtr hWnd;
            public uint uCallbackMessage;
            public uint uEdge;
            public NativeHelper.RECT rc;
            public IntPtr lParam;
        }

        /// <summary>
        /// Returns the taskbar's edge and its bounds in physical pixels. Where the shell does not
        /// answer, the edge is Bottom and the bounds are empty.
        /// </summary>
        public static Tuple<Edge, NativeHelper.RECT> GetTaskBarInformation()
        {
            var data = new APPBARDATA { cbSize = (uint)Marshal.SizeOf(typeof(APPBARDATA)) };
            if (SHAppBarMessage(ABM_GETTASKBARPOS, ref data) == UIntPtr.Zero)
            {
                return Tuple.Create(Edge.Bottom, default(NativeHelper.RECT));
            }
            return Tuple.Create((Edge)data.uEdge, data.rc);
        }

        [DllImport("shell32.dll")]
        private static extern UIntPtr SHAppBarMessage(uint dwMessage, ref APPBARDATA pData);
    }
}
