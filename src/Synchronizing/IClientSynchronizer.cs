namespace CORE.Synchronizing
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;

    using CORE.RequestAndResponses;

    public interface IClientSynchronizer : IDisposable
    {
        void Setup(ClientSynchronizerSetup setupInfo);
        void InformPersonal(SynchronizeProcessInfo info);
        void SetCurrentSyncInformation(SynchronizeProcessInfo info);
        List<JournalIndex> GetNextJournals();
        MessageResponse IsOnline { get; }
        void ProcessingJournal(string journalRecordKey);
        void ArchieveJournal(string journalRecordKey);
        KeyResponse AddNewItem(string repoName, string itemJson);
        KeyResponse UpdateItem(string repoName, string clientKey, string itemJson);
        MessageResponse DeleteItem(string repoName, string clientKey);

        /// <summary>
        /// This will take the coreJournal  item and apply updates to the current data for the item before it is uploaded.  
        /// For Speed of upload Used to take the core item and updating the json based on the journal information - done locally so we don't have to wait for upload. 
        /// </summary>
        JObject UpdateCoreJournalItem(JournalIndex journal, JObject coreItem);

        /// <summary>
        /// After the journal entry for this coreItem was downloaded, it executes this function. 
        /// The object and the journal are passed from the core item journal. 
        /// This allows you to apply some actions based on the journal after the item is updated at the server. 
        /// </summary>
        /// <param name="repoName">The repository the item belongs to</param>
        /// <param name="key">The key of the item that was just uploaded</param>
        /// <param name="coreItem">The core item that was just uploaded</param>
        void AfterUpdateToCoreItemJournal(string repoName, string key, JObject coreItem);
        void CleanUpArchives();
        string SupportEmailAddress { get; }
        void RunMethod(RunnerInfo runner);
        bool StopCoreJournals();
    }

}
