/*
 * Makes a window topmost and, unless IsAlways is turned off, keeps it on top. It does this by
 * re-toggling Topmost on a dispatcher timer once the window has loaded.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Mvvm.Common.WindowExtensions
{
    public static class TopMostExtensions
    {
        public static T SetTopMost<T>(this T t, Action<TopMostOption> optionAction = null) where T : Window
        {
            t.Topmost = true;
            var option = new TopMostOption();
            optionAction?.Invoke(option);
            if (!option.IsAlways) return t;

            // Windows that are already loaded start the timer at once; otherwise it starts on
            // Loaded.
            if (t.IsLoaded)
                SetWindowTopMost(t, option);
            else
                t.Loaded += (sender, args) => SetWindowTopMost(t, option);

            return t;
        }

        private static void SetWindowTopMost(Window window, TopMostOption option)
        {
            if (option.IsCancel) return;

            var isClose = false;
            window.Closed += (sender, args) =>
            {
                isClose = true;
            };
            var timer = new DispatcherTimer();
            timer.Tick += (sender, args) =>
            {
                // The timer stops itself once the window closes or Cancel is called on the shared
                // option.
                if (isClose || option.IsCancel)
                {
                    timer.Stop();
                    return;
                }

                // Minimized windows are skipped, but the timer keeps running.
                if (window.WindowState == WindowState.Minimized) return;
                // Setting Topmost to false and then true brings the window back to the front.
                window.Topmost = false;
                window.Topmost = true;
            };
            timer.Interval = option.CheckTopInterval;
            timer.Start();
        }
    }
}
