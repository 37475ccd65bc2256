/*
 * Forwards each ILogger call to the static core Logger, putting a "File <name>: " prefix in front
 * of the message; the prefix is built once in the constructor.
 */
using System;
using BelnoRo.Core;
using BelnoRo.Core.Logging;

namespace BelnoRo.Logic.Logging
{
	public class FileLogging : ILogger
	{	    
        private string _prefix;

	    public FileLogging(string name)
	    {
	        _prefix = Utils.Format("File {0}: ", name);
	    }

		public void Debug(Source source, string format, params object[] args)
		{
		    // The prefix is joined to the format string itself, so args still fill the format's
		    // own placeholders.
		    Core.Logging.Logger.Debug(source, _prefix + format, args);
		}

		public void Info(Source source, string format, params object[] args)
		{
			Core.Logging.Logger.Info(source, _prefix + format, args);
		}

		public void Warning(Source source, string format, params object[] args)
		{
			Core.Logging.Logger.Warning(source, _prefix + format, args);
		}

		public void Error(Source source, string format, params object[] args)
		{
			Core.Logging.Logger.Error(source, _prefix + format, args);
		}

		public LogFilter Filter { get; set; }

		public void LogException(Source source, Exception exception)
		{
			// Without a message, the prefix alone goes as the message text.
			Core.Logging.Logger.Log(source, exception, _prefix);
		}

		public void LogException(Source source, Exception exception, string message)
		{
            Core.Logging.Logger.Log(source, exception, _prefix + message);
        }

		public void LogException(Source source, Exception exception, string message, Level level)
		{
		}
	}
}
