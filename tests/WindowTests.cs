/*
 * Checks MainApp's window actions against real xclock windows, read back through xwininfo. The
 * actions are closing other programs while keeping the app's own form, maximizing new windows only
 * while the item is checked, and tiling from the menu and the tray icon. It also checks that
 * EnumWindows lists a form's child windows and top-level windows, and that it stops when
 * OnWindowEnum returns false.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tiler.Tests
{
    public class WindowTests
    {
        [Fact]
        public void CloseAllClosesOtherProgramsButNotItsOwn()
        {
            TrayMenu.Test(menu =>
            {
                using (XClock a = new XClock(0, 0), b = new XClock(300, 0))
                using (Form own = new Form())
                {
                    own.Show();
                    menu.Start().Item("Close &All Programs").PerformClick();
                    XClock.Until(() => a.Process.HasExited && b.Process.HasExited, "the xclocks did not close");
                    // Lets a pending close message reach the app's own form before the test checks
                    // that it survived.
                    Application.DoEvents();
                    Assert.False(own.IsDisposed);
                }
            });
        }

        [Fact]
        public void KeepMaximizedMaximizesUntilUnchecked()
        {
            TrayMenu.Test(menu =>
            {
                TrayMenu.Write(TrayMenu.TilerKey, "Keep Maximized", false);
                MenuItem keep = menu.Start().Item("Keep All Programs &Maximized");
                keep.PerformClick();
                // The setting is expected back as the string "True", not as a bool.
                Assert.Equal("True", TrayMenu.Read(TrayMenu.TilerKey, "Keep Maximized"));
                // Skip(1) drops the window id and leaves x, y, width and height. Maximized means
                // 0, 0 and the full primary screen size.
                using (XClock clock = new XClock(10, 10))
                    XClock.Until(() => clock.Geometry().Skip(1).SequenceEqual(new long[] { 0, 0, Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height }), "the xclock was not maximized");

                keep.PerformClick();
                Assert.Equal("False", TrayMenu.Read(TrayMenu.TilerKey, "Keep Maximized"));
                using (XClock clock = new XClock(10, 10))
                {
                    // Gives the app's timer time to act. The clock should keep its requested
                    // 200x200 at 10,10.
                    Thread.Sleep(1500);
                    Assert.Equal(new long[] { 10, 10, 200, 200 }, clock.Geometry().Skip(1));
                }
            });
        }

        [Fact]
        public void TileStacksThenSetsSideBySide()
        {
            TrayMenu.Test(menu =>
            {
                menu.Start();
                object icon = typeof(NotifyIconEx).GetField("icon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu.Field("nicon"));
                // The second click goes through NotifyIcon's OnMouseClick with the left button.
                // NotifyIconEx hands that on as Click, and the test expects it to set the clocks
                // side by side.
                Action[] clicks =
                {
                    menu.Item("Tile &Horizontally").PerformClick,
                    () => typeof(NotifyIcon).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(icon, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) }),
                    menu.Item("Tile &Horizontally").PerformClick,
                    menu.Item("Tile &Vertically").PerformClick,
                };
                long w = Screen.PrimaryScreen.Bounds.Width, h = Screen.PrimaryScreen.Bounds.Height;
                using (XClock a = new XClock(0, 0), b = new XClock(300, 300))
                    for (int i = 0; i < clicks.Length; i++)
                    {
                        clicks[i]();
                        // Even clicks expect horizontal strips and odd clicks side-by-side
                        // columns. With w=1024 and h=768, click 0 expects 0,0,1024,384 and
                        // 0,384,1024,384. Either clock may take either place.
                        long[][] strips = i % 2 == 0
                            ? new[] { new[] { 0, 0, w, h / 2 }, new[] { 0, h / 2, w, h / 2 } }
                            : new[] { new[] { 0, 0, w / 2, h }, new[] { w / 2, 0, w / 2, h } };
                        XClock.Until(() => strips.All(s => s.SequenceEqual(a.Geometry().Skip(1)) || s.SequenceEqual(b.Geometry().Skip(1))), "click " + i + " did not tile the xclocks");
                    }
            });
        }

        /// <summary>
        /// Stops after the first window.
        /// </summary>
        class FirstWindow : EnumWindows
        {
            /// <summary>
            /// Assert.Single below expects the base call to record this window. Returning false
            /// ends enumeration after it.
            /// </summary>
            protected override bool OnWindowEnum(IntPtr hWnd)
            {
                base.OnWindowEnum(hWnd);
                return false;
            }
        }

        [Fact]
        public void GetWindowsListsChildAndTopLevelWindows()
        {
            TrayMenu.Test(menu =>
            {
                EnumWindows ew = new EnumWindows();
                using (Form form = new Form())
                {
                    Button button = new Button();
                    form.Controls.Add(button);
                    form.Show();
                    // GetWindows is retried because the button may not be listed until the form
                    // has processed its messages.
                    XClock.Until(() =>
                    {
                        ew.GetWindows(form.Handle);
                        return ew.Items.Cast<EnumWindowsItem>().Any(item => item.Handle == button.Handle);
                    }, "the button is not among the form's child windows");
                }
                using (XClock clock = new XClock(0, 0))
                {
                    ew.GetWindows();
                    // Geometry()[0] is the X window id, and the handle of the listed window is
                    // expected to equal it.
                    Assert.Contains(ew.Items.Cast<EnumWindowsItem>(), item => (long)item.Handle == clock.Geometry()[0]);
                    FirstWindow first = new FirstWindow();
                    first.GetWindows();
                    Assert.Single(first.Items);
                }
            });
        }
    }
}
