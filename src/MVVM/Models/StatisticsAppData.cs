/*
 * Adds up per-application usage: total time, combined upload and download bandwidth in bits and
 * the number of records added. The main constructor resolves the category string to a category ID
 * and an icon brush name. The single-string constructor builds a non-app placeholder row holding
 * only a name, which AppItemEnabled reports as disabled. Add sums each record and Clear resets the
 * totals.
 */
using System;

namespace Killer.MVVM.Models
{
    public partial class StatisticsAppData
    {
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Private and used only to fill the narrator template in ToString.
        /// </summary>
        private string CategoryStr { get; set; }
        public UIUtils.ServiceHelper.CategoryID CategoryID { get; set; }

        public TimeSpan TimeSpanTotal { get; set; }
        public long BandwidthTotalBits { get; set; }
        public long BandwidthTotalMB { get { return UIUtils.ServiceHelper.LongBitsToMegaBytes(BandwidthTotalBits); } }
        public int HoursTotal { get { return (int)(TimeSpanTotal.TotalHours); } }

        public long Count { get; set; }

        public string CategoryIconBrushName { get; set; }

        public bool IsNonAppItem { get; set; }

        public bool AppItemEnabled { get { return !IsNonAppItem; } }

        public StatisticsAppData(string name, string desc, string category, int duration, long bandwidthUp, long bandwidthDown, KillerService.ProcessDomainType type)
        {
            this.Name = name;
            this.Description = desc;
            this.TimeSpanTotal = new TimeSpan(0, 0, 0);
            this.BandwidthTotalBits = 0;
            this.CategoryStr = category;
            // The category string must be a key of DictServiceStrToCatID, and the resulting ID a
            // key of DictCatIDToDrawingBrushName, for both lookups to succeed.
            this.CategoryID = UIUtils.ServiceHelper.DictServiceStrToCatID[this.CategoryStr];
            this.CategoryStr = category;
            this.Count = 0;
            this.CategoryIconBrushName = Killer.DataAccess.KUIHelper.DictCatIDToDrawingBrushName[UIUtils.ServiceHelper.DictServiceStrToCatID[category]];
            this.IsNonAppItem = false;
        }

        /// <summary>
        /// A placeholder leaves Description, category and icon unset and the totals at their
        /// defaults.
        /// </summary>
        public StatisticsAppData(string TextForNonAppItem)
        {
            this.IsNonAppItem = true;
            this.Name = TextForNonAppItem;
        }

        public void Add(int Duration, long BandwidthUp, long BandwidthDown)
        {
            // Upload and download are merged into one sum, so their split is not kept; Duration is
            // read as seconds.
            this.BandwidthTotalBits += BandwidthUp + BandwidthDown;
            this.TimeSpanTotal = TimeSpanTotal.Add(new TimeSpan(0, 0, Duration));
            // Count is the number of Add calls since creation or the last Clear.
            this.Count++;
        }

        public void Clear()
        {
            BandwidthTotalBits = 0;
            TimeSpanTotal = TimeSpan.Zero;
            Count = 0;
        }

        public string GetString()
        {
            return "Name <" + Name + "> Description <" + Description
                + "> CategoryID <" + CategoryID + "> TotalHours <" + TimeSpanTotal.TotalHours.ToString() + ">"
                + " TotalBandwidthBits <" + BandwidthTotalBits.ToString() + ">";
        }

        public override string ToString()
        {
            // HoursTotal is an int, so "0.#" prints it as a whole number, the same as for
            // BandwidthTotalMB.
            return KStringDB.KStringDB.Narrator_StatisticsAppData.Replace("{Description}", this.Description)
                .Replace("{CategoryStr}", this.CategoryStr)
                .Replace("{BandwidthTotalMB}", this.BandwidthTotalMB.ToString("0.#"))
                .Replace("{HoursTotal}", this.HoursTotal.ToString("0.#"));
        }
    }
}
