using CORE.Repositories;

namespace CORE.Synchronizing
{
    /// <summary>
    /// A method that the CORE asks a client synchronizer to run.
    /// </summary>
    public class RunnerInfo : BaseRepositoryItem
    {
    }
}
