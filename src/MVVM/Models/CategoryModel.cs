/*
 * Holds one usage category's display data. Sorting uses Priority in ascending order, and ToString
 * returns FriendlyName for list display.
 */
using Killer.KStringDB;
using System;

namespace Killer.MVVM.Models
{
    public class CategoryModel: IComparable
    {
        public string Name { get; set; }
        public string IconName { get; set; }
        public string Color { get; set; }
        public double Hours { get; set; }

        public int Priority { get; set; }

        public string FriendlyName { get; set; }

        public UIUtils.ServiceHelper.CategoryID categoryID { get; set; }

        /// <summary>
        /// Fills the narrator template's {Name}, {Hours} and {Priority} placeholders. Hours uses
        /// "0.#", so 2.0 shows as "2" and 1.54 as "1.5".
        /// </summary>
        public string StatisticsAccessibleString => KStringDB.KStringDB.Narrator_CategoryItem.Replace("{Name}", FriendlyName).Replace("{Hours}", Hours.ToString("0.#")).Replace("{Priority}", Priority.ToString());

        public override string ToString()
        {
            return FriendlyName;
        }

        public int CompareTo(object obj)
        {
            CategoryModel p = obj as CategoryModel;
            return Priority.CompareTo(p.Priority);
        }
    }
}
