/*
 * Adds up upload and download bandwidth into seven daily buckets, where index 0 is today and index
 * 6 is six days ago, with a total row plus separate Wi-Fi and wired rows. Add turns a record's
 * start and end dates into bucket indexes counted back from DateTime.Today and spreads a record
 * spanning several days evenly over them. It passes each share to AddBandwidthToConnType, which
 * updates the total row and the row for the connection type. Clear zeroes the buckets in place,
 * and ToString prints every row.
 */
using KillerService;
using System;

namespace Killer.MVVM.Models
{
    public class BandwidthPast7Days
    {
        /// <summary>
        /// Each array holds seven entries; Clear and ToString index 0 to 6 directly.
        /// </summary>
        public long[] TotalUp { get; set; } = new long[7];
        public long[] TotalDown { get; set; } = new long[7];
        public long[] WifiUp { get; set; } = new long[7];
        public long[] WifiDown { get; set; } = new long[7];
        public long[] WiredUp { get; set; } = new long[7];
        public long[] WiredDown { get; set; } = new long[7];
        
        public BandwidthPast7Days() { }

        /// <summary>
        /// Zeroes the existing arrays instead of replacing them, so any reference already taken to
        /// an array sees the reset.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < 7; i++)
            {
                TotalUp[i] = 0;
                TotalDown[i] = 0;

                WifiUp[i] = 0;
                WifiDown[i] = 0;

                WiredUp[i] = 0;
                WiredDown[i] = 0;
            }
        }

        public void Add(NetworkInterface_ConnectionType ConnType, long BandwidthUp, long BandwidthDown, DateTime TimeStart, DateTime TimeEnd)
        {
            int start_index = -1;
            // Days from the start date to today: 0 for a record starting today, 2 for one starting
            // two days ago, negative for a future date.
            start_index = DateTime.Today.Subtract(TimeStart.Date).Days;

            // The split path is taken only when the record crosses midnight and its end date is
            // less than seven days old. Otherwise a single-day record, or one that ended seven or
            // more days ago, goes wholly into the start day's bucket, if that bucket is in range.
            if (TimeEnd.Date > TimeStart.Date && (DateTime.Today.Date.Subtract(TimeEnd.Date)).Days < 7)
            {
                // Counts days inclusively: a record from three days ago to one day ago gives 2 + 1
                // = 3 days.
                int numDays = ((TimeEnd.Date.Subtract(TimeStart.Date)).Days) + 1;
                // Walks forward from the start day, so the bucket start_index - index moves toward
                // today; start_index 3 with 3 days fills buckets 3, 2 and 1.
                for (int index = 0; index < numDays; index++)
                {
                    // Only records in the past 7 days
                    if (start_index - index < 7 && start_index - index > -1)
                    {
                        // Integer division gives each day an equal share and drops the remainder:
                        // 10 over 3 days adds 3 per day. Shares for days outside 0 to 6 are
                        // skipped, not moved elsewhere.
                        long down = BandwidthDown / numDays;
                        long up = BandwidthUp / numDays;
                        AddBandwidthToConnType(ConnType, start_index - index, up, down);
                    }
                }
            }
            else
            {
                // Only records in the past 7 days
                if (start_index < 7 && start_index > -1)
                    AddBandwidthToConnType(ConnType, start_index, BandwidthUp, BandwidthDown);
            }
        }

        /// <summary>
        /// Always adds to the totals; only WIFI and WIRED also feed their own rows, so other
        /// connection types count only toward the totals.
        /// </summary>
        public void AddBandwidthToConnType(NetworkInterface_ConnectionType ConnType, int Index, long BandwidthUp, long BandwidthDown)
        {
            // An index outside 0 to 6 throws at the first array access, before anything is added,
            // and the exception is logged rather than rethrown.
            try
            {
                TotalDown[Index] += BandwidthDown;
                TotalUp[Index] += BandwidthUp;

                if (ConnType == NetworkInterface_ConnectionType.WIFI)
                {
                    WifiDown[Index] += BandwidthDown;
                    WifiUp[Index] += BandwidthUp;
                }
                else if (ConnType == NetworkInterface_ConnectionType.WIRED)
                {
                    WiredDown[Index] += BandwidthDown;
                    WiredUp[Index] += BandwidthUp;
                }
            }
            catch (Exception ex)
            {
                UIUtils.StaticLogger.logger.SendError("AddBandwidthToConnType exception - Index is " + Index.ToString() + " - " + ex.Message);
            }
        }

        /// <summary>
        /// One tab-labelled line per row, with values listed from today back to six days ago.
        /// </summary>
        public override string ToString()
        {
            string s = "";
            s += string.Format("TotalUp \t{0}, {1}, {2}, {3}, {4}, {5}, {6}\n", TotalUp[0], TotalUp[1], TotalUp[2], TotalUp[3], TotalUp[4], TotalUp[5], TotalUp[6]);
            s += string.Format("TotalDown \t{0}, {1}, {2}, {3}, {4}, {5}, {6}\n", TotalDown[0], TotalDown[1], TotalDown[2], TotalDown[3], TotalDown[4], TotalDown[5], TotalDown[6]);
            s += string.Format("WifiUp \t{0}, {1}, {2}, {3}, {4}, {5}, {6}\n", WifiUp[0], WifiUp[1], WifiUp[2], WifiUp[3], WifiUp[4], WifiUp[5], WifiUp[6]);
            s += string.Format("WifiDown \t{0}, {1}, {2}, {3}, {4}, {5}, {6}\n", WifiDown[0], WifiDown[1], WifiDown[2], WifiDown[3], WifiDown[4], WifiDown[5], WifiDown[6]);
            s += string.Format("WiredUp \t{0}, {1}, {2}, {3}, {4}, {5}, {6}\n", WiredUp[0], WiredUp[1], WiredUp[2], WiredUp[3], WiredUp[4], WiredUp[5], WiredUp[6]);
            s += string.Format("WiredDown \t{0}, {1}, {2}, {3}, {4}, {5}, {6}\n", WiredDown[0], WiredDown[1], WiredDown[2], WiredDown[3], WiredDown[4], WiredDown[5], WiredDown[6]);
            return s;
        }
    }
}
