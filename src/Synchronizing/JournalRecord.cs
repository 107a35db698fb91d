#region

using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

#endregion

namespace CORE.Synchronizing
{
    /// <summary>
    /// One change to a record, sent between a client and the CORE.
    /// </summary>
    public class JournalRecord
    {
        public string JournalRecordKey { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string RepoName { get; set; }
        public string ItemLocation { get; set; }
        public string ItemKey { get; set; }
        public string CoreKey { get; set; }
        public JObject RepoItem { get; set; }
        public string CrudAction { get; set; }
        public int Priority { get; set; }
        public DateTime Stamp { get; set; } = DateTime.UtcNow;
        public string JournalFilePath { get; set; }

        /// <summary>
        /// The record's key in each system: name -> key
        /// </summary>
        public Dictionary<string, string> Keys { get; set; } = new Dictionary<string, string>();

        public void SetKey(string name, string key)
        {
            Keys[name] = key;
        }
    }
}
