/*
 * Adds an extension that turns an enum value into its declared name.
 */
#region

using System;

#endregion

namespace CORE.Enums
{
    public static class EnumExtensions
    {
        public static string EnumToString(this Enum s)
        {
            return Enum.GetName(s.GetType(), s);
        }
    }
}
