/*
 * Plain record of one user comment, with the author's key and display name and the time it was
 * made.
 */
using System;

namespace CORE.Repositories
{
    public class CommentInfo
    {
        public string UserKey { get; set; }
        public string UserDisplayName { get; set; }
        public DateTime Stamp { get; set; }
        public string Comment { get; set; }
    }
}
