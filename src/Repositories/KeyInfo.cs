/*
 * Repository record for a named counter, holding an Identity number, the last issued value and a
 * client code.
 */
#region

using System;

#endregion

namespace CORE.Repositories
{
    public class KeyInfo : BaseRepositoryItem
    {
        public string Name { get; set; }
        public long Identity { get; set; }
        public string ClientCode { get; set; }
        public string LastIssued { get; set; }
        public override string ToString()
        {
            return Name + " - " + LastIssued;
        }

        /// <summary>
        /// At construction this defaults to the current UTC year as two digits.
        /// </summary>
        public string Year { get; set; } = DateTime.UtcNow.ToString("yy");
    }
}
