/*
 * Declares Win32 structures and DWM and monitor functions for window framing, plus a
 * window-procedure hook whose one handled message, WM_GETMINMAXINFO, sets the maximized size and
 * position from the monitor nearest the window.
 */
using System;
using System.Runtime.InteropServices;

namespace WPFExplorer
{
    public struct RectStruct
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public struct PointStruct
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// Field order follows the Win32 MINMAXINFO layout, since WmGetMinMaxInfo copies it from and
    /// back to the unmanaged buffer in place.
    /// </summary>
    public struct MINMAXINFO
    {
        public PointStruct ptReserved;
        public PointStruct ptMaxSize;
        public PointStruct ptMaxPosition;
        public PointStruct ptMinTrackSize;
        public PointStruct ptMaxTrackSize;
    }

    public struct Margins
    {
        public int cxLeftWidth;
        public int cxRightWidth;
        public int cyTopHeight;
        public int cyBottomHeight;
    }

    public enum MonitorOptions
    {
        MONITOR_DEFAULTTONEAREST = 2
    }

    public struct MONITORINFO
    {
        public int Size;
        public RectStruct Monitor;
        public RectStruct WorkArea;
        public uint Flags;
        public void init()
        {
            // 40 is the structure's byte size: 4 for Size, 16 for each of the two rectangles and 4
            // for Flags; GetMonitorInfo needs it set before the call.
            Size = 40;
        }
    }

    internal class Interop
    {
        [DllImport( "dwmapi.dll" )]
        public static extern int DwmSetWindowAttribute( IntPtr hwnd, Int32 attr, ref Int32 attrval, Int32 attrsize );

        [DllImport( "dwmapi.dll" )]
        public static extern int DwmExtendFrameIntoClientArea( IntPtr hwnd, ref Margins pMar );


        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr hwnd, int dwFlags);
 
        [DllImport("user32.dll")]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);
        


        /// <summary>
        /// Its signature matches WPF's HwndSourceHook; it marks only WM_GETMINMAXINFO as handled
        /// and returns zero, leaving other messages to default processing.
        /// </summary>
        public static IntPtr WindowProc( IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled )
        {
            switch ( msg )
            {
                case 0x0024: // WM_GETMINMAXINFO = 0x0024
                    WmGetMinMaxInfo( hwnd, lParam );
                    handled = true;
                    break;
            }
            return IntPtr.Zero;
        }

        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            // The system's MINMAXINFO is copied into a managed value, edited, and written back to
            // the same pointer at the end; if no monitor is found it goes back unchanged.
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            
            // Adjust the maximized size and position to fit the work area of the correct monitor
            IntPtr monitor = MonitorFromWindow(hwnd, (int)MonitorOptions.MONITOR_DEFAULTTONEAREST);
 
            if (monitor != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                monitorInfo.init();
                GetMonitorInfo(monitor,ref monitorInfo);

                RectStruct rectWorkArea = monitorInfo.WorkArea;
                RectStruct rectMonitorArea = monitorInfo.Monitor;

                // The maximized position is relative to the monitor, e.g. a 40-pixel taskbar on
                // the left gives work area left 40 and monitor left 0, so X = 40.
                mmi.ptMaxPosition.X = Math.Abs(rectWorkArea.Left - rectMonitorArea.Left);
                mmi.ptMaxPosition.Y = Math.Abs(rectWorkArea.Top - rectMonitorArea.Top);
                // In fullscreen the maximized window spans the whole monitor from its corner,
                // covering the taskbar; otherwise it covers only the work area.
                if (!MainWindow.instance.fullscreen)
                {
                    mmi.ptMaxTrackSize.X = Math.Abs(rectWorkArea.Right - rectWorkArea.Left);
                    mmi.ptMaxTrackSize.Y = Math.Abs(rectWorkArea.Bottom - rectWorkArea.Top);
                }
                else
                {
                    mmi.ptMaxPosition.X = 0;
                    mmi.ptMaxPosition.Y = 0;
                    mmi.ptMaxTrackSize.X = Math.Abs(rectMonitorArea.Right - rectMonitorArea.Left);
                    mmi.ptMaxTrackSize.Y = Math.Abs(rectMonitorArea.Bottom - rectMonitorArea.Top);
                }
            }
            Marshal.StructureToPtr(mmi, lParam, true);
        }
    }
}
