/*
 * Base class for repository records, holding identity, timestamps, errors and a per-client key
 * map. The Key setter upper-cases the key and clears the cached encoded form, which KeyEncoded
 * rebuilds on its next read. ClientKey is a packed string of <client|key> pairs joined by '*'.
 * KeysAsDictionary parses that string, and UpsertClientKey edits the parsed map and writes it back
 * through RemakeClientKey. The virtual upsert and delete hooks let subclasses cancel an operation
 * or block journaling, and by default they allow both.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using CORE.Enums;
using CORE.ExtensionMethods;
using CORE.Interfaces;
using CORE.Encryption;
using Newtonsoft.Json;

#endregion

namespace CORE.Repositories
{
    public class BaseRepositoryItem
    {
        public Guid Id { get; set; } = Guid.Empty;
        public string ModelKey { get; set; }
        public virtual string Prefix { get; set; } = string.Empty;

        /// <summary>
        /// _keyEncoded caches the encoded form of _key and is reset whenever Key changes.
        /// </summary>
        private string _key = string.Empty;
        private string _keyEncoded = string.Empty;

        [IndexProperty()]
        public string ClientKey { get; set; } = string.Empty;

        [IndexProperty()]
        public DateTime Stamp { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Marked as a unique index property. Null becomes an empty string and any other value is
        /// upper-cased, so "ab12" is stored as "AB12".
        /// </summary>
        [IndexProperty(true)]
        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                if (value != null)
                    _key = value.ToUpper();
                else
                    _key = string.Empty;
                // Clearing the cache forces KeyEncoded to re-encode the new key on its next read.
                _keyEncoded = string.Empty;
            }
        }

        public string KeyEncoded
        {
            get
            {
                // Encodes on demand with the EncodeString extension and caches the result. An
                // empty Key yields an empty result, and a value assigned directly is kept until
                // Key is set again.
                if (string.IsNullOrEmpty(_keyEncoded) && !string.IsNullOrEmpty(Key))
                    _keyEncoded = Key.EncodeString();
                return _keyEncoded;
            }
            set
            {
                _keyEncoded = value;
            }
        }

        public DateTime CreationDate { get; set; } = DateTime.UtcNow;

        private char spliter
        {
            get { return '*'; }
        }

        /// <summary>
        /// Looks up this item's key for one client. The client name is lower-cased, and a client
        /// that is not present gives an empty string.
        /// </summary>
        public string GetClientKey(string clientName)
        {
            string key = clientName.ToLower();
            Dictionary<string, string> keys = KeysAsDictionary;
            {
                if (keys.ContainsKey(key))
                    return keys[key];
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Adds or replaces one client's key in the packed ClientKey string. Any entry under an
        /// empty client name is dropped before the rebuild, and segments without '|' are lost
        /// because the parser skips them.
        /// </summary>
        public void UpsertClientKey(string clientName, string key)
        {
            Dictionary<string, string> keys = KeysAsDictionary;
            {
                string clientKey = clientName.ToLower();

                if (keys.ContainsKey(clientKey))
                {
                    keys[clientKey] = key;
                }
                else
                {
                    keys.Add(clientKey, key);

                }
                if(keys.ContainsKey(""))
                    keys.Remove("");

                RemakeClientKey(keys);
            }
        }

        /// <summary>
        /// Alias for the whole raw ClientKey string, not for one client's entry.
        /// </summary>
        public string LimsKey
        {
            get
            {
                return ClientKey;
            }
            set
            {
                ClientKey = value;
            }
        }

        /// <summary>
        /// Parses ClientKey with case-insensitive keys, so "&lt;lims|A1&gt;*&lt;erp|9&gt;" yields
        /// lims→A1 and erp→9. A repeated client name throws from Dictionary.Add.
        /// </summary>
        public Dictionary<string, string> KeysAsDictionary
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                if (string.IsNullOrEmpty(ClientKey))
                    return result;
                else
                {
                    List<string> source = ClientKey.Split(spliter).ToList();
                    source.ForEach(x =>
                    {
                        string[] pair = x.Split('|');
                        if (pair.Count() > 1)
                        {
                            string key = pair[0].Replace("<", "");
                            string value = pair[1].Replace(">", "");
                            result.Add(key, value);
                        }
                    });
                    return result;
                }
            }
        }

        /// <summary>
        /// Rebuilds ClientKey from the map and lower-cases each client name, so {LIMS: A1} becomes
        /// "&lt;lims|A1&gt;".
        /// </summary>
        private void RemakeClientKey(Dictionary<string, string> keys)
        {
            List<string> parts = new List<string>();
            foreach(KeyValuePair<string, string> pair in keys)
            {
                string k = pair.Key;
                string v = pair.Value;
                string thisPart = "<" + k.ToLower() + "|" + v +">";
                parts.Add(thisPart);
            }
            ClientKey = string.Join(spliter.ToString(), parts.ToArray());
        }

        public string CreatedByKey { get; set; }
        public string CreatedByName { get; set; }

        /// <summary>
        /// False when Errors is null or empty.
        /// </summary>
        public bool HasErrors
        {
            get { return Errors?.Count > 0; }
        }

        public List<string> Errors { get; set; }

        public string RecordType { get { return this.GetType().ToString(); } }

        public void ClearErrors()
        {
            if (Errors != null)
                Errors.Clear();
        }

        public bool NeedsReSynced { get; set; }

        public string QueueId { get; set; }

        public string CoreVersion { get; set; }

        public bool IsDirty { get; set; } = true;

        public string BatchKey { get; set; } = string.Empty;

        public virtual object DefaultNewItem()
        {
            return null;
        }

        /// <summary>
        /// The default hooks let delete and upsert proceed and allow journaling; overrides can set
        /// cancel or canJournalize to change that.
        /// </summary>
        public virtual void BeforeDelete(IRepositoryManager provider, out bool cancel)
        {
            cancel = false;
        }

        public virtual void AfterDelete(IRepositoryManager provider, out bool canJournalize)
        {
            canJournalize = true;
        }

        public virtual void BeforeUpsert(IRepositoryManager provider, out bool cancel)
        {
            cancel = false;
        }

        public virtual void AfterUpsert(IRepositoryManager provider, out bool canJournalize)
        {
            canJournalize = true;
        }
    }
}
