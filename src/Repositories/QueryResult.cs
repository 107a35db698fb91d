/*
 * One page, or the full set, of query results; PageNumber starts at -1 and IsPaged at false until
 * they are set.
 */
#region

using System.Collections.Generic;

#endregion

namespace CORE.Repositories
{
    public class QueryResult
    {
        public long TotalItems { get; set; } = 0;
        public bool IsPaged { get; set; } = false;
        public int PageNumber { get; set; } = -1;
        public IEnumerable<object> Data { get; set; } = new List<object>();
    }
}
