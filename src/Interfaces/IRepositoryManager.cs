/*
 * Declares the service-level entry point to repositories. It covers logging, settings, the current
 * user, email sending, the repository listing, and reads, queries, deletes and upserts addressed
 * by repository name, plus unique-value checks and error reporting. Reads return JObject, except
 * Get<T>, which deserializes into the caller's type. Upsert also hands the stored record back as a
 * JObject. Query has two forms: a QueryFilterInfo alone, or a repository name with a list of field
 * filters. As an IDisposable, an instance can be released with Dispose or a using block.
 */
using CORE.RequestAndResponses;
using CORE.Repositories;
using CORE.Settings;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CORE.Interfaces
{
    /// <summary>
    /// High level interface for providing CRUD operations for repositories,
    /// also it provides functionality and direct access to repositories. Methods
    /// that take 2 parameters for repoName and signature will always return a 
    /// weak typed JObject instance of the record.
    /// </summary>
    public interface IRepositoryManager : IDisposable
    {
        /// <summary>
        /// The services responses to a set of url API calls use the service code
        /// to desgignate the prefix of the url. THis prefix is usally already configured
        /// on gateway apps however,
        /// the dashboard will need to know this to pass control over to the portals which
        /// reside on the gateway.
        /// </summary>
        string ServiceCode { get; }
        /// <summary>
        /// Returns the ILogManager for this instance of the Rep Mgr
        /// </summary>
        /// <returns></returns>
        ILogManager GetLogger();
        /// <summary>
        /// Replaces the logger that GetLogger returns. This is the only setter on the interface, so
        /// the logger is the one member a caller can swap through it.
        /// </summary>
        void SetLogger(ILogManager logger);
        /// <summary>
        /// Return the Setting information regarding this service
        /// </summary>
        /// <returns></returns>
        ServiceSettings GetCoreSettings();
        /// <summary>
        /// Returns information regarding this manager current user information.
        /// Often used for logging.
        /// </summary>
        /// <returns></returns>
        UserInfo GetCurrentUser();



        /// <summary>
        /// Sends an email request through the email server that is integrated with this 
        /// management session instance. If the administrator has not configured an outlet
        /// for email messages, the send would fail.
        /// </summary>
        /// <param name="email"></param>
        void SendEmail(EmailSendRequest email);

        /// <summary>
        /// Returns the names of all the different repository names. This information should
        /// be stored in archived directly.
        /// </summary>
        /// <returns></returns>
        RepositoryListing GetRepositoryListing();
        /// <summary>
        /// Retrieved information from a repository by its primary unique key.
        /// </summary>
        /// <param name="repoName">The name of the repository. This can be found by processing the GetRepositoryListing --or-- using the RepositoryNames common static classes. </param>
        /// <param name="key">The unique key often saved within pacakges sent to the endpoint representitive record</param>
        /// <returns>A JSON package of the retrieved record.</returns>
        JObject Get(string repoName, string key);
        /// <summary>
        /// Retrieved information from a repository filter structure.
        /// </summary>
        /// <param name="repoName"></param>
        /// <param name="filters"></param>
        /// <returns></returns>
        JObject FirstOrDefault(string repoName, List<QueryFieldFilterInfo> filters);
        /// <summary>
        /// Retrieves a record from a repository.
        /// </summary>
        /// <typeparam name="T">A repository record type instance supplied to perform a deserialization on.</typeparam>
        /// <param name="repoName">The name of the repository. This can be found by processing the GetRepositoryListing --or-- using the RepositoryNames common static classes.</param>
        /// <param name="key">The unique key of the record of the repository.</param>
        /// <returns>An instance of T which equals data within the repository.</returns>
        T Get<T>(string repoName, string key);
        /// <summary>
        /// Performs a query against a database. Only a handful of the apis query parameters provide a 
        /// support interface for the dashboard clients,. However the cleint controls the loading of this call from the outside, along with
        /// the LINQ expression shoudl security parameters be different.
        /// </summary>
        /// <param name="filter">A instance of the filter that can be populated by a public interface via the Dashboard API</param>
        /// <returns></returns>
        QueryResult Query(QueryFilterInfo filter);
        /// <summary>
        /// Performs a query against a database. Only a handful of the apis query parameters provide a
        /// support interface for the dashboard clients,. However the cleint controls the loading of this call from the outside, along with
        /// the LINQ expression shoudl security parameters be different.
        /// </summary>
        /// <param name="repoName">The repository you wish to query</param>
        /// <param name="filters">The clause like structure you wish to query.</param>
        /// <returns></returns>
        QueryResult Query(string repoName, List<QueryFieldFilterInfo> filters);
        /// <summary>
        /// Returns a record from a repository by a client id and a client primary key.
        /// The client identification is used to set unique records in the system based on the key
        /// thats are used/
        /// </summary>
        /// <param name="repoName">The repository you wish to work against.</param>
        /// <param name="clientUniqueName">The clients unique identification name.</param>
        /// <param name="clientKey">The clients database key.</param>
        /// <returns>A weakly typed JObject record structure containing the persistant state of the record within the data store.</returns>
        JObject GetByClientKey(string repoName, string clientUniqueName, string clientKey);
        /// <summary>
        /// Performs a delete operation on a record by its key.
        /// </summary>
        /// <param name="repoName">The repository you wish to work against.</param>
        /// <param name="key">The key of the record you wish to remove.</param>
        void Delete(string repoName, string key);
        /// <summary>
        /// Performs an insert/update operation on a persistant data. Note this method will automatically handle serilazition and deserialization of types not the JObject.
        /// </summary>
        /// <param name="repoName">The repository you wish to work against.</param>
        /// <param name="item">The record you wish to upsert.</param>
        /// <returns></returns>
        JObject Upsert(string repoName, object item, bool journalize = true);

        /// <summary>
        /// Takes the whole check as a single UniqueCheckRequest and answers with a boolean, so any
        /// repository or field to check must travel inside that request.
        /// </summary>
        bool IsUniqueValue(UniqueCheckRequest request);

        /// <summary>
        /// Takes the subject and message as plain strings and returns nothing, so the caller gets
        /// no result telling whether the report went through.
        /// </summary>
        void ReportError(string subject, string message);
    }

}
