/*
 * Event data sent before a repository action; a handler can set Cancel to true.
 */
#region

using System;

#endregion

namespace CORE.Repositories
{
    public class RepositoryBeforeActionEventArg : EventArgs
    {
        public string RepositoryName { get; set; }
        public DateTime Stamp { get; set; } = DateTime.Now;
        public bool Cancel { get; set; } = false;
        /// <summary>
        /// Derived from Item, so reading it throws NullReferenceException while Item is null.
        /// </summary>
        public Type RecordType { get { return this.Item.GetType(); } }
        public Object Item { get; set; }
    }
}
