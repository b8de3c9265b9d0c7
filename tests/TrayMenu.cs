/*
 * Runs each test body on one background thread that owns all Windows Forms objects. It builds
 * MainApp, reaches its private fields by reflection, and reads and writes the current user's
 * registry values the app uses. Test saves the two values, queues the body, waits, restores the
 * values and rethrows any failure.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Tiler.Tests
{
    /// <summary>
    /// A MainApp as Program.Main makes it, reached through its private context menu.
    /// </summary>
    class TrayMenu
    {
        public const string TilerKey = @"Software\Example Software\Tiler";
        public const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        /// <summary>
        /// One thread drains this queue in order, so test bodies never overlap.
        /// </summary>
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        public MainApp App;

        static TrayMenu()
        {
            // Like Program.Main, the tests use Windows Forms from one thread.
            new Thread(() => { foreach (Action a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Runs test on that thread, puts back the registry values, and passes on what it threw.
        /// </summary>
        public static void Test(Action<TrayMenu> test)
        {
            // A missing value reads as null, and Write with null deletes, so a value that was
            // absent stays absent after the restore.
            object keepMaximized = Read(TilerKey, "Keep Maximized"), run = Read(RunKey, "Tiler");
            Exception failure = null;
            ManualResetEvent done = new ManualResetEvent(false);
            work.Add(() =>
            {
                TrayMenu menu = new TrayMenu();
                try
                {
                    test(menu);
                }
                catch (Exception e)
                {
                    failure = e;
                }
                // App is null when the body never called Start, so there is nothing to stop.
                if (menu.App != null)
                {
                    ((System.Timers.Timer)menu.Field("t"))?.Stop();
                    // Out of the tray now, not by a finalizer once the display is gone.
                    ((NotifyIconEx)menu.Field("nicon")).Visible = false;
                }
                done.Set();
            });
            // On timeout this assertion throws before the registry values are restored.
            Assert.True(done.WaitOne(30000), "the test did not end within 30 s");
            Write(TilerKey, "Keep Maximized", keepMaximized);
            Write(RunKey, "Tiler", run);
            // Capture keeps the worker thread's stack trace, and xunit still sees an Assert
            // failure as one.
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        public TrayMenu Start()
        {
            App = new MainApp();
            return this;
        }

        public object Field(string name)
        {
            // A wrong name makes GetField return null, and GetValue then throws
            // NullReferenceException.
            return typeof(MainApp).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(App);
        }

        public MenuItem Item(string text)
        {
            // The text must match exactly, ampersand included. Single throws when no item or more
            // than one item matches.
            return ((ContextMenu)Field("cmenu")).MenuItems.Cast<MenuItem>().Single(m => m.Text == text);
        }

        public static object Read(string key, string name)
        {
            // CreateSubKey opens or creates the key, so reading works before the app has ever run.
            // GetValue gives null for a missing name.
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
                return k.GetValue(name);
        }

        public static void Write(string key, string name, object value)
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
            {
                // Passing false to DeleteValue means an absent value raises no error.
                if (value == null)
                    k.DeleteValue(name, false);
                else
                    k.SetValue(name, value);
            }
        }
    }
}
