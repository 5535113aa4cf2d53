/*
 * Holds live bandwidth figures for data binding and turns them, together with a list of
 * applications, into rolling line-chart series. Setting CurrentBandwidthDown or CurrentBandwidthUp
 * also sets the matching Mb value, and every setter raises PropertyChanged through
 * NotifyPropertyChanged. UpdateApplicationLineDataModel is the periodic step. It appends the
 * latest totals to a "Total" series, then appends each application's up and down difference values
 * to the top-five and pinned top-five series, reusing lines by application name. Each call adds
 * one point per line, so the history grows only as often as that method is called.
 */
namespace Killer.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Killer.MVVM.Models;
    using UIUtils;

    public class TrafficInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private long _currentBWDown;
        /// <summary>
        /// Setting a new value also recomputes BandwidthDownMb from it, which raises that
        /// property's notification before this one's; setting the same value does nothing.
        /// </summary>
        public long CurrentBandwidthDown
        {
            set
            {
                if (_currentBWDown != value)
                {
                    _currentBWDown = value;
                    BandwidthDownMb = Globals.Get_Mb_From_b(value);
                    NotifyPropertyChanged();
                }
            }
            get { return _currentBWDown; }
        }

        private long _currentBWUp;
        /// <summary>
        /// Mirrors the download side: a change updates BandwidthUpMb first and then notifies for
        /// this property.
        /// </summary>
        public long CurrentBandwidthUp
        {
            set
            {
                if (_currentBWUp != value)
                {
                    _currentBWUp = value;
                    BandwidthUpMb = Globals.Get_Mb_From_b(value);
                    NotifyPropertyChanged();
                }
            }
            get { return _currentBWUp; }
        }

        private long _maxBWDown;
        /// <summary>
        /// The setter stores the value divided by one million with integer truncation, and the
        /// getter returns that quotient, so setting 2,500,000 reads back as 2. The change check
        /// compares quotients, so moving from 2,500,000 to 2,900,000 raises no notification.
        /// Writing back a value that was read divides it again, so 2 becomes 0.
        /// </summary>
        public long MaxBandwidthDown
        {
            set
            {
                if (_maxBWDown != (value / 1000000))
                {
                    _maxBWDown = value / 1000000;
                    NotifyPropertyChanged();
                }
            }
            get { return _maxBWDown; }
        }

        private long _maxBWUp;
        /// <summary>
        /// Truncates to millions and compares quotients exactly as MaxBandwidthDown does.
        /// </summary>
        public long MaxBandwidthUp
        {
            set
            {
                if (_maxBWUp != (value / 1000000))
                {
                    _maxBWUp = value / 1000000;
                    NotifyPropertyChanged();
                }
            }
            get { return _maxBWUp; }
        }

        private double _BWDownMb;
        /// <summary>
        /// UpdateApplicationLineDataModel reads this through its field as the newest point of the
        /// download "Total" line.
        /// </summary>
        public double BandwidthDownMb
        {
            set
            {
                if (_BWDownMb != value)
                {
                    _BWDownMb = value;
                    NotifyPropertyChanged();
                }
            }
            get { return _BWDownMb; }
        }

        private double _BWUpMb;
        /// <summary>
        /// UpdateApplicationLineDataModel reads this through its field as the newest point of the
        /// upload "Total" line.
        /// </summary>
        public double BandwidthUpMb
        {
            set
            {
                if (_BWUpMb != value)
                {
                    _BWUpMb = value;
                    NotifyPropertyChanged();
                }
            }
            get { return _BWUpMb; }
        }

        private ObservableCollection<ApplicationLineDataModel> _uploadOverMin = new ObservableCollection<ApplicationLineDataModel>();
        /// <summary>
        /// Holds at most one line, named "Total", at index 0. The setter swaps the whole collection
        /// and always notifies, even when given the same instance.
        /// </summary>
        public ObservableCollection<ApplicationLineDataModel> UploadOverMin
        {
            set
            {
                _uploadOverMin = value;
                NotifyPropertyChanged();
            }
            get { return _uploadOverMin; }
        }

        private ObservableCollection<ApplicationLineDataModel> _downloadOverMin = new ObservableCollection<ApplicationLineDataModel>();
        /// <summary>
        /// Download counterpart of UploadOverMin, fed from BandwidthDownMb.
        /// </summary>
        public ObservableCollection<ApplicationLineDataModel> DownloadOverMin
        {
            set
            {
                _downloadOverMin = value;
                NotifyPropertyChanged();
            }
            get { return _downloadOverMin; }
        }
        private ObservableCollection<ApplicationLineDataModel> _top5BandwidthDiffDownOverTime = new ObservableCollection<ApplicationLineDataModel>();

        /// <summary>
        /// Position i follows the application at position i of the list passed to
        /// UpdateApplicationLineDataModel. Lines are matched by name with
        /// Top5BandwidthDiffUpOverTime.
        /// </summary>
        public ObservableCollection<ApplicationLineDataModel> Top5BandwidthDiffDownOverTime
        {
            set
            {
                _top5BandwidthDiffDownOverTime = value;
                NotifyPropertyChanged();
            }
            get { return _top5BandwidthDiffDownOverTime; }
        }

        private ObservableCollection<ApplicationLineDataModel> _top5BandwidthDiffUpOverTime = new ObservableCollection<ApplicationLineDataModel>();

        public ObservableCollection<ApplicationLineDataModel> Top5BandwidthDiffUpOverTime
        {
            set
            {
                _top5BandwidthDiffUpOverTime = value;
                NotifyPropertyChanged();
            }
            get { return _top5BandwidthDiffUpOverTime; }
        }

        private ObservableCollection<ApplicationLineDataModel> _top5PinnedBandwidthDiffDownOverTime = new ObservableCollection<ApplicationLineDataModel>();

        /// <summary>
        /// Works like Top5BandwidthDiffDownOverTime, but is built only from applications whose
        /// Pinned flag is true.
        /// </summary>
        public ObservableCollection<ApplicationLineDataModel> Top5PinnedBandwidthDiffDownOverTime
        {
            set
            {
                _top5PinnedBandwidthDiffDownOverTime = value;
                NotifyPropertyChanged();
            }
            get { return _top5PinnedBandwidthDiffDownOverTime; }
        }

        private ObservableCollection<ApplicationLineDataModel> _top5PinnedBandwidthDiffUpOverTime = new ObservableCollection<ApplicationLineDataModel>();

        public ObservableCollection<ApplicationLineDataModel> Top5PinnedBandwidthDiffUpOverTime
        {
            set
            {
                _top5PinnedBandwidthDiffUpOverTime = value;
                NotifyPropertyChanged();
            }
            get { return _top5PinnedBandwidthDiffUpOverTime; }
        }

        /// <summary>
        /// Adds one sample per line. The order of the list passed in decides which five
        /// applications get lines and at which positions.
        /// </summary>
        public void UpdateApplicationLineDataModel(ObservableCollection<ApplicationModel> Applications)
        {

            // The first call creates the line with the current value as its only point; later
            // calls append to it.
            if (DownloadOverMin.Count == 0)
            {
                DownloadOverMin.Add(new ApplicationLineDataModel("Total", new List<double>() { _BWDownMb }));
            }
            else
            {
                // Trimming before adding keeps the line at 21 points at most. With 21 points, one
                // is dropped and one is added; with 20, none is dropped and the line grows to 21.
                if (DownloadOverMin[0].LineData.Count > 20)
                {
                    DownloadOverMin[0].LineData.RemoveAt(0);
                }
                DownloadOverMin[0].LineData.Add(_BWDownMb);
            }

            if (UploadOverMin.Count == 0)
            {
                UploadOverMin.Add(new ApplicationLineDataModel("Total", new List<double>() { _BWUpMb }));
            }
            else
            {
                if (UploadOverMin[0].LineData.Count > 20)
                {
                    UploadOverMin[0].LineData.RemoveAt(0);
                }
                UploadOverMin[0].LineData.Add(_BWUpMb);
            }

            // These locals shadow the properties and hold the same collection instances, so the
            // body edits the live collections. The this-qualified assignments at the end are
            // needed to reach the properties themselves.
            var Top5BandwidthDiffDownOverTime = _top5BandwidthDiffDownOverTime;
            var Top5PinnedBandwidthDiffDownOverTime = _top5PinnedBandwidthDiffDownOverTime;
            var Top5BandwidthDiffUpOverTime = _top5BandwidthDiffUpOverTime;
            var Top5PinnedBandwidthDiffUpOverTime = _top5PinnedBandwidthDiffUpOverTime;

            // Keeps the caller's order, so pinned position i is the i-th pinned application in the
            // list.
            var pinnedApplicationsQuery = from application in Applications
                                          where application.Pinned == true
                                          select application;

            // Materialized once so it can be indexed and its count stays fixed for the rest of
            // this call.
            var pinnedApplications = new ObservableCollection<ApplicationModel>(pinnedApplicationsQuery);

            // An empty download list is taken to mean the first run. Lines are only appended, one
            // per available application up to five, for both the top-five and pinned sets and both
            // directions.
            if (Top5BandwidthDiffDownOverTime.Count() == 0)
            {
                for (int i = 0; i < 5; i++)
                {
                    if (i < Applications.Count)
                    {
                        var checkListDataDown = new List<double>() { Applications[i].BandwidthDiffDown };
                        Top5BandwidthDiffDownOverTime.Add(new ApplicationLineDataModel(Applications[i].Name, checkListDataDown));

                        var checkListDataUp = new List<double>() { Applications[i].BandwidthDiffUp };
                        Top5BandwidthDiffUpOverTime.Add(new ApplicationLineDataModel(Applications[i].Name, checkListDataUp));
                    }

                    if (i < pinnedApplications.Count)
                    {
                        var checkListDataDown = new List<double>() { pinnedApplications[i].BandwidthDiffDown };
                        Top5PinnedBandwidthDiffDownOverTime.Add(new ApplicationLineDataModel(pinnedApplications[i].Name, checkListDataDown));

                        var checkListDataUp = new List<double>() { pinnedApplications[i].BandwidthDiffUp };
                        Top5PinnedBandwidthDiffUpOverTime.Add(new ApplicationLineDataModel(pinnedApplications[i].Name, checkListDataUp));
                    }
                }
            }
            else
            {
                // Later runs reconcile each of the five positions with the application now at that
                // position.
                for (int i = 0; i < 5; i++)
                {
                    if (i < Applications.Count)
                    {
                        if (i < Top5BandwidthDiffDownOverTime.Count)
                        {
                            // Lines are matched by application name, not position, so an
                            // application that changed position keeps its history.
                            var dataModelDown = Top5BandwidthDiffDownOverTime.FirstOrDefault(a => a.Application == Applications[i].Name);
                            var dataModelUp = Top5BandwidthDiffUpOverTime.FirstOrDefault(a => a.Application == Applications[i].Name);
                            if (dataModelDown != null)
                            {
                                var indexDown = Top5BandwidthDiffDownOverTime.IndexOf(dataModelDown);
                                var indexUp = Top5BandwidthDiffUpOverTime.IndexOf(dataModelUp);
                                // Moving the existing line to position i shifts the others: for
                                // lines [A,B,C] and applications [B,A,C], B moves from 1 to 0,
                                // giving [B,A,C]. The up list is moved on its own, and an index of
                                // -1 (name absent there) is skipped.
                                if ((indexDown != i) && (indexDown >= 0))
                                {
                                    Top5BandwidthDiffDownOverTime.Move(indexDown, i);
                                }
                                if ((indexUp != i) && (indexUp >= 0))
                                {
                                    Top5BandwidthDiffUpOverTime.Move(indexUp, i);
                                }

                                // Uses the same trim-then-add rule as the totals, capping each
                                // line at 17,281 points.
                                if (Top5BandwidthDiffDownOverTime[i].LineData.Count > 17280)
                                {
                                    Top5BandwidthDiffDownOverTime[i].LineData.RemoveAt(0);
                                }
                                Top5BandwidthDiffDownOverTime[i].LineData.Add(Applications[i].BandwidthDiffDown);
                                if (Top5BandwidthDiffUpOverTime[i].LineData.Count > 17280)
                                {
                                    Top5BandwidthDiffUpOverTime[i].LineData.RemoveAt(0);
                                }
                                Top5BandwidthDiffUpOverTime[i].LineData.Add(Applications[i].BandwidthDiffUp);
                            }
                            else
                            {
                                // An application with no line replaces the line at position i and
                                // drops that line's history. For lines [A,B,C] and applications
                                // [A,D,B], D replaces B; B is then no longer found, so it replaces
                                // C with a fresh single point.
                                dataModelDown = new ApplicationLineDataModel(Applications[i].Name, new List<double>() { Applications[i].BandwidthDiffDown });
                                dataModelUp = new ApplicationLineDataModel(Applications[i].Name, new List<double>() { Applications[i].BandwidthDiffUp });
                                Top5BandwidthDiffDownOverTime[i] = dataModelDown;
                                Top5BandwidthDiffUpOverTime[i] = dataModelUp;
                            }
                        }
                        else
                        {
                            // Position i lies beyond the existing lines, so a new line is appended
                            // for this application.
                            var checkListDataDown = new List<double>() { Applications[i].BandwidthDiffDown };
                            Top5BandwidthDiffDownOverTime.Add(new ApplicationLineDataModel(Applications[i].Name, checkListDataDown));
                            var checkListDataUp = new List<double>() { Applications[i].BandwidthDiffUp };
                            if (Top5BandwidthDiffUpOverTime.Count < i)
                            {
                                Top5BandwidthDiffUpOverTime[i] = new ApplicationLineDataModel(Applications[i].Name, checkListDataUp);
                            }
                            else
                            {
                                Top5BandwidthDiffUpOverTime.Add(new ApplicationLineDataModel(Applications[i].Name, checkListDataUp));
                            }
                        }
                    }

                    if (i < pinnedApplications.Count)
                    {
                        if (i < Top5PinnedBandwidthDiffDownOverTime.Count)
                        {
                            // Pinned lines follow the same match, move, trim and replace rules as
                            // the top-five lines above.
                            var dataModelDown = Top5PinnedBandwidthDiffDownOverTime.FirstOrDefault(a => a.Application == pinnedApplications[i].Name);
                            var dataModelUp = Top5PinnedBandwidthDiffUpOverTime.FirstOrDefault(a => a.Application == pinnedApplications[i].Name);
                            if (dataModelDown != null)
                            {
                                var indexDown = Top5PinnedBandwidthDiffDownOverTime.IndexOf(dataModelDown);
                                var indexUp = Top5PinnedBandwidthDiffUpOverTime.IndexOf(dataModelUp);
                                if ((indexDown != i) && (indexDown >= 0))
                                {
                                    Top5PinnedBandwidthDiffDownOverTime.Move(indexDown, i);
                                }
                                if ((indexUp != i) && (indexUp >= 0))
                                {
                                    Top5PinnedBandwidthDiffUpOverTime.Move(indexUp, i);
                                }

                                if (Top5PinnedBandwidthDiffDownOverTime[i].LineData.Count > 17280)
                                {
                                    Top5PinnedBandwidthDiffDownOverTime[i].LineData.RemoveAt(0);
                                }
                                Top5PinnedBandwidthDiffDownOverTime[i].LineData.Add(pinnedApplications[i].BandwidthDiffDown);
                                if (Top5PinnedBandwidthDiffUpOverTime[i].LineData.Count > 17280)
                                {
                                    Top5PinnedBandwidthDiffUpOverTime[i].LineData.RemoveAt(0);
                                }
                                Top5PinnedBandwidthDiffUpOverTime[i].LineData.Add(pinnedApplications[i].BandwidthDiffUp);
                            }
                            else
                            {
                                dataModelDown = new ApplicationLineDataModel(pinnedApplications[i].Name, new List<double>() { pinnedApplications[i].BandwidthDiffDown });
                                dataModelUp = new ApplicationLineDataModel(pinnedApplications[i].Name, new List<double>() { pinnedApplications[i].BandwidthDiffUp });
                                Top5PinnedBandwidthDiffDownOverTime[i] = dataModelDown;
                                Top5PinnedBandwidthDiffUpOverTime[i] = dataModelUp;
                            }
                        }
                        else
                        {
                            // Appends a new pinned line when the pinned list has grown past the
                            // existing lines.
                            var checkListDataDown = new List<double>() { pinnedApplications[i].BandwidthDiffDown };
                            Top5PinnedBandwidthDiffDownOverTime.Add(new ApplicationLineDataModel(pinnedApplications[i].Name, checkListDataDown));

                            var checkListDataUp = new List<double>() { pinnedApplications[i].BandwidthDiffUp };
                            Top5PinnedBandwidthDiffUpOverTime.Add(new ApplicationLineDataModel(pinnedApplications[i].Name, checkListDataUp));
                        }
                    }
                }

                // Lines past the pinned count belong to applications that were unpinned.
                while (Top5PinnedBandwidthDiffDownOverTime.Count > pinnedApplications.Count)
                    Top5PinnedBandwidthDiffDownOverTime.RemoveAt(Top5PinnedBandwidthDiffDownOverTime.Count - 1);
                while (Top5PinnedBandwidthDiffUpOverTime.Count > pinnedApplications.Count)
                    Top5PinnedBandwidthDiffUpOverTime.RemoveAt(Top5PinnedBandwidthDiffUpOverTime.Count - 1);
            }

            // These assignments reuse the same instances, so nothing is replaced. Each setter
            // still raises PropertyChanged, so listeners are told all four collections changed.
            this.Top5BandwidthDiffDownOverTime = Top5BandwidthDiffDownOverTime;
            this.Top5BandwidthDiffUpOverTime = Top5BandwidthDiffUpOverTime;
            this.Top5PinnedBandwidthDiffDownOverTime = Top5PinnedBandwidthDiffDownOverTime;
            this.Top5PinnedBandwidthDiffUpOverTime = Top5PinnedBandwidthDiffUpOverTime;
        }
        /// <summary>
        /// CallerMemberName fills in the calling property's name. The handler is copied to a local
        /// so a subscriber removed between the null check and the call cannot cause a null
        /// reference.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
