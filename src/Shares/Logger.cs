/*
 * Static helpers that write one comma-separated line per entry (timestamp, level name, module,
 * message) through System.Diagnostics.Trace, so the output goes to whichever Trace listeners are
 * configured.
 */
using System;
using System.Diagnostics;

namespace AlmeVo.Shares
{
    public static class Logger
    {
        public static void Error(string message, string module)
        {
            WriteEntry(message, "error", module);
        }

        /// <summary>
        /// Only the exception's Message is logged; its stack trace and inner exceptions are
        /// dropped.
        /// </summary>
        public static void Error(Exception ex, string module)
        {
            WriteEntry(ex.Message, "error", module);
        }

        public static void Warning(string message,string module)
        {
            WriteEntry(message, "warning",module);
        }

        public static void Info(string message, string module)
        {
            WriteEntry(message, "info", module);
        }

        private static void WriteEntry(string message, string type,string module)
        {
            Trace.WriteLine(string.Format("{0},{1},{2},{3}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), type, module, message));
        }

        public static void Close()
        {
            Trace.Close();
        }

        
    }
}
