using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BelnoRo.Core.Data;

namespace BelnoRo.Logic
{
    [Serializable]
    public class PersistentVariable : IVariableStore
    {
        #region Fields

        private string _guid;

        private readonly Dictionary<string, PersistentModuleVariable> _variables =
            new Dictionary<string, PersistentModuleVariable>();

        #endregion Fields

        /// <summary>
        /// Needed by the XML serializer; the guid is then filled from the attribute.
        /// </summary>
        public PersistentVariable() : this("")
        {
        }

        public PersistentVariable(string guid)
        {
            _guid = guid;
        }

        #region Properties

        /// <summary>
        /// Gets/sets the Guid of the VariableStore
        /// </summary>
        [XmlAttribute("guid")]
        public string GUID
        {
            get
            {
                return _guid;
            }

            set
            {
                _guid = value;
            }
        }

        /// <summary>
        /// Gets the Count of Keys in the Variable Store
        /// </summary>
        [XmlIgnore]
        public int Count
        {
            get
            {
                return _variables.Count;
            }
        }

        /// <summary>
        /// Gets the Array of Variables
        /// </summary>
        [XmlElement("Variable")]
        public PersistentModuleVariable[] Variables
        {
            get
            {
                return _variables.Values.ToArray();
            }

            // A duplicate key in the XML throws on Add and stops the load.
            set
            {
                _variables.Clear();
                if (value == null) return;
                foreach (var item in value)
                    _variables.Add(item.Key, item);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets the value at the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public string GetValue(string key)
        {
            PersistentModuleVariable val;
            if (_variables.TryGetValue(key, out val))
                return val.Value;

            return null;
        }

        /// <summary>
        /// Removes the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public bool RemoveKey(string key)
        {
            return _variables.Remove(key);
        }

        private bool ValueChanged(string key, string nstr)
        {
            string ostr;
            if (!TryGetValue(key, out ostr))
                ostr = "";
            nstr = nstr ?? "";
            // Missing and null both count as empty, so setting null on a missing key reports no
            // change.
            return !ostr.Equals(nstr);
        }

        public bool SetValue(string key, string value)
        {
            //if the key exists
            //if the value is null or empty, remove the key
            //else replace the value
            //if the key doesn't exist
            //if the value is not null or empty, add it.
            var alreadyexsists = KeyExists(key);
            var keychanged = ValueChanged(key, value);

            // Setting null or empty removes the key, so an empty value is never stored.
            if (alreadyexsists && string.IsNullOrEmpty(value))
            {
                RemoveKey(key);
            }
            else if (!string.IsNullOrEmpty(value))
            {
                _variables[key] = new PersistentModuleVariable(key, value);
            }

            // The result compares with the old value; for example "a" set to "a" returns false and
            // saves nothing.
            return keychanged;
        }

        /// <summary>
        /// Determines whether the specified key exists.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>
        ///   <c>true</c> if the specified key exists; otherwise, <c>false</c>.
        /// </returns>
        public bool KeyExists(string key)
        {
            return _variables.ContainsKey(key);
        }

        /// <summary>
        /// Gets the value at the specified key, or null if there is no value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public bool TryGetValue(string key, out string value)
        {
            value = GetValue(key);
            // The value is null for a missing key, and the result tells a missing key from a
            // stored one.
            return _variables.ContainsKey(key);
        }

        #endregion Methods
    }
}
