/*
 * Drives MainApp through its tray context menu on the shared UI thread. It checks that menu checks
 * follow registry values, that the startup item writes and then deletes the Run value, and that
 * the information dialog opens modally and centred. It also checks that Exit ends a running
 * message loop.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Tiler.Tests
{
    public class MainAppTests
    {
        [Fact]
        public void StartChecksFollowTheRegistry()
        {
            TrayMenu.Test(menu =>
            {
                // Both values are written before Start, so the constructor sees them. The Run
                // value "elsewhere" is not the assembly path, yet the item is expected checked, so
                // only the value's presence counts.
                TrayMenu.Write(TrayMenu.TilerKey, "Keep Maximized", true);
                TrayMenu.Write(TrayMenu.RunKey, "Tiler", "elsewhere");
                menu.Start();
                Assert.True(menu.Item("Keep All Programs &Maximized").Checked);
                // The private timer "t" running shows that keep-maximized took effect at start.
                Assert.True(((System.Timers.Timer)menu.Field("t")).Enabled);
                MenuItem startup = menu.Item("Run at &Startup");
                Assert.True(startup.Checked);

                // A change made outside shows at the next popup.
                TrayMenu.Write(TrayMenu.RunKey, "Tiler", null);
                // OnPopup is invoked by reflection so the menu is never shown. The test expects
                // Popup to re-read the Run value.
                typeof(ContextMenu).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(menu.Field("cmenu"), new object[] { EventArgs.Empty });
                Assert.False(startup.Checked);
            });
        }

        [Fact]
        public void RunAtStartupWritesThenRemovesTheRunValue()
        {
            TrayMenu.Test(menu =>
            {
                TrayMenu.Write(TrayMenu.RunKey, "Tiler", null);
                MenuItem startup = menu.Start().Item("Run at &Startup");
                startup.PerformClick();
                Assert.Equal(typeof(MainApp).Assembly.Location, TrayMenu.Read(TrayMenu.RunKey, "Tiler"));
                startup.PerformClick();
                Assert.Null(TrayMenu.Read(TrayMenu.RunKey, "Tiler"));
            });
        }

        [Fact]
        public void FreeBookOpensTheDialogModally()
        {
            TrayMenu.Test(menu =>
            {
                frmMoreInfo shown = null;
                bool modal = false;
                // A Windows Forms timer ticks on this thread even inside ShowDialog's modal loop.
                // That lets it find the dialog and close it, which PerformClick needs in order to
                // return.
                Timer timer = new Timer { Interval = 100, Enabled = true };
                timer.Tick += delegate
                {
                    shown = Application.OpenForms.OfType<frmMoreInfo>().FirstOrDefault();
                    if (shown == null)
                        return;
                    timer.Stop();
                    modal = shown.Modal;
                    shown.Close();
                };
                menu.Start().Item("&Free Book...").PerformClick();
                Assert.True(modal);
                Assert.Equal(FormStartPosition.CenterScreen, shown.StartPosition);
            });
        }

        [Fact]
        public void ExitEndsTheMessageLoop()
        {
            TrayMenu.Test(menu =>
            {
                menu.Start();
                EventHandler exit = null;
                // Exit is clicked from Idle, after Application.Run has started, so the test
                // returns only if Exit ends that loop. The handler removes itself first so it runs
                // once.
                exit = delegate
                {
                    Application.Idle -= exit;
                    menu.Item("E&xit").PerformClick();
                };
                Application.Idle += exit;
                Application.Run();
            });
        }
    }
}
