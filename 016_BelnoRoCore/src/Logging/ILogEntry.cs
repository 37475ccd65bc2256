/*
 * Describes one log record: its time, level, source, exception and unformatted message with
 * arguments.
 */
using System;

namespace BelnoRo.Core.Logging
{
	public interface ILogEntry
	{
		DateTime Time { get; }

		Level Level { get; }

		Source Source { get; }

		Exception Exception { get; }

		string Format { get; }

		object[] FormatArguments { get; }
	}
}
