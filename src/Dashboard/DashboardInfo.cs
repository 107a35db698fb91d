/*
 * Defines the models a dashboard page is built from: announcements, groupings of display items,
 * menu and tile items, charts, and tile definitions with a navigation action.
 */
using System;
using System.Collections.Generic;
using CORE.Enums;

namespace CORE.Dashboard
{
    /// <summary>
    /// This is a struct, so reading an element from a List of it yields a copy. Changing Heading or
    /// IsHidden on that copy does not change the list until the copy is written back. Items is a
    /// list reference, so all copies share the same list.
    /// </summary>
    public struct DashboardGroupingInfo
    {
        public string Key { get; set; }
        public bool IsHidden { get; set; }
        public string Heading { get; set; }
        public string TileColor { get; set; }
        public string Description { get; set; }
        public List<DashboardDisplayItem> Items { get; set; }
    }

    public class DashboardPageInfo
    {
        public List<AnnouncementInfo> Announcements { get; set; }
        public List<DashboardGroupingInfo> Groupings { get; set; }
        public object Layout { get; set; }
        public List<DashboardDisplayItem> Menu { get; set; }
        public List<DashboardDisplayItem> Tiles { get; set; }
        public List<ChartInfo> Charts { get; set; }

        /// <summary>
        /// Use Create instead of new when the lists are needed. It sets Announcements, Groupings,
        /// Tiles, Menu and Charts to empty lists, whereas new leaves them null. Layout stays null
        /// either way.
        /// </summary>
        public static DashboardPageInfo Create()
        {
            var item = new DashboardPageInfo()
            {
                Announcements = new List<AnnouncementInfo>(),
                Groupings = new List<DashboardGroupingInfo>(),
                Tiles = new List<DashboardDisplayItem>(),
                Menu = new List<DashboardDisplayItem>(),
                Charts = new List<ChartInfo>()
            };

            return item;
        }
    }

    public class DashboardDisplayItem
    {
        public string Key { get; set; }

        public object Item { get; set; }
        public object Value { get; set; }
        public object ProgressValue { get; set; }

        public object Progress { get; set; }
    }




    public class TileInfo
    {
        public string Key { get; set; }
        public string Title { get; set; }
        public string ProgressTitle { get; set; }
        public TileProgressType ProgressType { get; set; }
        public bool IsTileClickable { get; set; }
        public string Description { get; set; }
        public string GlyphCode { get; set; }
        public string TileColor { get; set; }
        public string Tag { get; set; }
        public string TileSize { get; set; }
        public string GridViewKey { get; set; }
        public string ProgressDataRequestKey { get; set; }
        public NavigationAction Action { get; set; }
        public string CountRequest { get; set; }
        public string ProgressRequest { get; set; }
        public string NavigationRequest { get; set; }

    }

    public class NavigationAction
    {
        public string State { get; set; }

        public string Type { get; set; }
        public Dictionary<string,string> Params { get; set; }

        /// <summary>
        /// Params starts as an empty dictionary, so parameters can be added straight away.
        /// </summary>
        public NavigationAction()
        {
            Params = new Dictionary<string, string>();
        }
    }
}
