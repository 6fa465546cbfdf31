// Stand-in for the SimpleLogger package, which no registry serves here: appends a time-stamped line
// to a log file in the working directory.
using System;
using System.IO;

namespace SimpleLogger
{
    public static class SimpleLog
    {
        public static string LogFile = "SimpleLog.log";

        public static void Info(string message, bool useBackgroundTask = true)
        {
            File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " Info " + message + Environment.NewLine);
        }
    }
}
