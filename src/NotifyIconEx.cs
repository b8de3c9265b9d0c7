using System;
using System.Drawing;
using System.Windows.Forms;

namespace Tiler
{
    /// <summary>
    /// The tray icon. NotifyIcon is sealed, so this holds one and hands on the members MainApp
    /// uses.
    /// </summary>
    public class NotifyIconEx
    {
        NotifyIcon icon = new NotifyIcon();

        public NotifyIconEx()
        {
            // NotifyIcon raises its Click for the right button too, after the context menu closes;
            // only a left click is handed on.
            icon.MouseClick += delegate (object sender, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left && Click != null)
                    Click(this, e);
            };
            // Leaves the tray when the message loop ends, while the display is still open.
            Application.ApplicationExit += delegate { icon.Dispose(); };
        }

        public Icon Icon
        {
            get { return icon.Icon; }
            set { icon.Icon = value; }
        }

        public ContextMenu ContextMenu
        {
            get { return icon.ContextMenu; }
            set { icon.ContextMenu = value; }
        }

        public string Text
        {
            get { return icon.Text; }
            set { icon.Text = value; }
        }

        public bool Visible
        {
            get { return icon.Visible; }
            set { icon.Visible = value; }
        }

        public event EventHandler Click;
    }
}
