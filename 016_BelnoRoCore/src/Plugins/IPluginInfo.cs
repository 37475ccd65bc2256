/*
 * Descriptive facts about a plugin, including its file path, full assembly name, and signing and
 * validation flags.
 */
namespace BelnoRo.Core.Plugins
{
	public interface IPluginInfo
	{
		string Name { get; }

		string GUID { get; }

		string Description { get; }

		string Author { get; }

		string Version { get; }

		string FilePath { get; }

		string FullAssemblyName { get; }

		bool Signed { get; }

		bool Validated { get; }
	}
}
