namespace BelnoRo.BMS.Torlerio.BmsRegisters
{
    using System;
    using Core.Plugins;
    using RegisterSets;

    /// <summary>
    /// A Smart Battery word of the Torlerio BMS. ReadMode holds the reads and displays the register
    /// takes part in. The raw bytes last read are what is stored, so that a stored value is parsed
    /// again like a read.
    /// </summary>
    [Serializable]
    public abstract class BmsRegister
    {
        private const string DefaultString = "--- not collected ---";

        protected BmsRegister(Registers reg, ReadMode mode, string name)
        {
            Register = reg;
            ReadMode = mode;
            Name = name;
        }

        public Registers Register { get; }
        public ReadMode ReadMode { get; }
        public string Name { get; }

        /// <summary>
        /// Every Torlerio register is a word.
        /// </summary>
        public byte Length => 2;

        public byte[] RawReadValue { get; private set; }

        /// <summary>
        /// False when the bytes give no value; the register then keeps what it had.
        /// </summary>
        public bool TryParse(byte[] data)
        {
            try
            {
                Parse(data);
            }
            catch (Exception)
            {
                return false;
            }
            RawReadValue = data;
            return true;
        }

        protected abstract void Parse(byte[] data);

        /// <summary>
        /// A register never read throws here and is left out of the export.
        /// </summary>
        public string Serialize()
        {
            return Convert.ToBase64String(RawReadValue);
        }

        public void Deserialize(string value)
        {
            TryParse(Convert.FromBase64String(value));
        }

        public void MakeReadable(out string name, out string value)
        {
            name = Name;
            value = RawReadValue == null ? DefaultString : ToString();
        }
    }

    /// <summary>
    /// A register holding one parsed value.
    /// </summary>
    [Serializable]
    public abstract class BmsRegister<T> : BmsRegister
    {
        protected BmsRegister(Registers reg, ReadMode mode, string name) : base(reg, mode, name) { }

        public T Value { get; private set; }

        protected override void Parse(byte[] data)
        {
            Value = _TryParse(data);
        }

        protected abstract T _TryParse(byte[] data);
    }
}
