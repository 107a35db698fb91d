/*
 * Request to share reports with a list of email addresses and a comment, naming the reports both
 * as a key list and as a string dictionary.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace CORE.RequestAndResponses
{
    public class ShareReportRequest
    {
        public List<string> Emails { get; set; }
        public string Comment { get; set; }
        public List<String> Keys { get; set; }
        public Dictionary<string, string> Reports { get; set; }

        private string Subject { get; set; }
    }
}
