/*
 * Maintains an observable list of bandwidth categories built from the service's category records.
 * A record is kept only if its name maps to a category id other than MISC. Known categories get
 * their priority refreshed, and new ones are added with icon, colour and localized name. The list
 * is then reordered using the models' own comparison.
 */
using Killer.MVVM.Models;
using Killer.MVVM.ViewModels;
using KillerService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using UIUtils;

namespace Killer.DataAccess
{
    /// <summary>
    /// Summary description for CategoryTable.
    /// </summary>
    public class CategoryTable : INotifyCollectionChanged
    {
        /// <summary>
        /// Subscriptions are forwarded to the inner collection, so handlers receive
        /// CategoryCollection, not the table, as sender.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                CategoryCollection.CollectionChanged += value;
            }
            remove
            {
                CategoryCollection.CollectionChanged -= value;
            }
        }
        public ObservableCollection<CategoryModel> CategoryCollection = new ObservableCollection<CategoryModel>();


        /// <summary>
        /// Categories missing from SCatInfos are never removed.
        /// </summary>
        public void UpdateTable(List<ICategoryInfo> SCatInfos)
        {
            ServiceHelper.CategoryID categoryId;
            foreach (var category in SCatInfos)
            {
                {
                    // MISC serves as the "unknown" marker. Names absent from the service-string
                    // map are skipped, and so are names that map to MISC itself.
                    categoryId = ServiceHelper.CategoryID.MISC;
                    if (ServiceHelper.DictCatIDToServiceString.Values.Contains(category.Name))
                    {
                        // Reverse lookup from string to id. If several ids share one string, the
                        // first in the dictionary's enumeration wins.
                        categoryId = ServiceHelper.DictCatIDToServiceString.FirstOrDefault(x => x.Value == category.Name).Key;
                    }
                    if (categoryId.Equals(ServiceHelper.CategoryID.MISC))
                    {
                        Console.WriteLine($"Skipping cat name = {category.Name} ");
                        continue;
                    }
                    // Existing entries keep their object, so only their priority changes and
                    // bindings stay attached.
                    CategoryModel existingCategory = CategoryCollection.FirstOrDefault(x => x.categoryID == categoryId);
                    if (existingCategory != null)
                    {
                        existingCategory.Priority = category.Priority;
                    }
                    else
                    {
                        CategoryCollection.Add(new()
                        {
                            Name = category.Name,
                            IconName = KUIHelper.DictCatIDToDrawingBrushName[ServiceHelper.DictServiceStrToCatID[category.Name]],
                            Color = KUIHelper.DictCatIDToSolidColorBrush[ServiceHelper.DictServiceStrToCatID[category.Name]],
                            Priority = category.Priority,
                            categoryID = categoryId,
                            FriendlyName = KUIHelper.DictCategoryIDToLocalizedStrings[categoryId],
                        });
                    }
                }
            }
            // Globals.Sort moves items in place using CategoryModel's IComparable, so observers
            // see moves rather than a reset.
            Globals.Sort(CategoryCollection); //sort the category table based on priority

        }

    }
}
