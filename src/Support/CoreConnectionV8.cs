/*
 * Wraps a remote CORE web API behind the repository-manager interface, so callers can read, query,
 * upsert and delete items, exchange sync journals and run admin calls. Nearly every public method
 * first calls IsOnline, which runs Login; Login posts the stored credentials and then skips
 * further logins for five minutes. Requests go through the CoreConnector, and each async call is
 * blocked on with GetAwaiter().GetResult(). On the way out, ConvertToOldCore and
 * ChangeToOldRepoName map items and repository names to the server's field and entity names. On
 * the way in, ConvertToNewCoreItem copies server fields under the names callers read. Most
 * failures pass through HandleException, which turns "no connection" errors into
 * CoreOfflineException.
 */
using CORE.Repositories;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using CORE.Exceptions;
using CORE.Dashboard;
using CORE.Notifications;
using CORE.Synchronizing;
using Polly;
using CORE.Settings;
using CORE.Interfaces;
using CORE.RequestAndResponses;

namespace CORE.Support
{
    /// <summary>
    /// The handler for all repository items
    /// </summary>
    public class CoreConnectionV8 : IRepositoryManager, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Cache filled lazily by CoreSettings; it stays null while the server is unreachable, so
        /// the next read tries again.
        /// </summary>
        private ServiceSettings _serviceSettings;

        /// <summary>
        /// Cache for CurrentUser; Login sets it back to null after each successful sign-in so the
        /// user is fetched again for the new session.
        /// </summary>
        private UserInfo _currentUser;

        private ILogManager _logger;

        #endregion Private Fields

        #region Private Properties

        private string UserName { get; set; }

        private string Password { get; set; }

        private string CoreAPILocation { get; set; }

        /// <summary>
        /// Only ever switched to true: the constructor and Setup set it when true is passed, and a
        /// later Setup call with false leaves an earlier true in place.
        /// </summary>
        private bool UseOldLogin { get; set; } = false;

        /// <summary>
        /// Built by the constructor with arguments or by Setup; an instance made with the
        /// parameterless constructor has no connector until Setup runs.
        /// </summary>
        private SafeConnector CoreConnector { get; set; }

        private bool UseHandlerJson { get; set; }

        #endregion Private Properties

        #region Public Access

        /// <summary>
        /// Lazy accessor: the first read fetches settings from the server, and later reads reuse
        /// them. If the fetch returns null because the server is offline, nothing is stored and the
        /// next read fetches again.
        /// </summary>
        public ServiceSettings CoreSettings
        {
            get
            {
                if (_serviceSettings == null)
                    _serviceSettings = GetCoreSettings();

                return _serviceSettings;
            }
        }

        #endregion Public Access

        #region Constructor

        /// <summary>
        /// This is the handler for the LIMSConnect system to the CORE data.
        /// </summary>
        public CoreConnectionV8()
        {
        }

        #endregion Constructor

        #region Public Functions

        /// <summary>
        /// Stores the credentials and API location and builds the connector; no network call
        /// happens here, since the first login waits for the first IsOnline call.
        /// </summary>
        public CoreConnectionV8(string coreApiLocation, string userName, string password, bool useOldLogin = false, bool useHandlerJson = false)
        {
            UseHandlerJson = useHandlerJson;
            UserName = userName;
            Password = password;
            CoreAPILocation = coreApiLocation;

            if (useOldLogin)
                UseOldLogin = useOldLogin;

            CoreConnector = new SafeConnector(CurrentSessionInfo, CoreAPILocation, useHandlerJson: useHandlerJson);
        }

        /// <summary>
        /// Same steps as the constructor with arguments, for instances made with the parameterless
        /// constructor; calling it again replaces the connector.
        /// </summary>
        public virtual void Setup(string coreApiLocation, string userName, string password, bool useOldLogin = false, bool useHandlerJson = false)
        {
            UseHandlerJson = useHandlerJson;
            UserName = userName;
            Password = password;
            CoreAPILocation = coreApiLocation;

            if (useOldLogin)
                UseOldLogin = useOldLogin;

            CoreConnector = new SafeConnector(CurrentSessionInfo, CoreAPILocation, useHandlerJson: useHandlerJson);
        }

        /// <summary>
        /// IsOnline(true) throws when login fails, so the null return is reached only if that check
        /// returns false.
        /// </summary>
        public DashboardPageInfo GetDashboardPage()
        {
            if (!IsOnline(true))
                return null;

            return CoreConnector.GetAsync<DashboardPageInfo>("Admin/DashboardPageInfo").GetAwaiter().GetResult();
        }

        public string SetDashboardPage(DashboardPageInfo page)
        {
            if (!IsOnline(true))
                return null;

            return CoreConnector.PostAsync("Admin/DashboardPageInfo", page).GetAwaiter().GetResult();
        }

        public Dictionary<string, string> GetEncryptionKeys()
        {
            if (!IsOnline(true))
                return null;

            return CoreConnector.GetAsync<Dictionary<string, string>>("LimsConnect/EncryptionKeys").GetAwaiter().GetResult();
        }

        /// <summary>
        /// Posts the client name and value as a two-entry dictionary and returns the user the
        /// server matches to that client key.
        /// </summary>
        public virtual UserInfo GetUserInfoByClientKey(string keyName, string name)
        {
            if (!IsOnline(true))
                return null;

            try
            {
                var request = new Dictionary<string, string>();
                request.Add("ClientName", keyName);
                request.Add("Value", name);

                var response = CoreConnector.PostAsync<UserInfo>("Account/GetUserByClientKey", request).GetAwaiter().GetResult();
                return response;
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// Wraps one field/value pair in a filter and delegates to the list overload. A null value
        /// gives null, while any other value gives the first match or null when nothing matches.
        /// </summary>
        public virtual JObject FirstOrDefault(string repoName, string fieldName, object value)
        {
            var filter = new QueryFieldFilterInfo();
            filter.FieldName = fieldName;
            filter.Values = new List<object>() { value };

            var response = FirstOrDefault(repoName, new List<QueryFieldFilterInfo>() { filter });
            if (value == null)
                return null;

            return response;
        }

        /// <summary>
        /// Runs a page-one query of up to 100 rows and keeps only the first. It converts that row
        /// to a JObject and adds the client-side key and status aliases before returning it.
        /// </summary>
        public virtual JObject FirstOrDefault(string repoName, List<QueryFieldFilterInfo> filters)
        {
            if (!IsOnline(true))
                return null;

            var response = Query(repoName, filters);
            if (!response.Data.Any())
                return null;

            var newResponse = JObject.FromObject(response.Data.FirstOrDefault());
            ConvertToNewCoreItem(newResponse);
            return newResponse;
        }

        /// <summary>
        /// Maps caller-side repository names to the names the server's entity endpoints use; only
        /// "Report" is rewritten (to "Reporting"), and every other name passes through unchanged.
        /// </summary>
        public virtual string ChangeToOldRepoName(string repoName)
        {
            if (repoName == "Report")
                repoName = "Reporting";

            return repoName;
        }

        /// <summary>
        /// Inverse mapping for names coming back from the server; it currently returns its input
        /// unchanged.
        /// </summary>
        public virtual string ChangeFromOldRepoName(string repoName)
        {
            return repoName;
        }

        /// <summary>
        /// Typed form of the filter lookup; it relies on Query for the online check and returns
        /// default(T) when no row matches.
        /// </summary>
        public virtual T FirstOrDefault<T>(string repoName, List<QueryFieldFilterInfo> filters)
        {
            var response = Query(repoName, filters);
            if (!response.Data.Any())
                return default(T);

            var newResponse = JObject.FromObject(response.Data.FirstOrDefault());
            ConvertToNewCoreItem(newResponse);
            return newResponse.ToObject<T>();
        }

        /// <summary>
        /// Uses QueryFieldFilterInfo.EqualsValue for the filter and returns default(T) for a null
        /// value or no match.
        /// </summary>
        public virtual T FirstOrDefault<T>(string repoName, string fieldName, object value)
        {
            var filter = QueryFieldFilterInfo.EqualsValue(fieldName, value);
            var response = FirstOrDefault(repoName, new List<QueryFieldFilterInfo>() { filter });
            if (value == null || response == null)
                return default(T);

            return response.ToObject<T>();
        }

        /// <summary>
        /// Fetches one item by key from Entity/{repo}/{key}, using the server-side repository name,
        /// and adds the client-side aliases to the result.
        /// </summary>
        public virtual JObject Get(string repoName, string key)
        {
            if (!IsOnline(true))
                return null;
            try
            {
                repoName = ChangeToOldRepoName(repoName);
                var response = CoreConnector.GetAsync<JObject>("Entity/" + repoName + "/" + key).GetAwaiter().GetResult();
                ConvertToNewCoreItem(response);
                return response;
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// Requests a single row per page, because only TotalItems from the result is needed; that
        /// keeps the payload small while the server still counts every match.
        /// </summary>
        public virtual long Count(string repoName, List<QueryFieldFilterInfo> filters)
        {
            try
            {
                var filter = new QueryFilterInfo();
                filter.ResourceName = repoName;
                filter.NumberPerPage = 1;
                filter.PageNumber = 1;

                filter.Filters.AddRange(filters);

                var results = Query(filter);
                return results.TotalItems;
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// Adds client-side aliases to a server item in place, in both camel and Pascal casing. For
        /// example, {"limsKey":"A1","internalStatus":"Open"} gains "clientKey":"A1" and
        /// "portalStatus":"Open", and existing alias values are overwritten.
        /// </summary>
        private void ConvertToNewCoreItem(JObject response)
        {
            if (response == null)
                return;

            // The two key blocks differ only in casing, because the server may send either form.
            if (response.ContainsKey("limsKey"))
            {
                var limsKey = response["limsKey"].Value<string>();
                if (response.ContainsKey("clientKey"))
                    response["clientKey"] = limsKey;
                else
                    response.Add("clientKey", limsKey);
            }
            if (response.ContainsKey("LimsKey"))
            {
                var limsKey = response["LimsKey"].Value<string>();
                if (response.ContainsKey("ClientKey"))
                    response["ClientKey"] = limsKey;
                else
                    response.Add("ClientKey", limsKey);
            }
            // Status values are copied as strings into the PortalStatus name under the same
            // casing.
            if (response.ContainsKey("InternalStatus"))
            {
                var val = response["InternalStatus"].Value<string>();
                if (response.ContainsKey("PortalStatus"))
                    response["PortalStatus"] = val;
                else
                    response.Add("PortalStatus", val);
            }
            if (response.ContainsKey("internalStatus"))
            {
                var val = response["internalStatus"].Value<string>();
                if (response.ContainsKey("portalStatus"))
                    response["portalStatus"] = val;
                else
                    response.Add("portalStatus", val);
            }
        }

        /// <summary>
        /// Returns the requested Item from the CORE
        /// </summary>
        public virtual T Get<T>(string repoName, string key)
        {
            // Null from the JObject overload, whether from an offline check or a missing item,
            // becomes default(T) instead of a conversion error.
            var response = Get(repoName, key);
            if (response == null)
                return default(T);

            return response.ToObject<T>();
        }

        public virtual T GetByClientKey<T>(string repoName, string clientUniqueName, string clientKey)
        {
            var response = GetByClientKey(repoName, clientUniqueName, clientKey);
            if (response == null)
                return default(T);

            return response.ToObject<T>();
        }

        /// <summary>
        /// Looks an item up by the key a named client system uses for it, posting repository,
        /// client name and client key to the server; the result gets the same alias conversion as
        /// Get.
        /// </summary>
        public virtual JObject GetByClientKey(string repoName, string clientUniqueName, string clientKey)
        {
            if (!IsOnline(true))
                return null;

            try
            {
                repoName = ChangeToOldRepoName(repoName);
                var request = new ClientKeyRequest()
                {
                    RepositoryName = repoName,
                    ClientName = clientUniqueName,
                    ClientKey = clientKey
                };

                var response = CoreConnector.PostAsync<JObject>("LimsConnect/GetByClientKey", request).GetAwaiter().GetResult();
                ConvertToNewCoreItem(response);
                return response;
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// Posts the same request as GetByClientKey to an endpoint that, going by its route,
        /// creates an item when none matches. The response is checked for null before the alias
        /// conversion runs.
        /// </summary>
        public virtual JObject GetOrNewByClientKey(string repoName, string clientUniqueName, string clientKey)
        {
            if (!IsOnline(true))
                return null;

            try
            {
                repoName = ChangeToOldRepoName(repoName);
                var request = new ClientKeyRequest()
                {
                    RepositoryName = repoName,
                    ClientName = clientUniqueName,
                    ClientKey = clientKey
                };

                var response = CoreConnector.PostAsync<JObject>("LimsConnect/GetOrNewByClientKey", request).GetAwaiter().GetResult();
                if (response == null)
                    return null;

                ConvertToNewCoreItem(response);
                return response;
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        public virtual T GetOrNewByClientKey<T>(string repoName, string clientUniqueName, string clientKey)
        {
            var response = GetOrNewByClientKey(repoName, clientUniqueName, clientKey);
            if (response == null)
                return default(T);

            return response.ToObject<T>();
        }

        /// <summary>
        /// Returns a custom class holding the Application Name and the Client Code in the CORE
        /// </summary>
        /// <exception cref="Exception">Error retrieving the settings.</exception>
        public virtual ServiceSettings GetCoreSettings()
        {
            // Uses IsOnline(false), so an unreachable server gives null instead of an exception.
            // CoreSettings and ServiceCode depend on this to fall back quietly.
            if (!IsOnline(false))
                return null;

            try
            {
                var o = CoreConnector.GetAsync<JObject>("LimsConnect/GetServiceSettings").GetAwaiter().GetResult();
                var settings = new ServiceSettings();
                // ApplicationName and ServiceCode are both filled from the same clientCode field
                // of the response.
                settings.ApplicationName = o["clientCode"].Value<string>();
                settings.ServiceCode = o["clientCode"].Value<string>();
                settings.SupportEmailAddress = o["supportEmailAddress"].Value<string>();
                settings.WebSiteLink = o["webSiteLink"].Value<string>();

                return settings;
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// True after a successful Login and cleared by ResetLogin; together with LastLoginStamp it
        /// decides whether Login calls the server.
        /// </summary>
        private bool _isLoggedIn = false;
        /// <summary>
        /// Starts at MinValue, so the five-minute check in Login fails on the very first call and
        /// forces a sign-in.
        /// </summary>
        private DateTime LastLoginStamp { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Get the current User from the CORE
        /// </summary>
        public virtual UserInfo GetCurrentUser()
        {
            if (!IsOnline(true))
                return null;

            try
            {
                // Refreshes the cached user on each call, so this also refills what the
                // CurrentUser property returns.
                _currentUser = CoreConnector.GetAsync<UserInfo>("LimsConnect/GetCurrentUser").GetAwaiter().GetResult();
                return _currentUser;
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// Get the logger
        /// </summary>
        public virtual ILogManager GetLogger()
        {
            return _logger;
        }

        public virtual RepositoryListing GetRepositoryListing()
        {
            if (!IsOnline(true))
                return null;

            try
            {
                var resources = CoreConnector.GetAsync<RepositoryListing>("LimsConnect/GetSyncs").GetAwaiter().GetResult();
                return resources;
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// Delete an Item from the CORE
        /// </summary>
        public virtual void Delete(string repoName, string key)
        {
            if (!IsOnline(true))
                return;

            // The key is appended to the URL as given; only the repository name goes through the
            // old-name mapping.
            CoreConnector.DeleteAsync("Entity/" + ChangeToOldRepoName(repoName) + "/" + key).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Use the Core Email Servers to send an email
        /// </summary>
        public virtual void SendEmail(EmailSendRequest email)
        {
            // Uses the non-throwing online check, and any exception from the put is caught and
            // discarded, so sending email never reports failure to the caller.
            if (!IsOnline())
                return;

            try
            {
                CoreConnector.PutAsync("LimsConnect/SendEmail", email).GetAwaiter().GetResult();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Tell the CORE that we had an error that we want it to do something about it.
        /// </summary>
        public virtual void ReportError(string subject, string message)
        {
            // The recipient is left empty and the subject and message are passed on;
            // RecordErrorLog posts the item to the server's error endpoint.
            var email = new EmailItem();
            email.Subject = subject;
            email.To = "";
            email.Message = message;

            RecordErrorLog(email);
        }

        /// <summary>
        /// Tell the CORE that we had an error that we want it to do something about it.
        /// </summary>
        public virtual void RecordErrorLog(EmailItem email)
        {
            // Returns quietly when offline, but once the server is reachable, errors from the post
            // are rethrown through HandleException.
            if (!IsOnline())
                return;

            try
            {
                CoreConnector.PostAsync("LimsConnect/RecordError", email).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// Send the Journal to the CORE
        /// </summary>
        public virtual string SendJournal(JournalRecord journal)
        {
            // Returns an empty string when offline without throwing. Otherwise it returns the
            // server's reply with quote characters stripped, so a JSON string reply of "\"abc\""
            // comes back as abc.
            if (!IsOnline(true))
                return "";
            try
            {
                var response = CoreConnector.PutAsync("LimsConnect/FromClient", ConvertToSyncRecord(journal)).GetAwaiter().GetResult();
                return response.Replace("\"", "");
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// Builds the payload shape the server's FromClient endpoint takes from a journal record,
        /// using the server's repository name for LWPEntityName.
        /// </summary>
        public virtual JObject ConvertToSyncRecord(JournalRecord journal)
        {
            var obj = new Dictionary<string, object>();

            // Runs before journal.Keys is read into the payload, so the dictionary gets the keys
            // as they stand after SetKey.
            journal.SetKey(journal.From, journal.ItemKey);

            obj.Add("EntityObject", journal.RepoItem);
            obj.Add("Stamp", journal.Stamp);
            obj.Add("SyncFrom", journal.From);
            obj.Add("SyncTo", journal.To);
            obj.Add("ClientSyncId", journal.JournalRecordKey);
            obj.Add("LWPEntityName", ChangeToOldRepoName(journal.RepoName));
            obj.Add("Keys", journal.Keys);
            obj.Add("CrudAction", journal.CrudAction);
            obj.Add("Priority", journal.Priority);
            obj.Add("SyncFilePath", journal.JournalFilePath);

            // The dictionary holds the same JObject reference as journal.RepoItem, and
            // serialization happens only in the return statement below. The key renaming made here
            // therefore appears in the payload, and it also changes the caller's RepoItem.
            ConvertToOldCore(journal.RepoName, journal.RepoItem);

            return JObject.FromObject(obj);
        }

        public virtual List<JournalRecord> GetServiceJournals(int maxNumberToGet = 200)
        {
            if (!IsOnline(true))
                return new List<JournalRecord>();

            try
            {
                // Asks for at most maxNumberToGet journals (default 200) and maps each camel-cased
                // JSON row onto a JournalRecord by hand.
                var response = CoreConnector.GetAsync<List<JObject>>($"LimsConnect/GetSyncJournals/{maxNumberToGet}").GetAwaiter().GetResult();
                var records = new List<JournalRecord>();
                foreach (var item in response)
                {
                    var record = new JournalRecord();
                    record.CrudAction = item["crudAction"].Value<string>();
                    // ItemLocation and RepoName both come from lwpEntityName; RepoName is then run
                    // through ChangeFromOldRepoName.
                    record.ItemLocation = item["lwpEntityName"].Value<string>();
                    record.ItemKey = item["entityKey"].Value<string>();
                    record.JournalRecordKey = item["clientSyncId"].Value<string>();
                    record.RepoName = item["lwpEntityName"].Value<string>();
                    record.JournalFilePath = item["syncFilePath"].Value<string>();
                    // CoreKey gets the same value as ItemKey, since the server sends one entity
                    // key per row.
                    record.CoreKey = record.ItemKey;
                    record.RepoName = ChangeFromOldRepoName(record.RepoName);
                    records.Add(record);
                }
                return records;
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// Returns the server's runner list, capped at maxNumberToGet (default 50), or an empty
        /// list when the online check returns false.
        /// </summary>
        public virtual List<RunnerInfo> GetServiceRunners(int maxNumberToGet = 50)
        {
            if (!IsOnline(true))
                return new List<RunnerInfo>();

            try
            {
                var response = CoreConnector.GetAsync<List<RunnerInfo>>($"LimsConnect/GetSyncRunners/{maxNumberToGet}").GetAwaiter().GetResult();
                return response;
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// Archive the journal so that it does not attempt to send it again.
        /// </summary>
        public virtual bool ArchiveJournal(string serviceJournalKey)
        {
            // The online check's result is not used; a failed login throws from here before the
            // put runs.
            IsOnline(true);
            try
            {
                CoreConnector.PutAsync("LimsConnect/ArchiveJournal", serviceJournalKey).GetAwaiter().GetResult();
                return true;
            }
            catch (Exception ex)
            {
                // Connection failures rethrow the original exception so callers can tell offline
                // from a rejected archive, while any other failure is reported as false.
                var nex = HandleException(ex);
                if (nex is CoreOfflineException)
                    throw;
                return false;
            }
        }

        public virtual void ProcessNotifications()
        {
            if (!IsOnline(true))
                return;

            try
            {
                // Triggers server-side notification processing; exceptions propagate unchanged,
                // without HandleException.
                CoreConnector.GetAsync("LimsConnect/ProcessNotifications").GetAwaiter().GetResult();
            }
            catch
            {
                throw;
            }
        }

        public virtual void TellCoreToCleanUp()
        {
            if (!IsOnline(true))
                return;

            try
            {
                CoreConnector.GetAsync("LimsConnect/CleanUp").GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        public virtual bool IsUniqueValue(UniqueCheckRequest request)
        {
            // Posts to Entity/IsUniqueValue/{repo} after rewriting request.RepositoryName in
            // place, so the caller's request object is changed. The text reply is parsed with
            // Convert.ToBoolean, for example "true" gives true.
            if (!IsOnline(true))
                return true;

            try
            {
                request.RepositoryName = ChangeToOldRepoName(request.RepositoryName);
                var response = CoreConnector.PostAsync("Entity/IsUniqueValue/" + request.RepositoryName, request).GetAwaiter().GetResult();
                return Convert.ToBoolean(response);
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// Packs the field, value and current key into a UniqueCheckRequest; the current key
        /// presumably lets the server ignore the item being edited.
        /// </summary>
        public virtual bool IsUniqueValue(string repoName, string fieldName, object value, string currentKey)
        {
            var request = new UniqueCheckRequest();
            request.FieldName = fieldName;
            request.FieldValue = value;
            request.CurrentKey = currentKey;
            request.RepositoryName = repoName;

            return IsUniqueValue(request);
        }

        public virtual void SetLogger(ILogManager logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Posts the body to {controller}/{method} and returns the raw response text without
        /// wrapping errors through HandleException.
        /// </summary>
        public virtual string RunControllerPostMethod(string controllerName, string method, object bodyParameter)
        {
            if (!IsOnline(true))
                return null;

            var response = CoreConnector.PostAsync(controllerName + "/" + method, bodyParameter).GetAwaiter().GetResult();
            return response;
        }

        public virtual string RunControllerGetMethod(string controllerName, string method, List<string> parameters)
        {
            if (!IsOnline(true))
                return null;

            // Appends each parameter as a path segment, for example ("Admin","Users",["5","x"])
            // becomes Admin/Users/5/x; a null list gives just controller/method.
            var theUrl = controllerName + "/" + method;
            if (parameters != null)
            {
                foreach (var p in parameters)
                {
                    theUrl = theUrl + "/" + p;
                }
            }
            var response = CoreConnector.GetAsync(theUrl).GetAwaiter().GetResult();
            return response;
        }

        /// <summary>
        /// Central query path that every other query method ends in. It converts the filter, maps
        /// the repository name, and sends StaticData-prefixed keys to Data/GetData/{key}, while
        /// every other key goes to Data/Query.
        /// </summary>
        public virtual QueryResult Query(QueryFilterInfo filter)
        {
            if (!IsOnline(true))
                return null;

            try
            {
                var request = ConvertToDataRequestFilter(filter);

                request.DataRequestKey = ChangeToOldRepoName(request.DataRequestKey);

                if (request.DataRequestKey.StartsWith("StaticData"))
                    return CoreConnector.PostAsync<CORE.Repositories.QueryResult>("Data/GetData/" + request.DataRequestKey, request).GetAwaiter().GetResult();

                return CoreConnector.PostAsync<CORE.Repositories.QueryResult>("Data/Query", request).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        public virtual QueryResult GetData(string repoName, List<CORE.Repositories.QueryFieldFilterInfo> filters)
        {
            if (!IsOnline(true))
                return null;

            try
            {
                var filter = new CORE.Repositories.QueryFilterInfo();
                filter.ResourceName = repoName;
                // Always fetches the first page of 100 rows and always uses the Data/GetData
                // route, whatever the repository name starts with.
                filter.NumberPerPage = 100;
                filter.PageNumber = 1;
                filter.Filters.AddRange(filters);

                var request = ConvertToDataRequestFilter(filter);
                request.DataRequestKey = ChangeToOldRepoName(request.DataRequestKey);
                var results = CoreConnector.PostAsync<CORE.Repositories.QueryResult>("Data/GetData/" + request.DataRequestKey, request).GetAwaiter().GetResult();
                return results;
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// A two-argument call binds to this overload, not to the one with optional paging, because
        /// C# prefers the candidate that needs no default values; both build the same first page of
        /// 100.
        /// </summary>
        public virtual QueryResult Query(string repoName, List<QueryFieldFilterInfo> filters)
        {
            var filter = new QueryFilterInfo();
            filter.ResourceName = repoName;
            filter.NumberPerPage = 100;
            filter.PageNumber = 1;

            filter.Filters.AddRange(filters);

            return Query(filter);
        }

        /// <summary>
        /// Adds explicit paging to the same filter construction; pageNumber is passed through as
        /// given, starting at 1 in the defaults.
        /// </summary>
        public virtual QueryResult Query(string repoName, List<QueryFieldFilterInfo> filters, int numberPerPage = 100, int pageNumber = 1)
        {
            var filter = new QueryFilterInfo();
            filter.ResourceName = repoName;
            filter.NumberPerPage = numberPerPage;
            filter.PageNumber = pageNumber;

            filter.Filters.AddRange(filters);

            return Query(filter);
        }

        public virtual QueryResult Query(string repoName, string fieldName, object value, int numberPerPage = 100, int pageNumber = 1)
        {
            var filter = new QueryFilterInfo();
            filter.ResourceName = repoName;
            filter.NumberPerPage = numberPerPage;
            filter.PageNumber = pageNumber;

            filter.Filters.Add(QueryFieldFilterInfo.EqualsValue(fieldName, value));

            return Query(filter);
        }

        #endregion Public Functions

        #region Private Functions

        #region Properties

        /// <summary>
        /// Fetches the user on first read and after each new login, because Login sets the cache to
        /// null.
        /// </summary>
        private UserInfo CurrentUser
        {
            get
            {
                if (_currentUser == null)
                    GetCurrentUser();

                return _currentUser;
            }
        }

        #region Locked Down Properties

        /// <summary>
        /// Passed to the connector when it is built, and set to a fixed marker string after each
        /// successful login.
        /// </summary>
        private string CurrentSessionInfo { get; set; } = string.Empty;

        #endregion Locked Down Properties

        #endregion Private Access / properties

        #region Variables

        private string _serviceCode;

        #endregion Variables

        #region Properties

        /// <summary>
        /// Cached once a non-empty code has been read. While settings cannot be fetched it returns
        /// "Unknown" without caching, so a later read can still pick up the real code.
        /// </summary>
        public virtual string ServiceCode
        {
            get
            {
                if (string.IsNullOrEmpty(_serviceCode))
                {
                    if (CoreSettings == null)
                        return "Unknown";

                    _serviceCode = CoreSettings.ServiceCode;
                }

                return _serviceCode;
            }
        }

        #endregion Properties

        #region Functions

        /// <summary>
        /// Directory of the assembly that calls this getter, which can differ from the assembly
        /// that defines this class.
        /// </summary>
        public static string AppPath => Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);

        /// <summary>
        /// Records the link between a CORE item key and a client system's key with a put to
        /// UpsertClientKey. It returns true on success and rethrows errors through HandleException.
        /// </summary>
        public virtual bool UpsertClientKey(RepositoryItemKeyInfo info)
        {
            if (!IsOnline(true))
                return false;

            try
            {
                var item = new Dictionary<string, string>();
                item.Add("EntityName", ChangeToOldRepoName(info.RepoName));
                item.Add("ClientName", info.ClientName);
                item.Add("LWPKey", info.Key);
                item.Add("ClientKey", info.ClientKey);
                // SyncFileLocation is sent the caller-side repository name, while EntityName gets
                // the mapped name.
                item.Add("SyncFileLocation", info.RepoName);

                var location = "LimsConnect/UpsertClientKey";

                CoreConnector.PutAsync(location, item).GetAwaiter().GetResult();

                return true;
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        public virtual JObject EntityUpdate(string repoName, object item)
        {
            // Report items skip the entity route and go to the reporting endpoint, which does its
            // own online check.
            if (repoName == "Report")
                return AddReportToOldSystem(item);
            else if (repoName == "Reporting")
                return AddReportToOldSystem(item);

            if (!IsOnline(true))
                return null;

            try
            {
                var jItem = JObject.FromObject(item);
                ConvertToOldCore(repoName, jItem);
                var location = "Entity/" + repoName;
                // The repository name is used as given in the URL, and the text reply is parsed
                // into a JObject; a null reply throws, and HandleException then passes that error
                // on.
                var response = CoreConnector.PutAsync(location, jItem).GetAwaiter().GetResult();
                if (response == null)
                    throw new Exception("Error Updating the item, nothing was returned from the CORE.");
                else
                    return JObject.Parse(response);
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        public virtual JObject Upsert(string repoName, object item, bool journalize = true)
        {
            if (repoName == "Report")
                return AddReportToOldSystem(item);
            else if (repoName == "Reporting")
                return AddReportToOldSystem(item);

            if (!IsOnline(true))
                return null;

            try
            {
                var jItem = JObject.FromObject(item);
                ConvertToOldCore(repoName, jItem);

                var paramaters = new Dictionary<string, string>();
                paramaters.Add("EntityName", ChangeToOldRepoName(repoName));
                paramaters.Add("JsonObjectString", jItem.ToString());
                // The item travels as a JSON string, and the journal flag as bool.ToString(), so
                // true is sent as "True".
                paramaters.Add("RecordJournal", journalize.ToString());

                var api = $"LimsConnect/Upsert";
                var response = CoreConnector.PostAsync<JObject>(api, paramaters).GetAwaiter().GetResult();
                if (response == null)
                    throw new Exception("Error Updating the item, nothing was returned from the CORE.");

                return response;
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// Posts report data to the reporting controller and converts the typed ReportInfo reply
        /// back to a JObject, so callers of Upsert and EntityUpdate get the same return type.
        /// </summary>
        private JObject AddReportToOldSystem(object item)
        {
            if (!IsOnline(true))
                return null;

            try
            {
                var api = $"Reporting/AddReportInfoFromClient";
                var response = CoreConnector.PostAsync<ReportInfo>(api, item).GetAwaiter().GetResult();
                if (response == null)
                    throw new Exception("Error Updating the item, nothing was returned from the CORE.");

                return JObject.FromObject(response);
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// Sets a property using the casing the object already uses, judged by whether it has "Key"
        /// or "key". For example, with "Key" present, "attachedToLimsKey" is written as
        /// "AttachedToLimsKey". With neither present, the name is used exactly as passed.
        /// </summary>
        private void UpdateJOValue(JObject objectToupdate, string propertyName, JToken value)
        {
            var s = propertyName.Substring(0, 1);
            var isUpper = false;
            var theName = propertyName;

            //Determine if the type that we are given is uppercase or lowercase
            if (objectToupdate.ContainsKey("Key"))
                isUpper = true;
            else if (objectToupdate.ContainsKey("key"))
                isUpper = false;
            else
            {
                // No casing marker was found, so the property is set or added under the caller's
                // spelling.
                if (objectToupdate.ContainsKey(propertyName))
                    objectToupdate[propertyName] = value;
                else
                    objectToupdate.Add(propertyName, value);

                return;
            }
            if (isUpper)
                theName = s.ToUpper() + propertyName.Substring(1);
            else
                theName = s.ToLower() + propertyName.Substring(1);

            if (objectToupdate.ContainsKey(theName))
                objectToupdate[theName] = value;
            else
                objectToupdate.Add(theName, value);
        }

        private void ConvertToOldCore(string repoName, JObject jo)
        {
            // Copies the camel-case clientKey into limsKey before sending, the reverse of
            // ConvertToNewCoreItem; the Pascal-case names are not handled here.
            if (jo.Get("clientKey") != null)
            {
                var clientkey = jo.Get("clientKey").Value<string>();
                if (jo.Get("limsKey") != null)
                jo["limsKey"] = clientkey;
                else
                {
                    if (!jo.ContainsKey("limsKey"))
                        jo.Add("limsKey", clientkey);
                    else
                        jo["limsKey"] = clientkey;
                }
            }

            // Per-repository renames: Report items also carry attachedToClientKey over as
            // attachedToLimsKey, and Facility currently needs nothing.
            switch (repoName)
            {
                case "Report":
                    if (jo.ContainsKey("attachedToClientKey"))
                        UpdateJOValue(jo, "attachedToLimsKey", jo["attachedToClientKey"]);
                    break;

                case "Facility":
                    break;
            }
        }

        public virtual T Upsert<T>(string repoName, T item, bool journalize = true)
        {
            // The cast to object makes this call the non-generic Upsert instead of recursing into
            // itself.
            var response = Upsert(repoName, (object)item, journalize);
            if (response == null)
                return default(T);

            return response.ToObject<T>();
        }

        public void RestartService()
        {
            try
            {
                // Runs a non-throwing login first so a session exists if the server is reachable;
                // the restart post is attempted either way.
                IsOnline(false);
                CoreConnector.PostAsync("LimsConnect/RestartService", null).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }


        public virtual List<object> GetAllUsers()
        {
            if (!IsOnline(true))
                return null;

            try
            {
                var response = CoreConnector.GetAsync<List<object>>($"Admin/Users").GetAwaiter().GetResult();
                return response;
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        public virtual object UpdateUser(JObject user)
        {
            if (!IsOnline(true))
                return null;

            try
            {
                var api = $"Admin/User";
                var response = CoreConnector.PostAsync<JObject>(api, user).GetAwaiter().GetResult();
                return response;
            }
            catch (Exception ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// Forces the next Login call to sign in again by clearing the flag and moving the stamp
        /// back to MinValue.
        /// </summary>
        public virtual void ResetLogin()
        {
            LastLoginStamp = DateTime.MinValue;
            _isLoggedIn = false;
        }

        /// <summary>
        /// Every guarded method uses this as its gate. A failed login yields false when
        /// throwException is false; otherwise the CoreOfflineException from Login is rethrown
        /// unchanged.
        /// </summary>
        public virtual bool IsOnline(bool throwException = false)
        {
            try
            {
                Login();
                return true;
            }
            catch
            {
                if (!throwException)
                    return false;

                throw;
            }
        }

        /// <summary>
        /// Signs in at most once per five minutes. For example, after a login at 10:00, a call at
        /// 10:04 returns at once, while a call at 10:06 resets the state and posts the credentials
        /// again.
        /// </summary>
        private void Login()
        {
            //Check to see if the login time has expired and we need to login again.
            if (LastLoginStamp.AddMinutes(5) < DateTime.Now)
                ResetLogin();

            if (_isLoggedIn)
                return;

            var userName = UserName;
            var password = Password;

            try
            {
                // A stored password containing more than three '!' characters is passed through
                // DecodeString before use; any other password is sent as stored.
                if (password.Count(t => t == '!') > 3)
                    password = CORE.Encryption.TK5Cryptography.DecodeString(password);

                var item = new LoginRequest()
                {
                    UserName = userName,
                    Password = password
                };

                var signInTask = CoreConnector.PostAsync<JObject>("LoginPage/SyncLogin", item);
                var signInResult = signInTask.GetAwaiter().GetResult();
                // Compares the numeric result field with LoginResult.Success. Any other value
                // throws, and the catch below turns it into CoreOfflineException, so rejected
                // credentials look the same as an offline server to IsOnline.
                if (signInResult.Get("result").Value<int>() == Convert.ToInt32(CORE.Enums.LoginResult.Success))
                    CurrentSessionInfo = $"NotNeeded|NotNeeded";
                else
                    throw new AccessViolationException($"Could not login to the Core Server! ({signInResult.Get("ResultString")})");

                // The cached user is cleared so CurrentUser fetches the user for this session, and
                // the stamp starts the next five-minute window.
                _currentUser = null;
                _isLoggedIn = true;
                LastLoginStamp = DateTime.Now;
            }
            catch (Exception ex)
            {
                // Clears the login state so the next call tries again immediately instead of
                // waiting out the window.
                ResetLogin();
                var newEx = HandleException(ex);
                throw new CoreOfflineException($"[Login] - " + newEx.Message, newEx);
            }
        }

        #region Exceptions

        /// <summary>
        /// Used by most methods as "throw HandleException(ex)": it takes ex.GetInnerException(),
        /// wraps it in CoreOfflineException when its lower-cased message begins with "no connection
        /// could be made", and otherwise returns it unchanged.
        /// </summary>
        internal Exception HandleException(Exception ex)
        {
            //Check to see if we are offline if so handle it here.
            var nex = ex.GetInnerException();
            //Show CoreOffline Exception
            if (nex.Message.ToLower().StartsWith($"no connection could be made"))
                return new CoreOfflineException(nex.Message, nex);
            else
                return nex;
        }

        #endregion Exceptions

        #region Disposables

        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Managed references are dropped only on an explicit Dispose; the finalizer path only sets
        /// the flag, and repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _serviceSettings = null;
                    _currentUser = null;
                    _logger = null;
                }

                disposedValue = true;
            }
        }

        ~CoreConnectionV8()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        public virtual void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }

        #endregion Disposables

        #endregion Functions

        /// <summary>
        /// Copies query settings field by field into the request shape the Data endpoints take.
        /// Filters is assigned by reference, so later changes to either list show in both.
        /// </summary>
        public virtual DataRequestFilter ConvertToDataRequestFilter(QueryFilterInfo query)
        {
            var newOne = new DataRequestFilter();

            newOne.DataRequestKey = query.ResourceName;
            newOne.GlobalSearchValue = query.GlobalSearchValue;
            newOne.GroupBy = query.GroupBy;
            newOne.NumberPerPage = query.NumberPerPage; //for paging
            newOne.PageNumber = query.PageNumber; //for paging
            newOne.Ordering = query.Ordering; //for sorting
            newOne.Filters = query.Filters;

            return newOne;
        }

        /// <summary>
        /// Downloads a report by key and writes it to a new temporary file, returning the path. The
        /// file is renamed from its .tmp name to the same name ending in .pdf, for example
        /// tmpAB12.tmp becomes tmpAB12.pdf, and is left for the caller to delete.
        /// </summary>
        public string GetReport(string Key)
        {
            if (!IsOnline(true))
                return null;

            var byteArray = CoreConnector.GetByteArrayAsync("GetReportbyKey/" + Key).GetAwaiter().GetResult();
            var tempFile = Path.GetTempFileName();
            var filepath = Path.ChangeExtension(tempFile, "pdf");
            // The move overwrites any existing file of that .pdf name, and the bytes are then
            // written to the renamed file.
            File.Move(tempFile, filepath, true);
            File.WriteAllBytes(filepath, byteArray);

            return filepath;
        }

        /// <summary>
        /// Request body posted to Data/Query and Data/GetData; ConvertToDataRequestFilter sets the
        /// key, search, grouping, paging, ordering and filters, while GridViewKey, DetailsFilter
        /// and IsOnExport keep their defaults.
        /// </summary>
        public class DataRequestFilter
        {
            public virtual string DataRequestKey { get; set; }
            public virtual string GridViewKey { get; set; }
            /// <summary>
            /// These paging defaults apply only when the object is built directly;
            /// ConvertToDataRequestFilter always overwrites both with the query's values.
            /// </summary>
            public virtual int PageNumber { get; set; } = 0;
            public virtual int NumberPerPage { get; set; } = 50;
            public virtual string GlobalSearchValue { get; set; }

            public virtual DataRequestFilter DetailsFilter { get; set; }
            public virtual bool IsOnExport { get; set; }

            public virtual List<QueryOrderingInfo> Ordering { get; set; } = new List<QueryOrderingInfo>();

            public virtual List<QueryFieldFilterInfo> Filters { get; set; } = new List<QueryFieldFilterInfo>();

            public virtual List<string> GroupBy { get; set; } = new List<string>();
        }

        #endregion Private Functions
    }
}
