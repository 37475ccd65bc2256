/*
 * Immutable description of one database column: its CLR type, nullability, and primary-key and
 * auto-increment flags. The shorter constructors default to a nullable column that is not a key.
 */
using System;

namespace BelnoRo.Core.Data.DataBase
{
    
    public class SQLDataDescription : ISQLDataDescription
    {
        public SQLDataDescription(Type type) : this(type, true, false, false)
        {
        }

        public SQLDataDescription(Type type, bool canBeNull) : this(type, canBeNull, false, false)
        {
        }

        /// <summary>
        /// primaryKey is also passed as autoIncrement, so (typeof(int), false, true) gives an
        /// auto-incrementing key.
        /// </summary>
        public SQLDataDescription(Type type, bool canBeNull, bool primaryKey) : this(type, canBeNull, primaryKey, primaryKey)
        {
        }

        public SQLDataDescription(Type type, bool canBeNull, bool primaryKey, bool autoIncrement)
        {
            Type = type;
            CanBeNull = canBeNull;
            PrimaryKey = primaryKey;
            AutoIncrement = autoIncrement;
        }

        #region [ Interface ISQLDataDescription ]

        public Type Type { get; }

        public bool PrimaryKey { get; }

        public bool CanBeNull { get; }

        public bool AutoIncrement { get; }

        #endregion
    }
}
