/*
 * Event data sent after a repository action; RecordType is set on its own and is not derived from
 * Item.
 */
#region

using System;
using CORE.RequestAndResponses;

#endregion

namespace CORE.Repositories
{
    public class RepositoryAfterActionEventArg : EventArgs
    {
        public string RepositoryName { get; set; }
        public string Action { get; set; }
        public DateTime Stamp { get; set; } = DateTime.Now;
        public Type RecordType { get; set; }
        public object Item { get; set; }
    }
}
