using System;
using System.Collections.Generic;

namespace Killer.MVVM.Models
{
    public static class ColorsListModel
    {
        /// <summary>
        /// Entries are picked by position elsewhere, so reordering changes which colour each series
        /// gets.
        /// </summary>
        public static List<String> Colors = new List<string> { "#00377C", "#7382A4", "#2C6DBC", "#00C7FD", "#A2C0FD", "#FFCD6C", "#7CF8FF", "#9B78FF", "#F46D81", "#5CFFF5", "#FFC3CA", "#D9E2F7", "#F4F4F6", "#A3A29F", "#9C767A", "#FF98AB", "#EED67E" };//! when altering either one of these, change all occurrences
        public static List<String> LineColors = new List<string> { "#A2C0FD", "#FFCD6C", "#5CFFF5", "#F46D81", "#9B78FF", "#FFC3CA", "#D9E2F7", "#F4F4F6", "#FF98AB", "#EED67E" }; //! when altering either one of these, change all occurrences
        public static List<String> GraphColorsResources = new List<String>{ "GraphGrey",  "GraphYellow", "GraphOrange", "GraphPink", "GraphGreen",  "GraphPurple", "GraphLightBlue" };
    }
}
