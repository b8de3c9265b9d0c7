/*
 * Wraps one window handle and answers whether the window is visible, minimized or maximized, and
 * what its extended style is. Each property calls user32 again on every read, so the answer
 * reflects the window at that moment rather than when it was found.
 */
using System;
using System.Runtime.InteropServices;

namespace Tiler
{
    /// <summary>
    /// Extended window styles; only the one Tiler tests is listed.
    /// </summary>
    [Flags]
    public enum ExtendedWindowStyleFlags : int
    {
        WS_EX_TOOLWINDOW = 0x80
    }

    /// <summary>
    /// A window found by EnumWindows. Only the handle is kept; the other properties ask the system
    /// each time they are read.
    /// </summary>
    public class EnumWindowsItem
    {
        #region UnManagedMethods

        /// <summary>
        /// Each of these user32 functions returns nonzero for true, so the properties convert with
        /// != 0 instead of casting.
        /// </summary>
        private class UnManagedMethods
        {
            [DllImport("user32")]
            public static extern int IsWindowVisible(IntPtr hWnd);

            [DllImport("user32")]
            public static extern int IsIconic(IntPtr hWnd);

            [DllImport("user32")]
            public static extern int IsZoomed(IntPtr hWnd);

            [DllImport("user32")]
            public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

            public const int GWL_EXSTYLE = -20;
        }
        #endregion

        private IntPtr hWnd = IntPtr.Zero;

        public EnumWindowsItem(IntPtr hWnd)
        {
            this.hWnd = hWnd;
        }

        public IntPtr Handle
        {
            get
            {
                return hWnd;
            }
        }

        public bool Visible
        {
            get
            {
                return (UnManagedMethods.IsWindowVisible(hWnd) != 0);
            }
        }

        public bool Iconic
        {
            get
            {
                return (UnManagedMethods.IsIconic(hWnd) != 0);
            }
        }

        public bool Maximized
        {
            get
            {
                return (UnManagedMethods.IsZoomed(hWnd) != 0);
            }
        }

        public ExtendedWindowStyleFlags ExtendedWindowStyle
        {
            get
            {
                // The whole extended style is cast, so bits other than WS_EX_TOOLWINDOW stay in
                // the value. Test the flag with a mask, as in (style & WS_EX_TOOLWINDOW) != 0. A
                // style of 0x80|0x100 would fail an equality test against WS_EX_TOOLWINDOW.
                return (ExtendedWindowStyleFlags)UnManagedMethods.GetWindowLong(hWnd, UnManagedMethods.GWL_EXSTYLE);
            }
        }
    }
}
