/*
 * Extension methods that make a window topmost and, by default, keep reasserting that once a
 * second until the window closes.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace QualaRa.View
{
    static class WindowExtensions
    {
        /// <summary>
        /// With isAlways false, only the Topmost flag is set. Otherwise the timer starts now if the
        /// window is loaded, or on its Loaded event.
        /// </summary>
        public static T SetTopMost<T>(this T t, bool isAlways = true) where T : Window
        {
            t.Topmost = true;
            if (!isAlways)
                return t;

            if (t.IsLoaded)
            {
                SetWindowTopMost(t);
            }
            else
            {
                t.Loaded += (sender, args) => { SetWindowTopMost(t); };
            }

            return t;
        }

        private static void SetWindowTopMost(Window window)
        {
            var isClose = false;
            window.Closed += delegate { isClose = true; };
            var timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Start();
            timer.Tick += delegate
            {
                if (isClose)
                {
                    timer.Stop();
                }

                if (window.WindowState != WindowState.Minimized)
                {
                    // Setting Topmost to false and back to true puts the window above other
                    // topmost windows again. A minimized window is skipped.
                    window.Topmost = false;
                    window.Topmost = true;
                }
            };
        }
    }
}
