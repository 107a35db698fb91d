/*
 * Asks whether a field value is unique within a repository, alongside a CurrentKey.
 */
using System;

namespace CORE.Repositories
{
    public class UniqueCheckRequest
    {
        public string RepositoryName { get; set; }
        public string FieldName { get; set; }
        public Object FieldValue { get; set; }
        public string CurrentKey { get; set; }
    }
}
