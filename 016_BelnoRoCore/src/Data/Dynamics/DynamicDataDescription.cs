/*
 * Describes a two-axis data series, where the X and Y quantities each have a DynamicDataTypes
 * value and an optional label, and maps it to and from a database row. Display properties
 * (multiplier, name, unit, full description) are computed on every read through
 * DynamicDataTranslator, so a type the translator does not map throws there. GetTableLayout and
 * GetDatabaseValues give the column schema and the values under the same field names.
 * CreateFromDatabaseReader reads a row back and validates the stored enum numbers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BelnoRo.Core.Data.DataBase;

namespace BelnoRo.Core.Data.Dynamics
{
    public sealed class DynamicDataDescription : IDynamicDataDescription, IDatabaseObject<IDynamicDataDescription>
    {
        /// <summary>
        /// Table name and version reported through IDatabaseObject.
        /// </summary>
        private const string _TableName = "DynamicDataDescription";
        private const int _TableVersion = 1;

        private const string FieldID = "DynamicDataID";

        private const string FieldXType = "XType";
        private const string FieldYType = "YType";
        private const string FieldXName = "XName";
        private const string FieldYName = "YName";
        private int _id;
        private DynamicDataTypes _yType;

        private DynamicDataTypes _xType;

        private string _xName;

        private string _yName;

        /// <summary>
        /// Only the parameterless constructor sets these to true; the other constructors leave them
        /// false.
        /// </summary>
        private bool _xSyncByApplication;
        private bool _ySyncByApplication;

        #region [  CTor/DTor  ]

        public DynamicDataDescription()
        {
            _xSyncByApplication = _ySyncByApplication = true;
        }

        /// <summary>
        /// X defaults to TimeStamp with no label when only a Y type is given.
        /// </summary>
        public DynamicDataDescription(DynamicDataTypes yType)
            : this(yType, null, DynamicDataTypes.TimeStamp, null)
        {
        }

        public DynamicDataDescription(DynamicDataTypes yType, string yName)
            : this(yType, yName, DynamicDataTypes.TimeStamp, null)
        {
        }

        public DynamicDataDescription(DynamicDataTypes yType, DynamicDataTypes xType)
            : this(yType, null, xType, null)
        {
        }

        public DynamicDataDescription(DynamicDataTypes yType, string yName, DynamicDataTypes xType, string xName)
        {
            _yType = yType;
            _yName = yName;

            _xType = xType;
            _xName = xName;
        }

        #endregion

        #region [  Properties  ]

        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string XName
        {
            get { return _xName; }
            set { _xName = value; }
        }

        public string YName
        {
            get { return _yName; }
            set { _yName = value; }
        }

        public DynamicDataTypes XType
        {
            get { return _xType; }
            set { _xType = value; }
        }

        public DynamicDataTypes YType
        {
            get { return _yType; }
            set { _yType = value; }
        }

        public bool XMustBeSetByApplication
        {
            get { return _xSyncByApplication; }
            set { _xSyncByApplication = value; }
        }

        public bool YMustBeSetByApplication
        {
            get { return _ySyncByApplication; }
            set { _ySyncByApplication = value; }
        }

        /// <summary>
        /// Multiplier for the X type, for example 1 for TimeStamp and 1000 for Voltage. Throws
        /// NotSupportedException for a type the translator does not map.
        /// </summary>
        public int XMultiplier
        {
            get { return DynamicDataTranslator.Multiplier(_xType); }
        }

        public int YMultiplier
        {
            get { return DynamicDataTranslator.Multiplier(_yType); }
        }

        public string XTypeName
        {
            get { return DynamicDataTranslator.TypeName(_xType); }
        }

        public string YTypeName
        {
            get { return DynamicDataTranslator.TypeName(_yType); }
        }

        public string XTypeUnit
        {
            get { return DynamicDataTranslator.TypeUnit(_xType); }
        }

        public string YTypeUnit
        {
            get { return DynamicDataTranslator.TypeUnit(_yType); }
        }

        public string XTypeNameWithUnit
        {
            get { return DynamicDataTranslator.TypeNameWithUnit(_xType); }
        }

        public string YTypeNameWithUnit
        {
            get { return DynamicDataTranslator.TypeNameWithUnit(_yType); }
        }

        /// <summary>
        /// Storage type for X values: ulong for the time types and double for the measured
        /// quantities.
        /// </summary>
        private Type Type
        {
            get { return DynamicDataTranslator.Type(_xType); }
        }

        private Type YAxisType
        {
            get { return DynamicDataTranslator.Type(_yType); }
        }

        /// <summary>
        /// With a label, the label and the with-unit text are joined by a space; only a null label
        /// yields the bare with-unit text, so an empty label still gets a leading space.
        /// </summary>
        public string XFullDescription
        {
            get { return _xName == null ? XTypeNameWithUnit : Utils.Format("{0} {1}", _xName, XTypeNameWithUnit); }
        }

        public string YFullDescription
        {
            get { return _yName == null ? YTypeNameWithUnit : Utils.Format("{0} {1}", _yName, YTypeNameWithUnit); }
        }

        #endregion

        #region [  Methods  ]

        public override string ToString()
        {
            // Null names print as empty text.
            return Utils.Format("DynamicDataDescription ({0}) (X: {1} {2} ; Y: {3} {4})", _id, _xName ?? "", _xType, _yName ?? "", _yType);
        }

        #endregion

        #region [ Interface IDatabaseObject ]

        public string TableName
        {
            get { return _TableName; }
        }

        public int TableVersion
        {
            get { return _TableVersion; }
        }

        /// <summary>
        /// The ID column is a non-null primary key without auto-increment. The type columns are
        /// non-null ints holding the enum number, and the name columns are nullable strings.
        /// </summary>
        public IDictionary<string, ISQLDataDescription> GetTableLayout()
        {
            return new Dictionary<string, ISQLDataDescription>
            {
                {FieldID, new SQLDataDescription(typeof (int), false, true, false)},
                {FieldXType, new SQLDataDescription(typeof (int), false)},
                {FieldYType, new SQLDataDescription(typeof (int), false) },
                {FieldXName, new SQLDataDescription(typeof (string))},
                {FieldYName, new SQLDataDescription(typeof (string)) }
            };
        }

        /// <summary>
        /// XType and YType are stored as enum values, which the layout declares as int columns.
        /// </summary>
        public IDictionary<string, object> GetDatabaseValues()
        {
            return new Dictionary<string, object>
            {
                {FieldID, ID},
                {FieldXType, XType},
                {FieldYType, YType},
                {FieldXName, XName},
                {FieldYName, YName }
            };
        }

        /// <summary>
        /// Null name columns become null labels. The type columns must hold numbers defined in
        /// DynamicDataTypes, or ConvertDynamicDataType throws.
        /// </summary>
        public IDynamicDataDescription CreateFromDatabaseReader(IDataReader reader)
        {
            return CreateFromDatabaseValues(reader.GetInt32(reader.GetOrdinal(FieldID)),
                                            reader.GetInt32(reader.GetOrdinal(FieldYType)), reader.IsDBNull(reader.GetOrdinal(FieldYName)) ? null : reader.GetString(reader.GetOrdinal(FieldYName)),
                                            reader.GetInt32(reader.GetOrdinal(FieldXType)), reader.IsDBNull(reader.GetOrdinal(FieldXName)) ? null : reader.GetString(reader.GetOrdinal(FieldXName)));
        }

        /// <summary>
        /// Creates a valid DynamicDataDescription based upon the given values
        /// </summary>
        /// <param name="id"> ID </param>
        /// <param name="yDBType"> Y type as a number of the enumerator </param>
        /// <param name="yName"> Y label </param>
        /// <param name="xDBType"> X type as a number of the enumerator  </param>
        /// <param name="xName"> X label </param>
        /// <returns></returns>
        private IDynamicDataDescription CreateFromDatabaseValues(int id, int yDBType, string yName,
                                                                 int xDBType, string xName)
        {
            var xType = ConvertDynamicDataType(xDBType);
            var yType = ConvertDynamicDataType(yDBType);

            // The ID is written straight to the field. The sync flags stay false, since this
            // constructor does not set them.
            var obj = new DynamicDataDescription(yType, yName, xType, xName)
            {
                _id = id,
            };

            return obj;
        }

        private static DynamicDataTypes ConvertDynamicDataType(int value)
        {
            // Enum.IsDefined rejects a stored number that has no matching member, instead of
            // letting it through as an out-of-range enum value.
            if (!Enum.IsDefined(typeof (DynamicDataTypes), value))
            {
                throw new InvalidTypeException(Utils.Format("The value {0} does not exists in enumerator {1}", value,
                                                            typeof (DynamicDataTypes)));
            }

            return (DynamicDataTypes) value;
        }

        #endregion
    }
}
