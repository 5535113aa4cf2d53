/*
 * Groups categories under one priority. Sorting orders groups by ascending Priority, and ToString
 * builds a narrator string that lists the category names.
 */
using System;
using System.Collections.Generic;

namespace Killer.MVVM.Models
{
    public class PriorityGroupModel : IComparable
    {
        public int Priority { get; set; }
        public List<CategoryModel> Categories { get; set; }

        public int CompareTo(object obj)
        {
            // A null argument or one of another type leaves x null, and the next line then throws
            // NullReferenceException.
            PriorityGroupModel x = obj as PriorityGroupModel;
            return this.Priority.CompareTo(x.Priority);
        }

        public override string ToString()
        {
            string str_Priority = KStringDB.KStringDB.Narrator_PrioGroup;
            str_Priority = str_Priority.Replace("{Priority}", Priority.ToString());

            string str_cats = "";
            foreach (var item in Categories)
            {
                // Every name is followed by ", ", including the last, so two categories give "A,
                // B, ".
                str_cats += item.FriendlyName + ", ";
            }

            str_Priority = str_Priority.Replace("{catstrs}", str_cats);

            return str_Priority;
        }
    }
}
