/*
 * Settings for SetTopMost: the check interval defaults to one second and IsAlways to true, and
 * Cancel stops the refresh timer.
 */
using System;

namespace Mvvm.Common.WindowExtensions
{
    public class TopMostOption
    {
        internal bool IsCancel { get; private set; }

        public void Cancel()
        {
            IsCancel = true;
        }

        public TimeSpan CheckTopInterval { get; set; } = TimeSpan.FromSeconds(1);

        public bool IsAlways { get; set; } = true;
    }
}
