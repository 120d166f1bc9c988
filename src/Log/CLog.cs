/*
 * Handles messages in three ways. CLog appends time-stamped lines to a log file. Feedback collects
 * rows in a list shared by the whole process. MessageManager sends each message to the rows, the
 * log, or both, according to its flags. Rows stay in the list until CleanContent clears them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace SYDATO.Import.Log
{
    /// <summary>
    /// Appends log lines to Log/{logName}.log under the config root.
    /// </summary>
    public static class CLog
    {
        private static readonly object locker = new object();

        public static void WriteLog(StackTrace stackTrace, string message, string logName = "log")
        {
            // The file name and line number are only filled in when the frame carries source
            // information; otherwise they are written as empty and 0.
            StackFrame frame = stackTrace.GetFrame(0);
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}({2}) {3}{4}", DateTime.Now,
                frame == null ? "" : frame.GetFileName(), frame == null ? 0 : frame.GetFileLineNumber(), message, Environment.NewLine);
            // Passing "" as the app name makes the path root/Log/{logName}.log.
            string file = JsonConfig.jsonbase.GetEapCommAppCfgDIR("Log", logName + ".log", "");
            // The lock keeps appends from threads of this process from interleaving.
            lock (locker)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.AppendAllText(file, line);
            }
        }
    }

    /// <summary>
    /// The message rows that the host shows after a run.
    /// </summary>
    public static class Feedback
    {
        private static readonly List<string[]> rows = new List<string[]>();

        public static List<string[]> Rows
        {
            get { return rows; }
        }

        public static void CleanContent()
        {
            rows.Clear();
        }

        public static void WriteFeedBack(string[] row)
        {
            rows.Add(row);
        }
    }

    /// <summary>
    /// Sends a message to the host's rows and/or the log, as its type says.
    /// </summary>
    public static class MessageManager
    {
        /// <summary>
        /// The flags can be combined: Display|Log (6) goes to both places, while DocCheckin on its
        /// own (1) sends nothing from this class.
        /// </summary>
        [Flags]
        public enum MessageType
        {
            DocCheckin = 1,
            Display = 2,
            Log = 4
        }

        public static void SendMessageToWindow(string title, string message, MessageType type)
        {
            if ((type & MessageType.Display) != 0)
            {
                // The row has three cells, and the middle cell is left empty.
                Feedback.WriteFeedBack(new string[] { title, string.Empty, message });
            }
            if ((type & MessageType.Log) != 0)
            {
                // Frame 1 skips this method, so the log line shows the caller's file and line
                // number.
                CLog.WriteLog(new StackTrace(new StackFrame(1, true)), title + ": " + message);
            }
        }
    }
}
