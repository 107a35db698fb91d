/*
 * Declares what a business manager exposes: a logger, service settings, access to named
 * repositories, subscriptions to their before and after action events, typed update and fetch
 * calls, and audit recording.
 */
using System;
using System.Collections.Generic;
using CORE.Repositories;
using CORE.Settings;

namespace CORE.Interfaces
{
    /// <summary>
    /// Business managers should implement this interface to allow for granular
    /// DI Factory registery instances of the manager.
    /// </summary>
    public interface IBusinessManager
    {
        ILogManager Logger { get; }
        ServiceSettings Settings { get; }
        IRepository GetRepository(string repositoryName);
        /// <summary>
        /// Each subscribe call has an unsubscribe counterpart that takes the same repository name
        /// and action.
        /// </summary>
        void SubscribeToAfterActionEvents(string repositoryName, Action<RepositoryAfterActionEventArg> action);
        void SubscribeToBeforeActionEvents(string repositoryName, Action<RepositoryBeforeActionEventArg> action);
        void UnSubscribeToAfterActionEvent(string repositoryName, Action<RepositoryAfterActionEventArg> action);
        void UnSubscribeToBeforeActionEvent(string repositoryName, Action<RepositoryBeforeActionEventArg> action);
        T Update<T>(string repositoryName, T item);
        List<T> Fetch<T>(string repositoryName, QueryFieldFilterInfo oneFilter);
        List<T> Fetch<T>(string repositoryName, List<QueryFieldFilterInfo> filters);
        void RecordAudit(AuditTrailInfo info);
    }
}
