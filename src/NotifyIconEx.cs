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

        public event EventHandler Click
        {
            add { icon.Click += value; }
            remove { icon.Click -= value; }
        }
    }
}
