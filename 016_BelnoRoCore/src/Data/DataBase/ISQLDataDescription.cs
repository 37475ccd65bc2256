/*
 * Column description for table layouts: type, primary key, nullability, auto increment.
 */
using System;

namespace BelnoRo.Core.Data.DataBase
{
    public interface ISQLDataDescription
    {
        Type Type { get; }

        bool PrimaryKey { get; }

        bool CanBeNull { get; }

        bool AutoIncrement { get; }
    }
}
