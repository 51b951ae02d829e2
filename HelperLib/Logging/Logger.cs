/*
 * Static helpers that write to System.Diagnostics.Trace under a category: Alert and WriteException
 * always write, while the Profile overloads write a SQL text, a result count or an error message
 * only when SQLProfilerEnabled is true.
 */
using System;
using System.Diagnostics;

namespace HelperLib.Logging
{
    /// <summary>
    /// Writes alerts, exceptions and, while SQLProfilerEnabled is set, SQL profiling lines to Trace.
    /// </summary>
    public static class Logger
    {
        public static bool SQLProfilerEnabled { get; set; }

        public static void Profile(string sql)
        {
            if (SQLProfilerEnabled) Trace.WriteLine(sql, "SQL");
        }
        public static void Profile(int count)
        {
            if (SQLProfilerEnabled) Trace.WriteLine(count, "SQL result");
        }
        public static void Profile(Exception ex)
        {
            // Only the message goes out here, not the full ToString that WriteException writes.
            if (SQLProfilerEnabled) Trace.WriteLine(ex.Message, "SQL error");
        }
        public static void Alert(string message)
        {
            Trace.WriteLine(message, "Alert");
        }
        public static void WriteException(Exception ex)
        {
            Trace.WriteLine(ex.ToString(), "Exception");
        }
    }
}
