using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BelnoRo.Core;

namespace BelnoRo.Logic
{
    /// <summary>
    /// A Class to serialize and deserialize the presistent variables
    /// </summary>
    [Serializable]
    public class PresistentVariablesSerializer
    {
        #region Fields

        //used by Dictionary automatically
        private Dictionary<string, PersistentVariable> _dict = new Dictionary<string, PersistentVariable>();

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PresistentVariablesSerializer"/> class.
        /// </summary>
        public PresistentVariablesSerializer()
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets/Sets the Dictionary
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, PersistentVariable> Dictionary
        {
            // Ignored by the XML serializer; the data is written through Variables instead.
            get
            {
                return _dict;
            }

            set
            {
                _dict = value;
            }
        }

        /// <summary>
        /// The Array of presistent Variables
        /// </summary>
        [XmlElement("Assembly")]
        public PersistentVariable[] Variables
        {
            // The XML holds an array of stores, one "Assembly" element per GUID.
            get
            {
                return _dict.Values.ToArray();
            }

            set
            {
                // The dictionary is refilled from the array; a duplicate GUID in the XML makes Add
                // throw.
                _dict.Clear();
                if (value == null) return;
                foreach (PersistentVariable mod in value)
                {
                    _dict.Add(mod.GUID, mod);
                }
            }
        }

        #endregion Properties
    }
}
