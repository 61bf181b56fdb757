/*
 * Process-wide debug log. Init opens a text file named after the caller in the temp folder;
 * until then IsDebug is false and callers skip logging. Each line carries a timestamp and the
 * thread id; the Indent form tabs the message in.
 */
using System;
using System.IO;
using System.Threading;

namespace IXVEVO.SupportFramework.Common.Utilities
{
    public static class DebugLog
    {
        public enum IndentType
        {
            Indent
        }

        private static readonly object LogLock = new object();
        private static StreamWriter _writer;

        public static bool IsDebug
        {
            get
            {
                lock (LogLock)
                {
                    return _writer != null;
                }
            }
        }

        public static void Init(string name)
        {
            Init(name, true, true);
        }

        /// <summary>
        /// Opens (or reopens) the log file Path.GetTempPath()/name.log, appended to or replaced.
        /// </summary>
        public static void Init(string name, bool append, bool autoFlush)
        {
            lock (LogLock)
            {
                if (_writer != null)
                {
                    _writer.Dispose();
                }
                var stream = new FileStream(Path.Combine(Path.GetTempPath(), name + ".log"),
                    append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                _writer = new StreamWriter(stream) { AutoFlush = autoFlush };
            }
        }

        public static void LogDebugMessage(string message)
        {
            Write(message);
        }

        public static void LogDebugMessage(string message, IndentType indent)
        {
            Write("\t" + message);
        }

        public static void Flush(bool flushToDisk)
        {
            lock (LogLock)
            {
                if (_writer != null)
                {
                    _writer.Flush();
                    if (flushToDisk)
                    {
                        ((FileStream)_writer.BaseStream).Flush(true);
                    }
                }
            }
        }

        private static void Write(string message)
        {
            lock (LogLock)
            {
                if (_writer != null)
                {
                    _writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + Thread.CurrentThread.ManagedThreadId + "] " + message);
                }
            }
        }
    }
}
