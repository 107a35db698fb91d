/*
 * Repository record, prefixed FID, describing a facility: its address, contacts, phones,
 * identifiers from several outside systems, and its portal and sync status. Name, PortalStatus and
 * DataSynchronized carry IndexProperty. DisplayName falls back to a contact name built from the
 * default contact fields, and ToString combines both for display. A logo can be loaded from disk
 * as a base64 string, and the two enum fields also have string forms.
 */
#region

using System;
using System.IO;
using CORE.Enums;
using CORE.Exceptions;
using CORE.ExtensionMethods;
using CORE.RequestAndResponses;

#endregion

namespace CORE.Repositories
{
    public class FacilityInfo : BaseRepositoryItem
    {
        /// <summary>
        /// Name "North Lab" with contact Smith, Ann gives "FacilityInfo - North Lab (Smith, Ann)".
        /// </summary>
        public override string ToString()
        {
            return $"FacilityInfo - {DisplayName} ({DefaultContact})";
        }

        public override string Prefix { get { return "FID"; } }

        [IndexProperty()]
        public string Name { get; set; }

        public string Address { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }
        public string ZipCode { get; set; }
        
        public string County { get; set; }

        /// <summary>
        /// New instances start with "USA".
        /// </summary>
        public string Country { get; set; } = "USA";

        /// <summary>
        /// Returns Name unless it is null or empty, and DefaultContact otherwise.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (string.IsNullOrEmpty(Name))
                    return DefaultContact;
                else
                    return Name;
            }
        }

        /// <summary>
        /// Always in the form "Last, First"; when both parts are null the result is ", ", which is
        /// never empty.
        /// </summary>
        public string DefaultContact
        {
            get
            {
                return $"{DefaultContactLastName}, {DefaultContactFirstName}";
            }
        }

        public string DefaultContactLastName { get; set; }

        public string DefaultContactFirstName { get; set; }

        public string PhoneMain { get; set; }

        public string PhoneSecondary { get; set; }

        public string PhoneFax { get; set; }

        public string Email { get; set; }

        public string Category { get; set; }

        public string Department { get; set; }

        public string Owner { get; set; }

        public string ParentOrganization { get; set; }

        public string Url { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// PortalStatus is indexed; InternalStatus below uses the same enum but is a separate field
        /// without an index.
        /// </summary>
        [IndexProperty()]
        public PortalStatus PortalStatus { get; set; }        

        public string Logo { get; set; }

        public string AdditionalInformation { get; set; }

        /// <summary>
        /// Stores the file's bytes as base64 in Logo; when no file exists at the path, Logo keeps
        /// its previous value.
        /// </summary>
        public void AddLogoFile(string path)
        {
            if (File.Exists(path))
                Logo = Convert.ToBase64String(File.ReadAllBytes(path));
        }

        

        public string AltId { get; set; }

        public string Printer { get; set; }

        [IndexProperty()]
        public bool DataSynchronized { get; set; }

        public bool HasBeenSynced { get; set; }

        public string AccountName { get; set; }

        /// <summary>
        /// InternalType is an enum, while FacilityType below is free text; the two are separate
        /// fields.
        /// </summary>
        public FacilityType InternalType { get; set; }

        public string FacilityType { get; set; }

        public string SubmitterFacilityKey { get; set; }

        public string GroupId { get; set; }

        public string LimsId { get; set; }

        public string APHLName { get; set; }

        public string APHLOther { get; set; }

        public string HL7Id { get; set; }

        public string HL7PdfKey { get; set; }

        public string LabType { get; set; }

        public string LabTypeOther { get; set; }

        public string LabTypeNumber { get; set; }

        public string Pob { get; set; }

        public string ProviderType { get; set; }

        public string VmdPath { get; set; }

        public string AgencyNumber { get; set; }

        public string HAICoordinatorID { get; set; }

        public string FacilityTypeOther { get; set; }

        public string Npi { get; set; }

        public string CliaNumber { get; set; }

        public string CreatedByKey { get; set; }

        public string CreatedByName { get; set; }

        public string Program { get; set; }

        public string Title { get; set; }

        public bool IsPublicHealthOfficial { get; set; }

        public PortalStatus InternalStatus { get; set; }


        /// <summary>
        /// These two properties expose the enum names of InternalStatus and InternalType as
        /// read-only text.
        /// </summary>
        public string InternalStatusString
        {
            get
            {
                return InternalStatus.ToString();
            }
        }

        public string InternalTypeString
        {
            get
            {
                return InternalType.ToString();
            }
        }
    }
}
