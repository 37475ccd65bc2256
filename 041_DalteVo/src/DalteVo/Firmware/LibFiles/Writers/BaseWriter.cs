using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters;

namespace DalteVo.Firmware.LibFiles.Writers
{
	/// <summary>
	/// The key handling that every output writer provides: a writer generates or loads the key set
	/// of its cipher and keeps the keys it loaded.
	/// </summary>
	public abstract class BaseWriter
	{
		public abstract void GenerateKey(SecureBootloaderParameters keys);

		public abstract bool LoadKeys(SecureBootloaderParameters keys);

		public abstract string Name { get; }

		public abstract byte[] MasterKey { get; }

		public abstract byte[] InternalSignatureKey { get; }

		public abstract byte[] ExternalSignatureKey { get; }

		public abstract byte[] UnlockKey { get; }
	}
}
