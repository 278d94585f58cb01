// Stand-in for the Hardcodet.NotifyIcon.Wpf package's TaskbarIcon (not served by any registry):
// the H.NotifyIcon.Wpf tray icon under the old name.
using System;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
    {
        /// <summary>
        /// An icon declared in resources is never loaded into a window, so it is created here once
        /// its XAML properties are set.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            ForceCreate(false);
        }
    }
}
