/*
 * Key and password for opening a shared report link.
 */
namespace CORE.RequestAndResponses
{
    public class ShareReportLinkRequest
    {
        public string Key { get; set; }
        public string Password { get; set; }
    }
}
