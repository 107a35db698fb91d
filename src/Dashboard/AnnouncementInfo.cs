/*
 * Carries one dashboard announcement with its text, link, start and expiration dates, sort order,
 * tag and user list.
 */
using System;
using System.Collections.Generic;

namespace CORE.Dashboard
{
    public class AnnouncementInfo
    {
        public string Key { get; set; }
        public string Title { get; set; }
        public string HtmlText { get; set; }
        public string MoreInformationLink { get; set; }
        public DateTime ExpirationDate { get; set; }
        public DateTime StartDate { get; set; }
        public int Order { get; set; }
        public string Tag { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add to it without a null check.
        /// </summary>
        public List<string> ViewByUsers { get; set; } = new List<string>();
    }
}
