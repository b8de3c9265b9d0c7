using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

// The window tests act on the whole display, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tiler.Tests
{
    /// <summary>
    /// A MainApp as Program.Main makes it, reached through its private context menu. Disposing it
    /// takes its icon out of the tray and puts back the registry values the test changed.
    /// </summary>
    class TrayMenu : IDisposable
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        static TrayMenu()
        {
            // Like Program.Main, every test uses Windows Forms from one thread.
            Thread ui = new Thread(delegate () { foreach (Action a in work.GetConsumingEnumerable()) a(); });
            ui.IsBackground = true;
            ui.Start();
        }

        /// <summary>
        /// Runs test on the UI thread with a fresh TrayMenu, and passes on what it throws.
        /// </summary>
        public static void Test(Action<TrayMenu> test)
        {
            Exception failure = null;
            ManualResetEvent done = new ManualResetEvent(false);
            work.Add(delegate ()
            {
                try
                {
                    using (TrayMenu menu = new TrayMenu())
                        test(menu);
                }
                catch (Exception e)
                {
                    failure = e;
                }
                done.Set();
            });
            Assert.True(done.WaitOne(30000), "the test did not end within 30 s");
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        public const string TilerKey = @"Software\Example Software\Tiler";
        public const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        readonly object keepMaximized = Read(TilerKey, "Keep Maximized");
        readonly object run = Read(RunKey, "Tiler");
        public MainApp App;

        public TrayMenu Start()
        {
            App = new MainApp();
            return this;
        }

        public object Field(string name)
        {
            return typeof(MainApp).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(App);
        }

        public MenuItem Item(string text)
        {
            return ((ContextMenu)Field("cmenu")).MenuItems.Cast<MenuItem>().Single(m => m.Text == text);
        }

        public static object Read(string key, string name)
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
                return k.GetValue(name);
        }

        public static void Write(string key, string name, object value)
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
            {
                if (value == null)
                    k.DeleteValue(name, false);
                else
                    k.SetValue(name, value);
            }
        }

        public void Dispose()
        {
            if (App != null)
            {
                System.Timers.Timer t = (System.Timers.Timer)Field("t");
                if (t != null)
                    t.Stop();
                ((NotifyIconEx)Field("nicon")).Visible = false;
            }
            Write(TilerKey, "Keep Maximized", keepMaximized);
            Write(RunKey, "Tiler", run);
        }
    }
}
