/*
 * Attribute marking a property as an index property; IsUnique flags that its values must be
 * unique.
 */
#region

using System;

#endregion

namespace CORE.Repositories
{
    public class IndexProperty : Attribute
    {
        public bool IsUnique = false;

        public IndexProperty(bool isUnique = false)
        {
            IsUnique = isUnique;
        }
    }
}
