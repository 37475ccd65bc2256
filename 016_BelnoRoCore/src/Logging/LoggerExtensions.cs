using System;

namespace BelnoRo.Core.Logging
{
    /// <summary>
    /// Short forms of the ILogger calls: Log for exceptions, LogDebug to LogError for lines.
    /// </summary>
    public static class LoggerExtensions
    {
        public static void Log(this ILogger logger, Source source, Exception exception) => logger.LogException(source, exception);

        public static void Log(this ILogger logger, Source source, Exception exception, string message) => logger.LogException(source, exception, message);

        public static void Log(this ILogger logger, Source source, Exception exception, string message, Level level) => logger.LogException(source, exception, message, level);

        public static void LogDebug(this ILogger logger, Source source, string format, params object[] args) => logger.Debug(source, format, args);

        public static void LogInfo(this ILogger logger, Source source, string format, params object[] args) => logger.Info(source, format, args);

        public static void LogWarning(this ILogger logger, Source source, string format, params object[] args) => logger.Warning(source, format, args);

        public static void LogError(this ILogger logger, Source source, string format, params object[] args) => logger.Error(source, format, args);
    }
}
