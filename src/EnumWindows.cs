using System;
using System.Runtime.InteropServices;

namespace Tiler
{
    /// <summary>
    /// EnumWindows uses the EnumWindows API method to return a list of all
    /// top-level windows.
    /// </summary>
    public class EnumWindows
    {
    
	
        #region UnManagedMethods

        /// <summary>
        /// Callback for both enumerations: return nonzero to go on, zero to stop.
        /// </summary>
        private delegate int EnumWindowsProc(IntPtr hwnd, int lParam);

        private class UnManagedMethods
        {
            /// <summary>
            /// The EnumWindows function enumerates all top-level windows
            /// on the screen by passing the handle to each window, in turn,
            /// to an application-defined callback function.
            /// EnumWindows continues until the last top-level window is
            /// enumerated or the callback function returns FALSE.
            ///  To enumerate child windows of a specific window, use the
            /// EnumChildWindows function.
            /// </summary>
            [DllImport("user32")]
            public static extern int EnumWindows(EnumWindowsProc lpEnumFunc, int lParam);

            /// <summary>
            /// The EnumChildWindows function enumerates the child windows that
            /// belong to the specified parent window by passing the handle to
            /// each child window, in turn, to an application-defined callback
            /// function.  EnumChildWindows continues until the last child window
            /// is enumerated, or the callback function returns FALSE.
            /// An application can call the EnumChildWindows function during an
            /// EnumWindows callback by simply calling the function.  An
            /// application can call the EnumWindows or EnumChildWindows
            /// function during a EnumChildWindows callback as well, however,
            /// EnumChildWindows fails if an application calls this function
            /// recursively for the same window.
            /// </summary>
            /// <remarks>
            /// The EnumChildWindows function does not enumerate child windows
            /// of owned windows. 
            /// </remarks>
            [DllImport("user32")]
            public static extern int EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, int lParam);
        }
        #endregion

        EnumWindowsCollection items;

        public EnumWindowsCollection Items
        {
            get
            {
                return items;
            }
        }

        /// <summary>
        /// Replaces Items with every top-level window, in the order the system reports them;
        /// earlier results are discarded.
        /// </summary>
        public void GetWindows()
        {
            items = new EnumWindowsCollection();
            // The delegate only has to live for this call, because enumeration finishes before
            // EnumWindows returns.
            UnManagedMethods.EnumWindows(new EnumWindowsProc(this.WindowEnum), 0);
        }

        /// <summary>
        /// Same, for the child windows of hWndParent, including children of those children.
        /// </summary>
        public void GetWindows(IntPtr hWndParent)
        {
            items = new EnumWindowsCollection();
            UnManagedMethods.EnumChildWindows(hWndParent, new EnumWindowsProc(this.WindowEnum), 0);

        }
        
        private int WindowEnum(IntPtr hWnd, int lParam)
        {
            // Converts the bool to the nonzero/zero value the Win32 callback must return.
            return (OnWindowEnum(hWnd) == true) ? 1 : 0;
        }
        
        /// <summary>
        /// Override to filter windows or stop early: returning false ends enumeration after this
        /// window. The default keeps every window.
        /// </summary>
        protected virtual bool OnWindowEnum(IntPtr hWnd)
        {
            items.Add(hWnd);
            return true;
        }
    }
}
