/*
 * Request to run a named method on a named repository, passing positional parameter values, the
 * calling user and optional data.
 */
using System.Collections.Generic;

namespace CORE.Repositories
{
    public class RunRepositoryMethodRequest
    {
        public string RepositoryName { get; set; }
        public string MethodName { get; set; }
        public List<object> ParameterValues { get; set; }
        public UserInfo CurrentUser { get; set; }
        public IEnumerable<object> Data { get; set; }
    }
}
