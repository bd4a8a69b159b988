/*
 * Every message is formatted as "[level] channel: text" and appended under a lock to one shared
 * buffer, which GetText returns. It is then written to standard error, and the Log and LogError
 * variants all pass through Write.
 */
using System;
using System.Text;

/// <summary>
/// Writes each line with its channel to standard error and keeps the text for the debug mail.
/// </summary>
public static class Logger
{
    public static class Filter
    {
        public const string AD_PLUGINS = "AD_PLUGINS";
    }

    private static readonly StringBuilder text = new StringBuilder();

    public static void Log(string message, string channel)
    {
        Write("LOG", channel, message);
    }

    public static void LogFormat(string format, string channel, params object[] args)
    {
        Write("LOG", channel, string.Format(format, args));
    }

    public static void LogError(string message, string channel = null)
    {
        Write("ERROR", channel, message);
    }

    public static void LogErrorFormat(string format, string channel, params object[] args)
    {
        Write("ERROR", channel, string.Format(format, args));
    }

    public static string GetText()
    {
        lock (text)
        {
            return text.ToString();
        }
    }

    private static void Write(string level, string channel, string message)
    {
        // A null channel prints as DEFAULT; for example, LogError("x") gives "[ERROR] DEFAULT: x".
        var line = string.Format("[{0}] {1}: {2}", level, channel ?? "DEFAULT", message);
        lock (text)
        {
            text.AppendLine(line);
        }
        // The console write is outside the lock, so lines from different threads can reach the
        // console in another order than in the buffer.
        Console.Error.WriteLine(line);
    }
}
