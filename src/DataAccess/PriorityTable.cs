/*
 * Groups category models into priority groups held in a bindable collection, and holds the
 * bandwidth-control and show-inactive toggles. GroupPriorities either syncs an existing group's
 * priority with its category or creates a new group. Gaming and updates-and-downloads each get a
 * companion category in their group, and the collection is re-sorted only when something changed.
 * The toggle setters raise PropertyChanged only on a real change. SetShowInactive saves its choice
 * to the service config, UserSetBWCEnabled applies its choice through MainHelper, and both then
 * refresh the lists they affect.
 */
using Killer;
using Killer.DataAccess;
using Killer.MVVM.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using UIUtils;

namespace Killer.DataAccess
{
    public class PriorityTable : INotifyCollectionChanged, INotifyPropertyChanged
    {
        public ObservableCollection<PriorityGroupModel> PriorityCollection = new ObservableCollection<PriorityGroupModel>();

        /// <summary>
        /// Handlers are attached to PriorityCollection itself, so events arrive with that
        /// collection as sender rather than this table.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { PriorityCollection.CollectionChanged += value; }
            remove { PriorityCollection.CollectionChanged -= value; }
        }

        public void GroupPriorities(ObservableCollection<CategoryModel> categoryCollection)
        {
            // Set when a group is created or its priority changes; the sort at the end runs only
            // then.
            bool isnew = false;
            foreach (CategoryModel category in categoryCollection)
            {
                // A category is found through the group whose list contains it. Companion
                // categories are new objects and are never the ones looked up.
                var group = PriorityCollection.FirstOrDefault(x => x.Categories != null && x.Categories.Contains(category));
                if (group != null)
                {
                    if (group.Priority != category.Priority)
                    {
                        // Only the group's priority follows the category; the categories inside
                        // the group are not modified here.
                        group.Priority = category.Priority;
                        isnew = true;
                    }
                }
                else
                {
                    // This is set before the skip checks below, so a skipped category also causes
                    // a re-sort on every call.
                    isnew = true;
                    // None of these three gets a group of its own. Creator and CloudAndCollab
                    // appear only as companions built below, and Unclassified is left out.
                    if (category.categoryID == ServiceHelper.CategoryID.Unclassified
                        || category.categoryID == ServiceHelper.CategoryID.Creator
                        || category.categoryID == ServiceHelper.CategoryID.CloudAndCollab)
                    {
                        continue;
                    }
                    if (category.categoryID == ServiceHelper.CategoryID.Gaming)
                    {
                        // The companion copies color, priority and hours from the gaming category,
                        // so both share one group entry and one sort position.
                        CategoryModel Gamecreator = new CategoryModel()
                        {
                            Name = ServiceHelper.STR_CATEGORY_CREATOR,
                            IconName = KUIHelper.DictCatIDToDrawingBrushName[ServiceHelper.CategoryID.Creator],
                            Color = category.Color,
                            Priority = category.Priority,
                            Hours = category.Hours,
                            categoryID = ServiceHelper.CategoryID.Creator,
                            FriendlyName = KUIHelper.DictCategoryIDToLocalizedStrings[ServiceHelper.CategoryID.Creator]
                        };
                        PriorityCollection.Add(new PriorityGroupModel() { Priority = category.Priority, Categories = new List<CategoryModel>() { category, (Gamecreator) } });
                    }
                    else if (category.categoryID == ServiceHelper.CategoryID.UpdatesAndDownloads)
                    {
                        // Same pairing for updates and downloads, with a CloudAndCollab companion
                        // whose name comes from STR_CATEGORY_AI.
                        CategoryModel CloudCollab = new CategoryModel()
                        {
                            Name = ServiceHelper.STR_CATEGORY_AI,
                            IconName = KUIHelper.DictCatIDToDrawingBrushName[ServiceHelper.CategoryID.CloudAndCollab],
                            Color = category.Color,
                            Priority = category.Priority,
                            Hours = category.Hours,
                            categoryID = ServiceHelper.CategoryID.CloudAndCollab,
                            FriendlyName = KUIHelper.DictCategoryIDToLocalizedStrings[ServiceHelper.CategoryID.CloudAndCollab]
                        };
                        PriorityCollection.Add(new PriorityGroupModel() { Priority = category.Priority, Categories = new List<CategoryModel>() { category, (CloudCollab) } });
                    }
                    else
                    {
                        PriorityCollection.Add(new PriorityGroupModel() { Priority = category.Priority, Categories = new List<CategoryModel>() { category } });
                    }
                }
            }
            if (isnew)
            {
                Globals.Sort<PriorityGroupModel>(PriorityCollection);
            }
        }

        private bool _isBWCEnabled; //When we want to look at upload/download priority
        private bool _isAutoBWCEnabled;
        private bool _isShowInactiveEnabled;
        public bool IsBWCEnabled
        {
            get => _isBWCEnabled;
            set
            {
                // The prioritization light effect is applied and the change is reported only when
                // the value actually changes.
                if (value != _isBWCEnabled)
                {
                    _isBWCEnabled = value;
                    Globals.MainHelper.UpdateAlririoLightEffectPrioritization(_isBWCEnabled);
                    NotifyPropertyChanged();
                }
            }
        }

        public bool IsAutoBWEnabled
        {
            get => _isAutoBWCEnabled;
            set
            {
                if (value != _isAutoBWCEnabled)
                {
                    _isAutoBWCEnabled = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool IsShowInactiveEnabled
        {
            get => _isShowInactiveEnabled;
            set
            {
                if (value != _isShowInactiveEnabled)
                {
                    _isShowInactiveEnabled = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters call this without
        /// arguments.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The bound property is updated first, then the setting is saved to the service config,
        /// then the application list is rebuilt.
        /// </summary>
        public void SetShowInactive(bool showInactive)
        {
            IsShowInactiveEnabled = showInactive;
            ServiceHelper.SetConfigAttribute(KUIHelper.CONFIG_SHOWINACTIVEAPPS, showInactive);
            Globals.MainHelper.UpdateApplicationList();
        }

        /// <summary>
        /// Asks MainHelper to switch bandwidth control. Only a successful disable resets the
        /// light-effect boot state to default. The category and application lists are refreshed
        /// whether or not the switch succeeded, and IsBWCEnabled is not set here.
        /// </summary>
        public void UserSetBWCEnabled(bool userSetBWCEnabled)
        {
            bool success, resetPriorityDefaultCodePathHadToBeUsed = false;

            success = Globals.MainHelper.toggleBWC(userSetBWCEnabled, ref resetPriorityDefaultCodePathHadToBeUsed);

            if ((!userSetBWCEnabled) && success)
            {
                Globals.MainHelper.UpdateAlririoLightEffectBootState(UIUtils.UI_BOOT_STATE.DEFAULT);
            }

            Globals.MainHelper.UpdateCategoryList();
            Globals.MainHelper.UpdateApplicationList();
        }
    }
}
