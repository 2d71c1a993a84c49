// Stand-in for the host platform's logger: writes to the console.
using System;

namespace JetBrains.Util.Logging
{
  public enum LoggingLevel { ERROR, WARN }

  public static class Logger
  {
    public static void LogMessage(LoggingLevel level, string format, params object[] args)
    {
      Console.WriteLine("[{0}] {1}", level, args.Length == 0 ? format : string.Format(format, args));
    }

    public static void LogError(string format, params object[] args) { LogMessage(LoggingLevel.ERROR, format, args); }

    public static void LogException(Exception exception) { LogMessage(LoggingLevel.ERROR, "{0}", exception); }
    public static void LogException(string message, Exception exception) { LogMessage(LoggingLevel.ERROR, "{0} {1}", message, exception); }

    // Runs the action; an exception is logged and swallowed.
    public static void Catch(Action action)
    {
      try { action(); }
      catch (Exception e) { LogException(e); }
    }

    // Runs the action; an exception is logged as a warning and ignored.
    public static void CatchIgnore(Action action)
    {
      try { action(); }
      catch (Exception e) { LogMessage(LoggingLevel.WARN, "{0}", e); }
    }
  }
}
