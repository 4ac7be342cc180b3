/*
 * Wraps one NLog logger and prefixes each message with the caller-set class name and a colon. Both
 * the constructor and SetClassName point the configuration's "logfile" file target at a
 * timestamped path under the logs folder, built once per instance. That target is shared, so the
 * most recent remap decides where every instance writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Helium.Abstractions.Interfaces;
using NLog;
using NLog.Config;
using NLog.Targets;
using HeliumConverter64.Helpers;
using HeliumConverter64.Bootstrapper;

namespace HeliumConverter64.Classes;

public class LogService : IImLog
{
    private readonly NLog.Logger _logger;
    private string _className = string.Empty;
    private string _activeLogFile = string.Empty;

    private const string LOG_NAME = "HeliumAudioConverter";

    public LogService()
    {
        _logger = LogManager.GetLogger(LOG_NAME);

        RemapFilename();
    }

    public void SetClassName(string className)
    {
        _className = className;
        RemapFilename();
    }

    private void RemapFilename()
    {
        // Without a loaded NLog configuration nothing is redirected, and the path stays unset
        // until a later call.
        if(LogManager.Configuration == null)
        {
            return;
        }

        EnsureLogFilename();

        var fileTarget = LogManager.Configuration.FindTargetByName("logfile") as FileTarget;

        if (fileTarget != null)
        {
            fileTarget.FileName = _activeLogFile;
        }
    }

    private void EnsureLogFilename()
    {
        // The name is fixed on first use, so a later SetClassName keeps writing to the same file.
        if (string.IsNullOrEmpty(_activeLogFile))
        {
            // Create our log filename.
            var date = DateTime.Now;
            // Zero-padded parts make names sort by time; a time of 9:05:07 ends the name with
            // "-09-05-07.txt".
            string file = $"hac-{date.Year:0000}-{date.Month:00}-{date.Day:00}-{date.Hour:00}-{date.Minute:00}-{date.Second:00}.txt";

            _activeLogFile = Path.Combine(AppPathsHelper.AppRootFolder, "logs", file);
        }
    }

    public void Debug(string message)
    {
        // A class name of Player and the message Started give "Player:Started"; with no class name
        // set, the text starts with a bare colon.
        _logger.Log(typeof(LogService), new LogEventInfo(LogLevel.Debug, LOG_NAME, _className + ":" + message));
    }

    public void Info(string message)
    {
        _logger.Log(typeof(LogService), new LogEventInfo(LogLevel.Info, LOG_NAME, _className + ":" + message));
    }

    public void Warning(string message)
    {
        _logger.Log(typeof(LogService), new LogEventInfo(LogLevel.Warn, LOG_NAME, _className + ":" + message));
    }

    public void Trace(string message)
    {
        _logger.Log(typeof(LogService), new LogEventInfo(LogLevel.Trace, LOG_NAME, _className + ":" + message));
    }

    public void Error(string message)
    {
        _logger.Log(typeof(LogService), new LogEventInfo(LogLevel.Error, LOG_NAME, _className + ":" + message));
    }

    public void Error(string message, Exception exception)
    {
        _logger.Log(typeof(LogService), new LogEventInfo(LogLevel.Error, LOG_NAME, _className + ":" + message) { Exception = exception });
    }

    public void Error(string message, Exception exception, Dictionary<string, string> props)
    {
        var logEvent = new LogEventInfo(LogLevel.Error, LOG_NAME, _className + ":" + message) { Exception = exception };
        foreach (var item in props)
        {
            logEvent.Properties[item.Key] = item.Value;
        }
        _logger.Log(typeof(LogService), logEvent);
    }
}
