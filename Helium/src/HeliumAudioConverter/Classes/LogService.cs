/*
 * Implements ILog on NLog, writing every message under one logger name with the current class name
 * and a colon in front, e.g. "Main:Started", or ":Started" while no class name is set.
 * Construction and SetClassName both point the "logfile" file target at the logs folder under the
 * application root, using HacGlobal.Instance.LogFilename as the file name. The container holds one
 * shared instance, so SetClassName changes the prefix for every caller.
 */
using Helium.Abstractions.Interfaces;
using HeliumAudioConverter.Helpers;
using NLog;
using NLog.Targets;
using System;
using System.Collections.Generic;
using System.IO;

namespace HeliumAudioConverter.Classes
{
    public class LogService : ILog
    {
        private readonly Logger _logger;

        private const string LOG_NAME = "HeliumAudioConverter";

        private string className = string.Empty;

        public LogService()
        {
            this._logger = LogManager.GetLogger(LOG_NAME);
            this.remapFilename();
        }

        public void Error(string message, Exception exception, IList<KeyValuePair<string, string>> extraData)
        {
            LogEventInfo le = new LogEventInfo(NLog.LogLevel.Error, LOG_NAME, this.className + ":" + message);
            le.Exception = exception;
            // Each extra pair becomes an event property, and a repeated key keeps the last value;
            // a null list throws before anything is logged.
            foreach (KeyValuePair<string, string> item in extraData)
            {
                le.Properties[item.Key] = item.Value;
            }
            // Passing LogService as the wrapper type lets NLog skip this class when it records the
            // call site.
            _logger.Log(typeof(LogService), le);
        }

        String logFilename = String.Empty;

        public void SetClassName(string className)
        {
            this.className = className;
            this.remapFilename();
        }

        private void remapFilename()
        {
            // Needs the active NLog configuration to contain a FileTarget named "logfile";
            // otherwise the cast gives null and setting FileName throws. Changing the target
            // affects every logger that writes to it.
            FileTarget fileTarget = LogManager.Configuration.FindTargetByName("logfile") as FileTarget;
            string logsFolder = Path.Combine(AppPathsHelper.AppRootFolder, "logs");
            string logFile = Path.Combine(logsFolder, HacGlobal.Instance.LogFilename);
            fileTarget.FileName = logFile;
        }

        public void Debug(string message)
        {
            LogEventInfo le = new LogEventInfo(NLog.LogLevel.Debug, LOG_NAME, this.className + ":" + message);
            _logger.Log(typeof(LogService), le);
        }

        public void Info(string message)
        {
            LogEventInfo le = new LogEventInfo(NLog.LogLevel.Info, LOG_NAME, this.className + ":" + message);
            _logger.Log(typeof(LogService), le);
        }

        public void Warning(string message)
        {
            LogEventInfo le = new LogEventInfo(NLog.LogLevel.Warn, LOG_NAME, this.className + ":" + message);
            _logger.Log(typeof(LogService), le);
        }

        public void Trace(string message)
        {
            LogEventInfo le = new LogEventInfo(NLog.LogLevel.Trace, LOG_NAME, this.className + ":" + message);
            _logger.Log(typeof(LogService), le);
        }

        public void Error(string message)
        {
            LogEventInfo le = new LogEventInfo(NLog.LogLevel.Error, LOG_NAME, this.className + ":" + message);
            _logger.Log(typeof(LogService), le);
        }

        public void Error(string message, Exception exception)
        {
            LogEventInfo le = new LogEventInfo(NLog.LogLevel.Error, LOG_NAME, this.className + ":" + message);
            le.Exception = exception;
            _logger.Log(typeof(LogService), le);
        }

        public void Error(string message, Exception exception, Dictionary<string, string> props)
        {
            LogEventInfo le = new LogEventInfo(NLog.LogLevel.Error, LOG_NAME, this.className + ":" + message);
            le.Exception = exception;
            // Same as the list overload, but dictionary keys are already unique.
            foreach (KeyValuePair<string, string> item in props)
            {
                le.Properties[item.Key] = item.Value;
            }
            _logger.Log(typeof(LogService), le);
        }
    }
}
