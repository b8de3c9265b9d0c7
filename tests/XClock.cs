using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tiler.Tests
{
    /// <summary>
    /// An xclock on the test display, 200x200 at x, y, under a title of its own; killed on Dispose.
    /// </summary>
    class XClock : IDisposable
    {
        static int count;
        readonly string title = "clock" + ++count;
        public readonly Process Process;

        public XClock(int x, int y)
        {
            Process = Process.Start("xclock", "-title " + title + " -geometry 200x200+" + x + "+" + y);
            Until(() => Geometry() != null, title + " did not show");
        }

        /// <summary>
        /// Window id, x, y, width and height, as xwininfo tells them; null while it is not viewable.
        /// </summary>
        public long[] Geometry()
        {
            Process p = Process.Start(new ProcessStartInfo("xwininfo", "-name " + title) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            Match m = Regex.Match(p.StandardOutput.ReadToEnd(), @"id: (0x\w+).*X: +(\d+).*Y: +(\d+).*Width: (\d+).*Height: (\d+).*IsViewable", RegexOptions.Singleline);
            p.WaitForExit();
            return m.Success ? m.Groups.Cast<Group>().Skip(1).Select(g => Convert.ToInt64(g.Value, g.Value.StartsWith("0x") ? 16 : 10)).ToArray() : null;
        }

        /// <summary>
        /// Waits up to 5 s for condition, handling this thread's window messages meanwhile.
        /// </summary>
        public static void Until(Func<bool> condition, string failure)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 5000, failure);
                Application.DoEvents();
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            if (!Process.HasExited)
                Process.Kill();
            Process.WaitForExit();
        }
    }
}
