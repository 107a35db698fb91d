/*
 * Describes a dashboard chart: its type, categories, map settings and axis settings. Each category
 * can be split into pie slices, and each slice carries a navigation action.
 */
using System;
using System.Collections.Generic;
using CORE.Enums;

namespace CORE.Dashboard
{
    public class ChartInfo
    {
        public string Key { get; set; }
        public bool Show { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Categories, MapSettings and ChartSettings start non-null, so a chart created with new
        /// can be filled in without null checks.
        /// </summary>
        public List<ChartCategoryInfo> Categories { get; set; } = new List<ChartCategoryInfo>();
        public string Id { get; set; }
        public ChartType ChartType { get; set; }
        public bool ByMonth { get; set; }
        public ChartMapInfo MapSettings { get; set; } = new ChartMapInfo();
        public ChartXAxisInfo ChartSettings { get; set; } = new ChartXAxisInfo();

        public string ChartLocation { get; set; }
    }

   

    public class ChartCategoryInfo
    {
        public string Key { get; set; }
        public bool Show { get; set; }
        public string Title { get; set; }
        public string DataRequestKey { get; set; }
        public string FilterField { get; set; }
        public string DateField { get; set; }
        /// <summary>
        /// Unlike the other collections here, Slices has no initializer and stays null until it is
        /// set.
        /// </summary>
        public List<PieChartSliceInfo> Slices { get; set; }
    }

    public class ChartMapInfo
    {
        public string MapRequestKey { get; set; }
        /// <summary>
        /// Defaults to an empty array rather than null.
        /// </summary>
        public string[] JoinBy { get; set; } = new string[0];
        public string MapLabelFormat { get; set; }
        public string TooltipFormat { get; set; }
        public string TooltipFooter { get; set; }
    }


    public class PieChartSliceInfo
    {
        public string DisplayName { get; set; }
        public string DataRequestKey { get; set; }
        public string GroupBy { get; set; }
        public string LinqClause { get; set; }
        public NavigationAction Action { get; set; }
    }

    public class ChartXAxisInfo
    {
        public string XAxisTitleField { get; set; }
    }
}
