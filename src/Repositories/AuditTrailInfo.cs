/*
 * Repository record, prefixed AUD, logging an action and its data against a user name that carries
 * IndexProperty.
 */
#region

using System;
using CORE.Enums;
using CORE.ExtensionMethods;

#endregion

namespace CORE.Repositories
{
    public class AuditTrailInfo : BaseRepositoryItem
    {
        public override string Prefix { get => "AUD"; }

        [IndexProperty()]
        public string UserName { get; set; }

        public string Action { get; set; }
        public string Data { get; set; }
    }
}
