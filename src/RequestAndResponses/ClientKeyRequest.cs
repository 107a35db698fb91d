/*
 * Carries a repository name, client name and client key, with no logic.
 */
namespace CORE.RequestAndResponses
{
    public class ClientKeyRequest
    {
        public string RepositoryName { get; set; }
        public string ClientName { get; set; }
        public string ClientKey { get; set; }
    }
}
