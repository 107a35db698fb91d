/*
 * Declares asynchronous access to stored resources: URLs and content bytes by info or key, the
 * first or latest resource attached to a key, all resources attached to it, and filtered queries.
 */
using CORE.Repositories;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CORE.Interfaces
{
    public interface IResourceManager
    {
        Task<string> GetResourceUrl(ResourceInfo info);
        Task<byte[]> GetResource(ResourceInfo info);
        Task<byte[]> GetResource(string key);
        Task<ResourceInfo> GetLatestInfo(string attachedToKey);
        Task<ResourceInfo> GetFirstInfo(string attachedToKey);
        Task<byte[]> GetLatestResource(string attachedToKey);
        Task<byte[]> GetFirstResource(string attachedToKey);
        Task<List<ResourceInfo>> GetResources(string attachedToKey);
        Task<QueryResult> Query(List<QueryFieldFilterInfo> filters);
    }

}
