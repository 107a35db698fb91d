/*
 * Attribute marking a type as auditable, with a flag saying whether approval is required.
 */
#region

using System;

#endregion

namespace CORE.Repositories
{
    public class Auditable : Attribute
    {
        public bool RequireApproval = false;

        public Auditable(bool requireApproval = false)
        {
            RequireApproval = requireApproval;
        }
    }
}
