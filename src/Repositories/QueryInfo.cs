/*
 * Stored query definition: columns, orderings, filters, grouping, join details and follow-up
 * repository method calls, with a JSON-based deep copy.
 */
#region

using System.Collections.Generic;
using CORE.Enums;
using Newtonsoft.Json;

#endregion

namespace CORE.Repositories
{
    public class QueryInfo
    {
        public string Key { get; set; }
        public List<string> Columns { get; set; }
        public List<QueryOrderingInfo> Orderings { get; set; }
        public string RepositoryName { get; set; }
        public string JoinRepo { get; set; }
        public string JoinWhereClause { get; set; }
        public string DesignName { get; set; }
        public string Description { get; set; }
        public List<string> GroupBy { get; set; } = new List<string>();
        public List<string> DistinctColumns { get; set; } = new List<string>();
        public List<RunRepositoryMethodRequest> FinalCommands { get; set; } = new List<RunRepositoryMethodRequest>();

        public List<RunRepositoryMethodRequest> AfterLookup { get; set; } = new List<RunRepositoryMethodRequest>();
        public List<QueryFieldFilterInfo> Filters { get; set; } = new List<QueryFieldFilterInfo>();

        /// <summary>
        /// Columns and Orderings are created here and the other lists by initialisers, so none of
        /// them start null.
        /// </summary>
        public QueryInfo()
        {
            Columns = new List<string>();
            Orderings = new List<QueryOrderingInfo>();
        }

        public string LinqClause { get; set; }

        /// <summary>
        /// Deep copy made by a Newtonsoft.Json round trip. The copy shares no lists with the
        /// original, but values typed as object, such as method parameter values, come back as JSON
        /// types instead of their original types.
        /// </summary>
        public QueryInfo Clone()
        {
            string serialized = JsonConvert.SerializeObject(this);
            QueryInfo newInfo = JsonConvert.DeserializeObject<QueryInfo>(serialized);
            return newInfo;
        }
    }
}
