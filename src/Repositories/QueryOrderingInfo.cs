/*
 * One sort instruction: a field name with the direction text "ASC" or "DESC", set by the two
 * factories.
 */
namespace CORE.Repositories
{
    public class QueryOrderingInfo
    {
        public string FieldName { get; set; }
        public string Direction { get; set; }
        /// <summary>
        /// Direction is free text, and only these two factories fix its value.
        /// </summary>
        public static QueryOrderingInfo AcendingOrder(string fieldName)
        {
            QueryOrderingInfo q = new QueryOrderingInfo();
            q.FieldName = fieldName;
            q.Direction = "ASC";
            return q;
        }

        public static QueryOrderingInfo DecendingOrder(string fieldName)
        {
            QueryOrderingInfo q = new QueryOrderingInfo();
            q.FieldName = fieldName;
            q.Direction = "DESC";
            return q;
        }
    }
}
