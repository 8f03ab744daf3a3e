// Stand-in for the maker's SupergeoUtility logging library (not served by any registry):
// writes the program's text log through log4net.
using System;
using log4net;

namespace SupergeoUtility.LOG
{
    public static class NormalTextLog
    {
        private static readonly ILog Log = LogManager.GetLogger("NormalTextLog");

        public static void Normal(string message, string source = null, string user = null)
        {
            Log.Info(Format(message, source, user));
        }

        public static void ErrorOccur(ref Exception ex, string source = null, string message = null, string user = null)
        {
            Log.Error(Format(message, source, user), ex);
        }

        private static string Format(string message, string source, string user)
        {
            return (string.IsNullOrEmpty(user) ? "" : user + " ") + (string.IsNullOrEmpty(source) ? "" : "[" + source + "] ") + message;
        }
    }
}
