/*
 * Keeps a live list of per-application network rows, refreshed from each batch of process-domain
 * records the service reports. UpdateTable ages every row by one tick, matches each record to a
 * row by file name, creates or refreshes that row and resets its age, then drops rows left
 * unmatched too long. Along the way it sums the rows' bandwidth diffs into the shared traffic
 * totals. User edits to pinning, priority, limits or blocking mark a row pending and hand it to
 * the main helper, and ResetUpdatePending clears that flag again.
 */
using Killer.MVVM.Models;
using Killer.MVVM.ViewModels;
using KillerService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using UIUtils;

namespace Killer.DataAccess
{
    /// <summary>
    /// Summary description for ApplicationTable.
    /// </summary>
    public class ApplicationTable
    {
        /// <summary>
        /// Rows are keyed by file name without its folder, so executables with the same file name
        /// in different folders share one row.
        /// </summary>
        public ObservableCollection<ApplicationModel> ApplicationsColl = new ObservableCollection<ApplicationModel>();

        /// <summary>
        /// A row survives while its tick count is 0 to 3. A row matched in call N reaches 1, 2 and
        /// 3 over the next three unmatched calls, and is removed in call N+4 when it reaches 4.
        /// </summary>
        private int MaxTicksTillClear = 3;

        /// <summary>
        /// An empty list still ages every row and sets both traffic totals to 0.
        /// </summary>
        public void UpdateTable(List<IProcessDomainInfo> processDomains)
        {
            string fileName;
            ApplicationModel appModel;
            double totalTrafficUp = 0;
            double totalTrafficDown = 0;

            // update the table per normal

            foreach (ApplicationModel app in ApplicationsColl)
            {
                // Ageing happens before matching, so rows matched in this call end at 0 and
                // unmatched rows advance by one.
                app.TicksSinceUpdate++;
            }

            // This cache lives for one call only, so GetTypeFromInterfaceID is asked once per
            // distinct interface id in each batch.
            Dictionary<int, SimpleInterfaceType> interfaceTypeById = new Dictionary<int, SimpleInterfaceType>();
            foreach (IProcessDomainInfo pDomainInfo in processDomains)
            {
                fileName = Path.GetFileName(pDomainInfo.Name);
                SimpleInterfaceType simpleInterfaceType;
                if (interfaceTypeById.ContainsKey(pDomainInfo.NetworkInterfaceInfoID))
                {
                    simpleInterfaceType = interfaceTypeById[pDomainInfo.NetworkInterfaceInfoID];
                }
                else
                {
                    simpleInterfaceType = Globals.MainHelper.GetTypeFromInterfaceID(pDomainInfo.NetworkInterfaceInfoID);
                    interfaceTypeById.Add(pDomainInfo.NetworkInterfaceInfoID, simpleInterfaceType);
                }
                // The match is case-insensitive under the current culture. If two records in one
                // batch share a file name, the second refreshes the row the first created or
                // found, and both add their diffs to the totals.
                appModel = ApplicationsColl.FirstOrDefault(x => x.Name.Equals(fileName, StringComparison.CurrentCultureIgnoreCase));
                if (appModel == null)
                {
                    // first time seeing this application
                    appModel = new()
                    {
                        Name = fileName,
                        NameWithPath = pDomainInfo.Name,
                        Description = pDomainInfo.Description,
                        Category = pDomainInfo.Category,
                        Pinned = pDomainInfo.Pinned,
                        Priority = pDomainInfo.Priority,
                        TimeFirstConnected = pDomainInfo.TimeFirstConnected,
                        // A category string the service map lacks counts as Unknown; a category
                        // without an icon gets none.
                        CategoryIconBrushName = KUIHelper.DictCatIDToDrawingBrushName.GetValueOrDefault(ServiceHelper.DictServiceStrToCatID.GetValueOrDefault(pDomainInfo.Category, ServiceHelper.CategoryID.Unknown)),
                        ServiceType = pDomainInfo.Type,
                        TimeStampLastUpdateUp = DateTime.MinValue,
                        TimeStampLastUpdateDown = DateTime.MinValue,
                    };
                    // Both interface dictionaries are indexed directly, with no default, unlike
                    // the category icon lookup above.
                    appModel.updateStats(pDomainInfo.Name, pDomainInfo.Category,
                        pDomainInfo.BandwidthUp.Bandwidth, pDomainInfo.BandwidthDown.Bandwidth,
                        pDomainInfo.BandwidthLimitUp, pDomainInfo.BandwidthLimitDown, pDomainInfo.Pinned, pDomainInfo.Priority, 
                        KUIHelper.DictInterfaceTypeToFriendlyString[simpleInterfaceType],
                        KUIHelper.DictInterfaceTypeToDrawingBrushName[simpleInterfaceType]);
                    ApplicationsColl.Add(appModel);
                    Console.WriteLine(pDomainInfo.NetworkInterfaceInfoID);
                }
                else
                {
                    appModel.updateStats(pDomainInfo.Name, pDomainInfo.Category,
                        pDomainInfo.BandwidthUp.Bandwidth, pDomainInfo.BandwidthDown.Bandwidth,
                        pDomainInfo.BandwidthLimitUp, pDomainInfo.BandwidthLimitDown, pDomainInfo.Pinned, pDomainInfo.Priority, 
                        KUIHelper.DictInterfaceTypeToFriendlyString[simpleInterfaceType],
                        KUIHelper.DictInterfaceTypeToDrawingBrushName[simpleInterfaceType]);
                }

                // These values are read after updateStats has run for this record.
                totalTrafficDown += appModel.BandwidthDiffDown;
                totalTrafficUp += appModel.BandwidthDiffUp;

                appModel.TicksSinceUpdate = 0;

            }

            // The totals are overwritten on every call, not accumulated across calls.
            Globals.TrafficInformation.BandwidthUpMb = totalTrafficUp;
            Globals.TrafficInformation.BandwidthDownMb = totalTrafficDown;

            CleanUpAppColl();

        }

        private void CleanUpAppColl()
        {
            // The loop walks a snapshot, because removing items from an ObservableCollection while
            // enumerating it throws InvalidOperationException.
            foreach (ApplicationModel testApp in ApplicationsColl.ToList())
            {
                if (testApp.TicksSinceUpdate > MaxTicksTillClear)
                {
                    ApplicationsColl.Remove(testApp);
                }
            }
        }

        /// <summary>
        /// Returns a new collection ordered by download diff, highest first, and leaves
        /// ApplicationsColl untouched. The sort is stable, so ties keep their current order.
        /// </summary>
        public ObservableCollection<ApplicationModel> SortApplicationTable()
        {
            return new ObservableCollection<ApplicationModel>(ApplicationsColl.OrderByDescending(i => i.BandwidthDiffDown));
        }

        /// <summary>
        /// Reorders in place with Move, so bound views get move notifications. Higher Pinned values
        /// come first, and the stable sort keeps the rest in order. For example, [A, B pinned, C]
        /// gives slist [B, A, C], and i=0 moves B from index 1 to index 0.
        /// </summary>
        public void UpdateSortedPinnedApplications()
        {
            List<ApplicationModel> slist = ApplicationsColl.OrderByDescending(x => x.Pinned).ToList();

            for (int i = 0; i < slist.Count; i++)
            {
                ApplicationsColl.Move(

                    ApplicationsColl.IndexOf(slist[i]), i);
            }
        }

        /// <summary>
        /// Sets the pending state inline rather than through UserUpdatePending, because it sends
        /// the row through UpdateApp_PinnedOnly instead of UpdateAppInfo.
        /// </summary>
        public void UserUpdatedPinned(ApplicationModel app, bool toPin)
        {
            StaticLogger.logger.SendVerbose($"UserUpdatedPinned --  {app.Name} pinned == {toPin}");
            app.IsUpdatePending = true;
            app.UpdatesPendingSince = DateTime.UtcNow;
            Globals.MainHelper.UpdateApp_PinnedOnly(app);
        }

        /// <summary>
        /// Sends the row's current state through UserUpdatePending after logging the change.
        /// </summary>
        public void UserUpdatedPriority(ApplicationModel app, int prio)
        {
            StaticLogger.logger.SendVerbose($"UserUpdatedPriority --  {app.Name} prio == {prio}");
            UserUpdatePending(app);
        }

        public void UserUpdatedBWLimit(ApplicationModel app, bool isDownload, int limit)
        {
            StaticLogger.logger.SendVerbose($"UserUpdatedBWLimit --  {app.Name} isDownload = {isDownload}, limit == {limit}");
            UserUpdatePending(app);
        }

        /// <summary>
        /// Blocking sets both limits to 0. Unblocking sets both to 100, whatever they were before.
        /// </summary>
        public void UserUpdatedBlocked(ApplicationModel app, bool toBlock)
        {
            app.BandwidthLimitDown = toBlock ? 0 : 100;
            app.BandwidthLimitUp = toBlock ? 0 : 100;
            UserUpdatePending(app);
        }

        /// <summary>
        /// Stamps the pending flag with the current UTC time, then sends the whole row to the main
        /// helper.
        /// </summary>
        private void UserUpdatePending(ApplicationModel app)
        {
            app.IsUpdatePending = true;
            app.UpdatesPendingSince = DateTime.UtcNow;
            Globals.MainHelper.UpdateAppInfo(app);
        }

        /// <summary>
        /// Clears only the flag and leaves UpdatesPendingSince as it was.
        /// </summary>
        public void ResetUpdatePending()
        {
            foreach(ApplicationModel app in ApplicationsColl)
            {
                app.IsUpdatePending = false;
            }
        }
    }
}
