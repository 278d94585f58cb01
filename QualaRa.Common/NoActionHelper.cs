using System;
using System.Runtime.InteropServices;
using System.Threading;
using Log.Common;

namespace QualaRa.Common
{
    public class NoActionEventArgs : EventArgs
    {
        /// <summary>
        /// True while keyboard or mouse input came within the idle time.
        /// </summary>
        public bool IsAction { get; set; }
    }

    /// <summary>
    /// Checks every checkInterval milliseconds whether the keyboard or mouse was used within the
    /// last noActionTime milliseconds, and reports the state after each check.
    /// </summary>
    public class NoActionHelper
    {
        private readonly int _checkInterval;
        private readonly long _noActionTime;
        private Timer _timer;

        public event EventHandler<NoActionEventArgs> NoActionStatusChanged;

        public NoActionHelper(int checkInterval, long noActionTime)
        {
            _checkInterval = checkInterval;
            _noActionTime = noActionTime;
        }

        public void StartCheck()
        {
            _timer = new Timer(_ => Check(), null, _checkInterval, _checkInterval);
        }

        private void Check()
        {
            try
            {
                var info = new LastInputInfo { Size = (uint)Marshal.SizeOf<LastInputInfo>() };
                if (!GetLastInputInfo(ref info))
                    return;
                // Both counts are milliseconds since system start and wrap together every 49.7 days.
                var idle = unchecked((uint)Environment.TickCount - info.Time);
                NoActionStatusChanged?.Invoke(this, new NoActionEventArgs { IsAction = idle < _noActionTime });
            }
            catch (Exception e)
            {
                LogHelper.Error(e, true);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LastInputInfo
        {
            public uint Size;
            public uint Time;
        }

        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LastInputInfo info);
    }
}
