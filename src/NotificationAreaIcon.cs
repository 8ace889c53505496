using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace redJSBuilder
{
    /// <summary>
    /// The icon in the notification area. It sits in the window and shows nothing there; its
    /// menu items come from XAML, and every balloon goes through notifyIcon.
    /// </summary>
    public class NotificationAreaIcon : FrameworkElement
    {
        public static System.Windows.Forms.NotifyIcon notifyIcon = new System.Windows.Forms.NotifyIcon();

        public List<System.Windows.Forms.MenuItem> MenuItems { get; } = new List<System.Windows.Forms.MenuItem>();

        public event MouseButtonEventHandler MouseDoubleClick;

        protected override void OnInitialized(EventArgs e)
        {
            // Initialized, not Loaded: a window started hidden in the tray is never loaded.
            base.OnInitialized(e);
            notifyIcon.Icon = System.Drawing.SystemIcons.Application; // placeholder, the project has no icon
            notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(MenuItems.ToArray());
            notifyIcon.MouseDoubleClick += notifyIcon_MouseDoubleClick;
            notifyIcon.Visible = true;
        }

        private void notifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (MouseDoubleClick == null) return;
            MouseButton button;
            switch (e.Button)
            {
                case System.Windows.Forms.MouseButtons.Right: button = MouseButton.Right; break;
                case System.Windows.Forms.MouseButtons.Middle: button = MouseButton.Middle; break;
                case System.Windows.Forms.MouseButtons.XButton1: button = MouseButton.XButton1; break;
                case System.Windows.Forms.MouseButtons.XButton2: button = MouseButton.XButton2; break;
                default: button = MouseButton.Left; break;
            }
            MouseDoubleClick(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, button));
        }
    }
}
