/*
 * One entry in a report's history: who acted, when, and what they did.
 */
using System;

namespace CORE.Repositories
{
    public class ReportAction
    {
        public string UserName { get; set; }
        public DateTime Stamp { get; set; }
        public string Action { get; set; }
    }
}
