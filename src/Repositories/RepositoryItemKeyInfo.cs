namespace CORE.Repositories
{
    /// <summary>
    /// A client key to set on the record Key of the repository RepoName.
    /// </summary>
    public class RepositoryItemKeyInfo
    {
        public string RepoName { get; set; }
        public string ClientName { get; set; }
        public string Key { get; set; }
        public string ClientKey { get; set; }
    }
}
