/*
 * Decodes two charger signal flags from one register byte into an immutable snapshot.
 */
using System;
using BelnoRo.Core.Data;

namespace BelnoRo.Core.LowLevelInterface
{
    public class ExternInputs : ICloneable<ExternInputs>
    {
        /// <summary>
        /// These are bits 4 (0x10) and 5 (0x20); other bits of the register are ignored.
        /// </summary>
        private const byte SignalAInput = 1 << 4;
        private const byte SignalBInput = 1 << 5;

        public ExternInputs(byte dataRegister)
        {
            // A register of 0x30 sets both flags, while 0x10 sets only ChargerSignalA.
            ChargerSignalA = (dataRegister & SignalAInput) == SignalAInput;
            ChargerSignalB = (dataRegister & SignalBInput) == SignalBInput;
        }

        public bool ChargerSignalA { get; }
        public bool ChargerSignalB { get; }

        public override string ToString()
        {
            return $"ExternalInputs: ChA:{ChargerSignalA} - ChB:{ChargerSignalB}";
        }

        public ExternInputs Clone()
        {
            return (ExternInputs)MemberwiseClone();
        }
    }
}
