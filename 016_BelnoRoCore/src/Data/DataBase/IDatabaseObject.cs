/*
 * Self-referencing contract for table-stored types: table name and version, column layout, values
 * to store, and rebuilding an instance from a reader.
 */
using System.Collections.Generic;
using System.Data;

namespace BelnoRo.Core.Data.DataBase
{
    public interface IDatabaseObject<T> where T : IDatabaseObject<T>
    {
        string TableName { get; }

        int TableVersion { get; }

        IDictionary<string, ISQLDataDescription> GetTableLayout();

        IDictionary<string, object> GetDatabaseValues();

        T CreateFromDatabaseReader(IDataReader reader);
    }
}
