/*
 * Holds one app's name, friendly name, category and usage totals for the day and the week. The
 * category text is resolved to a ServiceHelper CategoryID when the object is built and again
 * through updateCategory.
 */
using System;
using System.Linq;
using UIUtils;

namespace Killer.DataAccess
{
    public partial class AppData
    {
        public string Name;
        private bool Hidden {
            get;
            set;
        }
        private bool Pinned
        {
            get;
            set;

        }
        private int BandwidthLimitUp
        {
            get;
            set;
        }
        private int BandwidthLimitDown
        {
            get;
            set;
        }
        /// <summary>
        /// Chains to the full constructor with zero day and week totals.
        /// </summary>
        public AppData(string name, string frname, string Category) : this(name, frname, Category, TimeSpan.Zero, TimeSpan.Zero) { }
        public string categoryStr = "";
        public string typeStr = "";
        public ServiceHelper.CategoryID categoryID;
        public string friendlyname;
        public TimeSpan TotalTimeDay;
        public TimeSpan TotalTimeWeek;
        /// <summary>
        /// The category is resolved through updateCategory, so it follows the same mapping and
        /// logging rules as later updates.
        /// </summary>
        public AppData(string name, string frname, string Category, TimeSpan day, TimeSpan week) { 
            Name = name;
            friendlyname = frname;
            updateCategory(Category);
            TotalTimeDay = day;
            TotalTimeWeek = week;
        }
        public void updateCategory(string categoryString)
        {
            // Resolution runs only when the text changes, so an unrecognized string is logged once
            // per change and not on every repeat.
            if (categoryStr != categoryString)
            {
                if (ServiceHelper.categoryStrs.Contains(categoryString))
                {
                    categoryID = ServiceHelper.DictServiceStrToCatID[categoryString];
                }
                else
                {
                    StaticLogger.logger.SendInfo("Got funky Category -- "+categoryString);
                    // Unlisted strings fall back to Unknown but are still stored in categoryStr
                    // below.
                    categoryID = ServiceHelper.CategoryID.Unknown;
                }
                categoryStr = categoryString;
            }
        }
    }
}
