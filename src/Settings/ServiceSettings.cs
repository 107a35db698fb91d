namespace CORE.Settings
{
    /// <summary>
    /// The settings of a CORE service, as the CORE server hands them out.
    /// </summary>
    public class ServiceSettings
    {
        public string ApplicationName { get; set; }
        public string ServiceCode { get; set; }
        public string SupportEmailAddress { get; set; }
        public string WebSiteLink { get; set; }
    }
}
