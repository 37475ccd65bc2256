/*
 * Casts a Registers value to the byte used as its address.
 */
namespace BelnoRo.BMS.EvvaVex.RegisterSets {
	public static class RegistersExtensions {
		public static byte GetAddress(this Registers self) {
			return (byte)self;
		}
	}
}
