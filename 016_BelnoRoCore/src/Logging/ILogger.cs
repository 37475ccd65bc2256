/*
 * Defines logging per Source at four severities using format strings with arguments, plus
 * exception logging overloads and a settable filter.
 */
using System;

namespace BelnoRo.Core.Logging
{
	public interface ILogger
	{
		void Debug(Source source, string format, params object[] args);

		void Info(Source source, string format, params object[] args);

		void Warning(Source source, string format, params object[] args);

		void Error(Source source, string format, params object[] args);

		void LogException(Source source, Exception exception);

		void LogException(Source source, Exception exception, string message);

		/// <summary>
		/// This is the fullest overload and the only one that lets the caller choose the Level.
		/// </summary>
		void LogException(Source source, Exception exception, string message, Level level);

		LogFilter Filter { get; set; }
	}
}
