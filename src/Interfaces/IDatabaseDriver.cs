/*
 * Declares a typed storage driver for one record type. It covers reads by key or client key,
 * filtered lookups, counts and queries, and delete and upsert calls that report success as a
 * boolean.
 */
using System;
using System.Collections.Generic;
using CORE.Repositories;

namespace CORE.Interfaces
{
    public interface IDatabaseDriver<T>
    {
        IEnumerable<T> GetAll();
        T GetByClientKey(string clientName, string clientKey);
        T Get(string key);
        T FirstOrDefault(List<QueryFieldFilterInfo> filters);
        long Count(List<QueryFieldFilterInfo> filters = null);
        QueryResult Query(QueryFilterInfo query);
        QueryResult Query(List<QueryFieldFilterInfo> filters);
        bool Delete(string key);
        bool Upsert(T record);
        DateTime GetStamp();
    }

}
