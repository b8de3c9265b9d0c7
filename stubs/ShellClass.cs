// Stand-in for the Windows Shell's COM object Shell32.ShellClass, which Mono has no COM to reach.
// It holds only the two calls Tiler makes, and does as the Shell does: it asks user32 to tile the
// windows of the desktop.
using System;
using System.Runtime.InteropServices;

namespace Shell32
{
    public class ShellClass
    {
        [DllImport("user32")]
        static extern ushort TileWindows(IntPtr hwndParent, uint wHow, IntPtr lpRect, uint cKids, IntPtr lpKids);

        const uint MDITILE_VERTICAL = 0;
        const uint MDITILE_HORIZONTAL = 1;

        public void TileHorizontally()
        {
            TileWindows(IntPtr.Zero, MDITILE_HORIZONTAL, IntPtr.Zero, 0, IntPtr.Zero);
        }

        public void TileVertically()
        {
            TileWindows(IntPtr.Zero, MDITILE_VERTICAL, IntPtr.Zero, 0, IntPtr.Zero);
        }
    }
}
