using BelnoRo.Core.Measurements;
using System.Collections.Generic;

namespace BelnoRo.Core.Plugins
{
	/// <summary>
	/// Turns stored plugin data into named values that can be validated, for display.
	/// </summary>
	public interface IDictifyableOutput
	{
		/// <summary>
		/// returns measurements readings after a Analysis
		/// </summary>
		Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode);

		/// <summary>
		/// for display purpouse only
		/// </summary>
		string GeneratorName { get; }
	}
}
