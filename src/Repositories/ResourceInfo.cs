/*
 * Repository record, prefixed RES, for a file resource attached to another item. Its content may
 * be kept as base64 text, raw bytes, a URL or a path, and it has an access level and a sequence
 * number.
 */
#region

using System;
using CORE.Enums;

#endregion

namespace CORE.Repositories
{
    public class ResourceInfo : BaseRepositoryItem

    {
       
        public override string Prefix { get { return "RES"; } }
        /// <summary>
        /// Each new instance gets a new GUID string as its default name.
        /// </summary>
        public string Name { get; set; } = Guid.NewGuid().ToString();

        [IndexProperty()]
        public string AttachedToKey { get; set; }

        public string AttachedToRepo { get; set; }

        public string FileName { get; set; }

        public string FileType { get; set; }

        public long Size { get; set; }

        public string ResourceBase64 { get; set; }


        public byte[] FileBytes { get; set; }

        public AccessLevel Access { get; set; }


        public string Url { get; set; }

        public string Path { get; set; }

        public string ResourceType { get; set; }

        public int SequenceNumber { get; set; }

        public string Description { get; set; }

        public string StorageLocation { get; set; }
    }
}
