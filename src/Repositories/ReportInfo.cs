/*
 * Repository record for a report file linked to another item by repository, key and client key. It
 * also holds viewer lists, a facility and an action history. Several fields carry IndexProperty,
 * including both viewer lists.
 */
#region

using System;
using System.Collections.Generic;
using CORE.ExtensionMethods;

#endregion

namespace CORE.Repositories
{
    public class ReportInfo : BaseRepositoryItem
    {
        public override string ToString()
        {
            return "Report Info - " + AttachedToKey;
        }

        [IndexProperty()]
        public string AttachedToClientKey { get; set; }

        /// <summary>
        /// Uses local time from DateTime.Now, whereas the inherited Stamp and CreationDate use UTC.
        /// </summary>
        public DateTime DateReceived { get; set; } = DateTime.Now;

        [IndexProperty()]
        public string AttachedToKey { get; set; }

        public string CreatedByClient { get; set; }

        public string AttachedToRepo { get; set; }

        public string ExternalKey { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }

        public string TypeOfReport { get; set; }

        public byte[] AttachmentFileBytes { get; set; }

        public string StorageLocation { get; set; }

        public string FileName { get; set; }

        public string FileType { get; set; }

        public string Outcome { get; set; }

        public bool IsLatest { get; set; } = false;

        public string Comment { get; set; }

        public bool IsOld { get; set; } = false;

        [IndexProperty()]
        public List<string> ViewByUsers { get; set; } = new List<string>();

        [IndexProperty()]
        public List<string> ViewByFacilities { get; set; } = new List<string>();

        /// <summary>
        /// Starts empty so actions can be appended directly.
        /// </summary>
        public List<ReportAction> Actions { get; set; } = new List<ReportAction>();

        [IndexProperty()]
        public string FacilityKey { get; set; }

        public string AttachedToLimsKey { get; set; }

        public string AttachedToEntity { get; set; }

        /// <summary>
        /// True only for the report types "accessioning" and "original", compared
        /// case-insensitively; a null TypeOfReport gives false.
        /// </summary>
        public bool IsPortalReport { get
            {
                return TypeOfReport?.ToLower() == "accessioning" || TypeOfReport?.ToLower() == "original";
            } }
    }
}
