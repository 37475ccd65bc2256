using System;
using BelnoRo.BMS.PrilaLix.RegisterSets;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.PrilaLix.BmsRegisters {
    /// <summary>
    /// Base of the PrilaLix registers (the register design of the other BMS plug-ins): ReadMode holds
    /// the reads and displays the register takes part in; the value is stored as the base64 of its bytes.
    /// </summary>
    [Serializable]
    public abstract class BmsRegister {
        protected BmsRegister(Registers reg, ReadMode mode, string name) {
            Register = reg;
            ReadMode = mode;
            Name = name;
        }

        public abstract byte Length { get; }
        public Registers Register { get; }
        public ReadMode ReadMode { get; }
        public string Name { get; }

        public abstract string Serialize();

        public abstract void Deserialize(string value);

        public void MakeReadable(out string name, out string value) {
            name = Name;
            value = ToString();
        }
    }

    /// <summary>
    /// A register holding one parsed value; Compose gives the bytes that _TryParse reads back.
    /// </summary>
    [Serializable]
    public abstract class BmsRegister<T> : BmsRegister {
        protected BmsRegister(Registers reg, ReadMode mode, string name) : base(reg, mode, name) { }

        public T Value { get; set; }

        protected abstract T _TryParse(byte[] data);

        protected abstract byte[] Compose(T value);

        public override string Serialize() {
            return Convert.ToBase64String(Compose(Value));
        }

        public override void Deserialize(string value) {
            Value = _TryParse(Convert.FromBase64String(value));
        }
    }
}
