/*
 * Describes one field condition in a query: a field name, an operator and its operand values.
 * Static factories build the common cases, and each creates a new instance with the matching
 * FilterOperators value. OrFilter links another condition, so conditions can chain into
 * alternatives. Clone gives a shallow copy.
 */
#region

using System;
using System.Collections.Generic;
using CORE.Enums;

#endregion

namespace CORE.Repositories
{
    public class QueryFieldFilterInfo
    {
        public static QueryFieldFilterInfo Contains(string fieldName, object singleValue)
        {
            QueryFieldFilterInfo q = new QueryFieldFilterInfo();
            q.FieldName = fieldName;
            q.Operator = FilterOperators.Contains;
            q.Values.Add(singleValue);
            return q;
        }

        public static QueryFieldFilterInfo NotEqualsValue(string fieldName, object singleValue)
        {
            QueryFieldFilterInfo q = new QueryFieldFilterInfo();
            q.FieldName = fieldName;
            q.Operator = FilterOperators.NotEqual;
            q.Values.Add(singleValue);
            return q;
        }

        public static QueryFieldFilterInfo EqualsValue(string fieldName, object singleValue)
        {
            QueryFieldFilterInfo q = new QueryFieldFilterInfo();
            q.FieldName = fieldName;
            q.Operator = FilterOperators.Equals;
            q.Values.Add(singleValue);
            return q;
        }

        /// <summary>
        /// Values holds two entries in order, the start date and then the end date.
        /// </summary>
        public static QueryFieldFilterInfo BetweenDates(string fieldName, DateTime startDate, DateTime EndDate)
        {
            QueryFieldFilterInfo q = new QueryFieldFilterInfo();
            q.FieldName = fieldName;
            q.Operator = FilterOperators.Between;
            q.Values.Add(startDate);
            q.Values.Add(EndDate);
            return q;
        }

        /// <summary>
        /// Uses the caller's list itself as Values, so later changes to that list show up in the
        /// filter; a null list leaves Values null.
        /// </summary>
        public static QueryFieldFilterInfo InValues(string fieldName, List<object> values)
        {
            QueryFieldFilterInfo q = new QueryFieldFilterInfo();
            q.FieldName = fieldName;
            q.Operator = FilterOperators.Includes;
            q.Values = values;
            return q;
        }
        public static QueryFieldFilterInfo GreaterThanOrEqualsValue(string fieldName, object value)
        {
            QueryFieldFilterInfo q = new QueryFieldFilterInfo();
            q.FieldName = fieldName;
            q.Operator = FilterOperators.GreaterEquals;
            q.Values.Add(value);
            return q;
        }

        public static QueryFieldFilterInfo LessThanOrEqualsValue(string fieldName, object value)
        {
            QueryFieldFilterInfo q = new QueryFieldFilterInfo();
            q.FieldName = fieldName;
            q.Operator = FilterOperators.LessEquals;
            q.Values.Add(value);
            return q;
        }

        /// <summary>
        /// IsNotNull and IsNull leave Values empty, so the operator alone carries the condition.
        /// </summary>
        public static QueryFieldFilterInfo IsNotNull(string fieldName)
        {
            QueryFieldFilterInfo q = new QueryFieldFilterInfo();
            q.FieldName = fieldName;
            q.Operator = FilterOperators.IsNotNull;            
            return q;
        }

        public static QueryFieldFilterInfo IsNull(string fieldName)
        {
            QueryFieldFilterInfo q = new QueryFieldFilterInfo();
            q.FieldName = fieldName;
            q.Operator = FilterOperators.IsNull;
            return q;
        }


        public string FieldName { get; set; }

        /// <summary>
        /// Starts as an empty list so the single-value factories can Add without a null check.
        /// </summary>
        public List<object> Values { get; set; } = new List<object>();

        public FilterOperators Operator { get; set; }

        /// <summary>
        /// Optional alternative condition; it may hold another alternative in turn, which forms a
        /// chain.
        /// </summary>
        public QueryFieldFilterInfo OrFilter { get; set; }

        public string ColumnDisplayType { get; set; }

        /// <summary>
        /// Shallow copy: the clone shares the same Values list and OrFilter object, so adding a
        /// value to one adds it to both.
        /// </summary>
        public QueryFieldFilterInfo Clone()
        {
            return (QueryFieldFilterInfo) MemberwiseClone();
        }
    }
}
