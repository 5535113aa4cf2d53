/*
 * Pairs a notification type with its occurrence lists for the last day, week and month, without
 * the other notification fields.
 */
using System;
using System.Collections.Generic;
using UIUtils;

namespace Killer.MVVM.Models
{
    public class OptimizationsModel
    {
        public NotificationType Type { get; set; }

        public List<NotificationOccurrencesPerTime> LastDay { get; set; }
        public List<NotificationOccurrencesPerTime> LastWeek { get; set; }
        public List<NotificationOccurrencesPerTime> LastMonth { get; set; }
    }
}
