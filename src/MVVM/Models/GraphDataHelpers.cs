/*
 * Turns a model's notification counts into label and value arrays for charts covering the last 24
 * hours, 7 days or 30 days. Each method builds one slot per period, counting back from the current
 * UTC time. For each slot it takes the first matching bucket from the model, or a new zero-count
 * entry. It then reverses both arrays so the oldest slot comes first.
 */
using System;
using System.Linq;

namespace Killer.MVVM.Models
{
    public static class GraphDataHelpers
    {
        /// <summary>
        /// Builds 24 hourly slots ending at the current UTC hour, oldest first after the reverse.
        /// Buckets are matched by date and hour, so an entry from the same hour on another day
        /// does not match. Labels are local hours, for example "14".
        /// </summary>
        public static (string[] labels, double[] hours) GetLast24Hours(OptimizationsModel model)
        {
            var labels = new string[24];
            var hours = new double[24];
            // Offset 0 is the current hour. Example: at 14:30 UTC the slots run 14, 13 and down to
            // 15 of the previous day, and the final reverse puts that 15 first.
            var occurrences = Enumerable.Range(0, 24).Select(offset => DateTime.UtcNow.AddHours(-offset)).ToList().Select(date =>
            {
                var hour = model.LastDay.FirstOrDefault(obj => obj.TimeBucket.Date == date.Date && obj.TimeBucket.Hour == date.Hour);
                if (hour == null)
                {
                    hour = new NotificationOccurrencesPerTime
                    {
                        TimeBucket = date,
                        NumberOfOccurrences = 0
                    };
                }
                return hour;
            }).ToArray();

            // Labels use local time while matching used UTC, so at UTC+2 the 14:00 UTC slot is
            // labelled "16".
            labels = occurrences.Select(hour => hour.TimeBucket.ToLocalTime().Hour.ToString()).ToArray();

            hours = occurrences.Select(hour => (double)hour.NumberOfOccurrences).ToArray();

            return (labels.Reverse().ToArray(), hours.Reverse().ToArray());
        }


        public static (string[] labels, double[] hours) GetLast7Days(OptimizationsModel model)
        {
            var labels = new string[7];
            var hours = new double[7];
            var occurrences = Enumerable.Range(0, 7).Select(offset => DateTime.UtcNow.AddDays(-offset).Date).ToList().Select(date =>
            {
                // Matched by day of month only; the seven dates in the window always have distinct
                // day numbers.
                var day = model.LastWeek.FirstOrDefault(obj => obj.TimeBucket.Day == date.Day);
                if (day == null)
                {
                    day = new NotificationOccurrencesPerTime
                    {
                        TimeBucket = date,
                        NumberOfOccurrences = 0
                    };
                }
                return day;
            }).ToArray();

            // Labels are DayOfWeek enum names such as "Monday", not localized text.
            labels = occurrences.Select(day => day.TimeBucket.DayOfWeek.ToString()).ToArray();

            hours = occurrences.Select(day => (double)day.NumberOfOccurrences).ToArray();
            return (labels.Reverse().ToArray(), hours.Reverse().ToArray());
        }


        public static (string[] labels, double[] hours) GetLast30Days(OptimizationsModel model)
        {
            var labels = new string[30];
            var hours = new double[30];
            var occurrences = Enumerable.Range(0, 30).Select(offset => DateTime.UtcNow.AddDays(-offset).Date).ToList().Select(date =>
            {
                // Matched by whole date, since a 30-day window can span two months that share a
                // day number, such as the 5th of each.
                var day = model.LastMonth.FirstOrDefault(obj => obj.TimeBucket.Date == date);
                if (day == null)
                {
                    day = new NotificationOccurrencesPerTime
                    {
                        TimeBucket = date,
                        NumberOfOccurrences = 0
                    };
                }
                return day;
            }).ToArray();

            // Labels are the UTC day number, such as "5", with no month.
            labels = occurrences.Select(day => day.TimeBucket.Day.ToString()).ToArray();

            hours = occurrences.Select(day => (double)day.NumberOfOccurrences).ToArray();

            return (labels.Reverse().ToArray(), hours.Reverse().ToArray());
        }
    }
}
