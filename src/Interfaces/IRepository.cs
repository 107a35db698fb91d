/*
 * Declares an untyped repository. It covers setup and startup, reads that return object, filtered
 * counts and queries, reflection over the record type, upserts from objects or JSON, removal, and
 * journaling from clients. Add, update and delete each have a before and after event pair that
 * subscribers can attach to.
 */
using CORE.Repositories;
using CORE.Synchronizing;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace CORE.Interfaces
{
    public interface IRepository
    {
        bool IsReady { get; set; }
        bool HotStampByDefault { get; set; }
        /// <summary>
        /// HotDate is read-only, unlike IsReady and HotStampByDefault.
        /// </summary>
        DateTime HotDate { get; }

        event EventHandler<RepositoryBeforeActionEventArg> OnBeforeAdd;
        event EventHandler<RepositoryAfterActionEventArg> OnAfterAdd;

        event EventHandler<RepositoryBeforeActionEventArg> OnBeforeUpdate;
        event EventHandler<RepositoryAfterActionEventArg> OnAfterUpdate;

        event EventHandler<RepositoryBeforeActionEventArg> OnBeforeDelete;
        event EventHandler<RepositoryAfterActionEventArg> OnAfterDelete;


        void Startup();
        void Setup(string uniqueRepoName, IServiceProvider services, bool useHotDate = true);
        IEnumerable<object> GetAll();
        object Get(string key);
        object FirstOrDefault(List<QueryFieldFilterInfo> filters);
        object GetByClientKey(string clientName, string key);
        object GetRecord(object item);
        long GetCount(List<QueryFieldFilterInfo> filters);
        object GetNewRecord();
        QueryResult Query(List<QueryFieldFilterInfo> filters);
        QueryResult Query(QueryFilterInfo query);
        Type GetRecordType();
        PropertyInfo GetFieldPropertyInfo(string fieldName);
        /// <summary>
        /// Upsert comes in three forms: a plain object, a JObject, and an object with an explicit
        /// canJournalize flag.
        /// </summary>
        object Upsert(object item);
        object Upsert(JObject item);

        object Upsert(object item, bool canJournalize);
        object Remove(string key);

        string JournalFromClient(JournalRecord info);
    }

}
