/*
 * Marker attribute with no members; being applied is the only information it carries.
 */
#region

using System;

#endregion

namespace CORE.Repositories
{
    public class NoJournal : Attribute
    {
    }
}
