/*
 * Paging, search, ordering, filtering and grouping options for a query against a named resource.
 * Paging defaults to page 0 with 50 items per page, and facility access applies unless it is
 * switched off.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using CORE.Exceptions;
using CORE.ExtensionMethods;

#endregion

namespace CORE.Repositories
{
    public class QueryFilterInfo
    {
        public string ResourceName { get; set; }
        public int PageNumber { get; set; } = 0;
        public int NumberPerPage { get; set; } = 50;
        public string GlobalSearchValue { get; set; }
        public List<string> Properties { get; set; } = new List<string>();
        public bool UseFacilityAccess { get; set; } = true;
        public bool UseHotDate { get; set; } = false;

        /// <summary>
        /// StartDate is a plain wrapper over this field. The field is hidden from the debugger, so
        /// only the property shows.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? _startDate = null;
        public DateTime? StartDate {
            get {
                return _startDate;
            }
            set {
                _startDate = value;
            }
        }
        public List<QueryOrderingInfo> Ordering { get; set; } = new List<QueryOrderingInfo>();
        public List<QueryFieldFilterInfo> Filters { get; set; } = new List<QueryFieldFilterInfo>();
        public List<string> GroupBy { get; set; } = new List<string>();

    }
}
