/*
 * Logs messages through Unity's Debug log, each prefixed with its writer's name in brackets.
 * GGLogger caches one LogWriter per name, so every caller asking for the same name shares one
 * writer. The per-level methods all pass into Log, which picks Unity's log call by level.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Logger
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Critical,
        Custom
    }

    /// <summary>
    /// Hands out one log writer per owner name; the writers log through UnityEngine.Debug.
    /// </summary>
    public static class GGLogger
    {
        /// <summary>
        /// Keyed by owner name, filled the first time a name is asked for, and never emptied.
        /// </summary>
        private static readonly Dictionary<string, LogWriter> writers = new Dictionary<string, LogWriter>();

        public static LogWriter GetLogWriter(Type owner)
        {
            // Uses the type's short Name, so types with the same name in different namespaces
            // share one writer.
            return GetLogWriter(owner.Name);
        }

        public static LogWriter GetLogWriter(string name)
        {
            LogWriter writer;
            if (!writers.TryGetValue(name, out writer))
            {
                writer = new LogWriter(name);
                writers[name] = writer;
            }
            return writer;
        }
    }

    public class LogWriter
    {
        private readonly string name;

        public LogWriter(string name)
        {
            this.name = name;
        }

        public void Debug(string message)
        {
            Log(LogLevel.Debug, message);
        }

        public void Info(string message)
        {
            Log(LogLevel.Info, message);
        }

        public void Warning(string message)
        {
            Log(LogLevel.Warning, message);
        }

        public void Critical(string message)
        {
            Log(LogLevel.Critical, message);
        }

        /// <summary>
        /// Warning and Critical go to Unity's warning and error logs; a colour wraps the message in
        /// a rich-text color tag.
        /// </summary>
        public void Log(LogLevel level, string message, string color = null)
        {
            // Example: writer "Store", message "done" and color "red" give "[Store]
            // <color=red>done</color>".
            string line = "[" + name + "] " + (color == null ? message : "<color=" + color + ">" + message + "</color>");
            switch (level)
            {
            case LogLevel.Warning:
                UnityEngine.Debug.LogWarning(line);
                break;
            case LogLevel.Critical:
                UnityEngine.Debug.LogError(line);
                break;
            // Debug, Info and Custom all go to Unity's plain log.
            default:
                UnityEngine.Debug.Log(line);
                break;
            }
        }
    }
}
