/*
 * Pairs a report template name with the data objects that fill it; the constructor starts
 * DataObjects empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace CORE.Repositories
{
    public class DownloadReportsInfo
    {
        public DownloadReportsInfo()
        {
            DataObjects =  new List<object>();
        }
        public string Template { get; set; }
        public List<Object> DataObjects { get; set; }
    }
}
