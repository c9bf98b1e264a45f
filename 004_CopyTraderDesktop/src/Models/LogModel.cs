/*
 * A log entry that is stamped with the local time when it is created.
 */
using System;

using Microsoft.Extensions.Logging;

namespace CopyTrader.Desktop.Models;

public sealed record LogModel
{
    public DateTime DateTime { get; private set; }
    public LogLevel Level { get; private set; }
    public string Message { get; private set; }
    public bool WriteToFile { get; private set; }

    internal LogModel(
        LogLevel level,
        string message,
        bool writeToFile = true)
    {
        // Local time, not UTC. Record equality compares this value too, so two entries made at
        // different moments differ.
        DateTime = DateTime.Now;
        Level = level;
        Message = message;
        WriteToFile = writeToFile;
    }

    /// <summary>
    /// Every factory leaves writeToFile true. Only the internal constructor can set it false.
    /// </summary>
    public static LogModel Error(string message) => new(LogLevel.Error, message);
    public static LogModel Info(string message) => new(LogLevel.Information, message);
    public static LogModel Warning(string message) => new(LogLevel.Warning, message);
    public static LogModel Debug(string message) => new(LogLevel.Debug, message);
}
