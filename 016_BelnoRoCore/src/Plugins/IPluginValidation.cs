/*
 * Results of a plugin signature check: signed, properly signed, public key present, and valid.
 */
namespace BelnoRo.Core.Plugins
{
	public interface IPluginValidation
	{
		bool IsSigned { get; }

		bool ProperlySigned { get; }

		bool HasPublicKey { get; }

		bool Valid { get; }
	}
}
