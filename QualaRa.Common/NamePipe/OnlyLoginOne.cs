using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;

namespace QualaRa.Common.NamePipe
{
    /// <summary>
    /// Single-instance check: the first copy of a program holds a named pipe named after it, and
    /// a second copy cannot open another.
    /// </summary>
    public static class OnlyLoginOne
    {
        private static NamedPipeServerStream _pipe;

        public static bool CheckCanLogin()
        {
            if (_pipe != null)
                return true;
            try
            {
                _pipe = new NamedPipeServerStream("QualaRa_" + Assembly.GetEntryAssembly()?.GetName().Name, PipeDirection.In, 1);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
