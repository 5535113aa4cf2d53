/*
 * Holds one notification: its type, payload, related access point, display text, context object
 * and actionable flag. It also keeps an occurrence count and per-time-bucket occurrence lists for
 * the last day, week and month.
 */
using System;
using System.Collections.Generic;
using UIUtils;

namespace Killer.MVVM.Models
{
    public class NotificationModel
    {
        public NotificationType Type { get; set; }
        public NotificationInfo data { get; set; }
        public AccessPointModel Apinfo { get; set; }
        public string NotificationStr { get; set; }
        public object Context_obj { get; set; }
        public bool IsActionable { get; set; }

        public int NumOccurances { get; set; }
        public List<NotificationOccurrencesPerTime> LastDay { get; set; }
        public List<NotificationOccurrencesPerTime> LastWeek { get; set; }
        public List<NotificationOccurrencesPerTime> LastMonth { get; set; }

        /// <summary>
        /// Two notifications match on Type alone, so different text or data with the same type
        /// still counts as the same; a null on either side gives false.
        /// </summary>
        public static bool isSameAs(NotificationModel ni1, NotificationModel ni2)
        {
            if (ni1 != null && ni2 != null)
            {
                if (ni1.Type == ni2.Type)
                {
                    return true;
                }
            }

            return false;
        }

        public override string ToString()
        {
            // Returns the display text as stored, which is null when it was never set.
            return NotificationStr;
        }
    }

    public class NotificationOccurrencesPerTime
    {
        public DateTime TimeBucket { get; set; }
        public int NumberOfOccurrences { get; set; }
    }
}
