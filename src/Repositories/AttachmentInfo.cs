/*
 * Repository record, prefixed ATT, for a file attached to another entity, which AttachedToEntity
 * and AttachedToKey identify.
 */
#region

using CORE.Enums;
using CORE.Exceptions;

#endregion

namespace CORE.Repositories

{
    public class AttachmentInfo : BaseRepositoryItem
    {
        public override string Prefix { get => "ATT"; }
        public string AttachedToEntity { get; set; }
        public string AttachedToKey { get; set; }
        public string CreatedByKey { get; set; }
        public string CreatedByName { get; set; }
        public string FileName { get; set; }
        public string FileExtension { get; set; }
        public string Description { get; set; }
        public string StorageLocation { get; set; }

       
        /// <summary>
        /// Raw file content; StorageLocation is a separate field for where the file is kept.
        /// </summary>
        public byte[] AttachmentFileBytes { get; set; }
    }
}
