/*
 * Field name and value pair for a uniqueness check, with no repository name.
 */
using System;

namespace CORE.Repositories
{
    public class UniqueEntityValueRequest
    {
        public string FieldName { get; set; }
        public Object FieldValue { get; set; }
    }
}
