/*
 * Appends one timestamped, pipe-separated line per call to QuickLog.txt in the application's base
 * directory, creating the file when absent.
 */
using System;
using System.IO;

namespace SMSPanel.Common
{
    public static class QuickLog
    {
        public static void Log(string title, string message, string details)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QuickLog.txt");
            File.AppendAllText(path, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} | {title} | {message} | {details}{Environment.NewLine}");
        }
    }
}
