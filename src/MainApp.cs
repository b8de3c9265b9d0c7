/*
 * Runs a tray icon whose context menu tiles the desktop's windows through the Shell, sends
 * WM_CLOSE to visible windows of other programs, keeps windows maximized on a timer, and adds or
 * removes a per-user Run entry. The constructor reads two registry values: the "Keep Maximized"
 * flag under the program's own key, which starts the timer when true, and the "Tiler" value under
 * the Run key, which sets the startup item's check mark. Each timer tick calls MaximizeWindows,
 * which lists top-level windows through EnumWindows and maximizes those owned by other processes.
 * Menu items are reached by position, so index 4 must stay the startup item.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Timers;
using System.Diagnostics;
using Shell32;

namespace Tiler
{
    public class MainApp
    {
        [DllImport("user32")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32")]
        static extern IntPtr GetDesktopWindow();

        [DllImport("user32")]
        static extern bool GetWindowThreadProcessId(IntPtr hwnd, out uint processid);

        [DllImport("user32")]
        static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wparam, IntPtr lparam);
        /// <summary>
        /// Standard Win32 values: ShowWindow command 3 maximizes, and message 16 (0x10) is
        /// WM_CLOSE.
        /// </summary>
        const int SW_MAXIMIZE = 3;
        const int WM_CLOSE = 16;

        NotifyIconEx nicon;
        ContextMenu cmenu;
        /// <summary>
        /// Stays null until keep-maximized is first turned on, which is why every Stop call is
        /// guarded by a null check.
        /// </summary>
        private System.Timers.Timer t;
        /// <summary>
        /// Lowercased so miCloseAll_Click can compare process names without regard to case.
        /// </summary>
        private string myname;

        public MainApp()
        {
            myname = System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToLower();

            bool maximize = false;

            // CreateSubKey opens the key or creates it, so a first run still gets a key, and
            // GetValue falls back to false when the flag was never written.
            RegistryKey rkey = Registry.CurrentUser.CreateSubKey(@"Software\Example Software\Tiler");
            maximize = Convert.ToBoolean(rkey.GetValue("Keep Maximized", false));
            if (maximize == true)
            {
                // Ticks every 500 ms; Elapsed is raised on a thread-pool thread because no
                // SynchronizingObject is set.
                t = new System.Timers.Timer(500);
                t.Elapsed += new ElapsedEventHandler(t_TimerFired);
                t.Start();
            }
            rkey.Close();

            //setup the context menu items
            MenuItem maximizeAll = new MenuItem("Keep All Programs &Maximized", new EventHandler(miMaximizeAll_Click));
            maximizeAll.Checked = maximize;

            cmenu = new ContextMenu();
            cmenu.Popup += new EventHandler(cmenu_Popup);
            cmenu.MenuItems.Add("Tile &Horizontally", new EventHandler(miTileHorz_Click));
            cmenu.MenuItems.Add("Tile &Vertically", new EventHandler(miTileVert_Click));
            cmenu.MenuItems.Add("Close &All Programs", new EventHandler(miCloseAll_Click));
            cmenu.MenuItems.Add(maximizeAll);
            cmenu.MenuItems.Add("Run at &Startup", new EventHandler(miStartup_Click));
            cmenu.MenuItems.Add("&Free Book...", new EventHandler(miFreeBook_Click));
            cmenu.MenuItems.Add("-");
            cmenu.MenuItems.Add("E&xit", new EventHandler(miExit_Click));

            //and the tray icon
            nicon = new NotifyIconEx();
            nicon.Icon = Tiler.Properties.Resources.Tiler;
            nicon.ContextMenu = cmenu;
            nicon.Text = "Tiler";
            nicon.Visible = true;
            nicon.Click += new EventHandler(nicon_Click);
            // Makes the first item, Tile Horizontally, the menu's default item.
            cmenu.MenuItems[0].DefaultItem = true;

            //see if autostart is set
            RegistryKey rkeyr = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run");
            // A missing value reads as "", so only a non-empty stored path marks the item as
            // checked.
            string value = rkeyr.GetValue("Tiler", "").ToString();
            rkeyr.Close();
            // Index 4 counts from zero: tile horizontally, tile vertically, close all, keep
            // maximized, run at startup.
            if (value != "")
                cmenu.MenuItems[4].Checked = true;
            else
                cmenu.MenuItems[4].Checked = false;
        }

        void nicon_Click(object sender, EventArgs e)
        {
            ShellClass s = new ShellClass();
            s.TileVertically();
        }

        /// <summary>
        /// Reads the Run entry again each time the menu opens, so the check mark follows changes
        /// made outside this program.
        /// </summary>
        void cmenu_Popup(object sender, EventArgs e)
        {
            RegistryKey rkeyr = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run");
            string value = rkeyr.GetValue("Tiler", "").ToString();
            rkeyr.Close();
            if (value != "")
                cmenu.MenuItems[4].Checked = true;
            else
                cmenu.MenuItems[4].Checked = false;
        }

        private void MaximizeWindows()
        {

            EnumWindows ew = new EnumWindows();
            ew.GetWindows();
            foreach (EnumWindowsItem win in ew.Items)
            {
                // Skips windows that are already maximized, hidden or minimized, and tool windows,
                // so only ordinary restored windows are resized.
                if (!win.Maximized && win.Visible && !win.Iconic && (win.ExtendedWindowStyle & ExtendedWindowStyleFlags.WS_EX_TOOLWINDOW) != ExtendedWindowStyleFlags.WS_EX_TOOLWINDOW)
                {
                    int me = Process.GetCurrentProcess().Id;
                    uint processid;

                    GetWindowThreadProcessId(win.Handle, out processid);

                    Process p = Process.GetProcessById((int)processid);

                    // Leaves this program's own windows alone.
                    if ((int)processid != me)
                    {
                        ShowWindow(win.Handle, SW_MAXIMIZE);
                    }
                }
            }
        }
        private void miMaximizeAll_Click(object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            // The item's check mark serves as the current setting: checked means the timer is
            // running and is now being turned off.
            if (mi.Checked == true)
            {
                if (t != null && t.Enabled)
                    t.Stop();
                mi.Checked = false;
                RegistryKey rkey = Registry.CurrentUser.CreateSubKey(@"Software\Example Software\Tiler");
                rkey.SetValue("Keep Maximized", false);
                rkey.Close();
            }
            else
            {
                // Stops any running timer before a new one replaces it in t, so t only ever refers
                // to the newest timer.
                if (t != null && t.Enabled)
                    t.Stop();
                t = new System.Timers.Timer(500);
                t.Elapsed += new ElapsedEventHandler(t_TimerFired);
                t.Start();
                mi.Checked = true;
                RegistryKey rkey = Registry.CurrentUser.CreateSubKey(@"Software\Example Software\Tiler");
                rkey.SetValue("Keep Maximized", true);
                rkey.Close();
            }

        }

        private void t_TimerFired(object sender, ElapsedEventArgs e)
        {
            MaximizeWindows();
        }

        private void miCloseAll_Click(object sender, EventArgs e)
        {
            EnumWindows ew = new EnumWindows();
            ew.GetWindows();

            IntPtr desktop = GetDesktopWindow();
            foreach (EnumWindowsItem win in ew.Items)
            {
                // Unlike MaximizeWindows, minimized windows are included here; only hidden and
                // tool windows are skipped.
                if (win.Visible && (win.ExtendedWindowStyle & ExtendedWindowStyleFlags.WS_EX_TOOLWINDOW) != ExtendedWindowStyleFlags.WS_EX_TOOLWINDOW)
                {
                    uint processid;

                    GetWindowThreadProcessId(win.Handle, out processid);

                    Process p = Process.GetProcessById((int)processid);

                    // Windows of processes named like this program or "devenv" are spared.
                    // SendMessage waits until each window has handled WM_CLOSE before the loop
                    // moves on.
                    if (p.ProcessName.ToLower() != myname && p.ProcessName.ToLower() != "devenv")
                    {
                        SendMessage(win.Handle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                    }
                }
            }
        }
        private void miTileHorz_Click(object sender, EventArgs e)
        {
            ShellClass s = new ShellClass();
            // Uses the Shell32 COM object to tile the open windows on the desktop.
            s.TileHorizontally();

        }

        private void miTileVert_Click(object sender, EventArgs e)
        {
            ShellClass s = new ShellClass();
            s.TileVertically();
        }

        private void miFreeBook_Click(object sender, EventArgs e)
        {
            frmMoreInfo f = new frmMoreInfo();
            f.StartPosition = FormStartPosition.CenterScreen;          
            f.ShowDialog();
        }

        private void miExit_Click(object sender, EventArgs e)
        {
            // Stops the timer so no tick tries to maximize windows while the program shuts down.
            if (t != null && t.Enabled)
                t.Stop();

            // Ends the message loop started by Application.Run in Program.Main.
            Application.Exit();
        }

        private void miStartup_Click(object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            RegistryKey rkey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
            // Checked means an entry exists, so it is removed; otherwise the executing assembly's
            // path is written so Windows starts the program at logon.
            if (mi.Checked)
            {
                rkey.DeleteValue("Tiler");
                mi.Checked = false;
            }
            else
            {
                rkey.SetValue("Tiler", Assembly.GetExecutingAssembly().Location);
                mi.Checked = true;
            }
            rkey.Close();
        }
    }
}
