/*
 * Bindable state for an auto-overclock page: live readings (CPU load, package temperature and TDP,
 * P-core and E-core values), the overclocking toggle with its progress and error flags, benchmark
 * scores and the last run time. Each setter stores its value and raises PropertyChanged by name,
 * without checking whether the value changed. Four readings are rounded to one decimal only when
 * read, so their fields keep full precision. Score and LastRunTime also write a formatted text
 * twin, ScoreMarks and LastRunTimeStr, which raises its own notification after the source
 * property's.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Killer.MVVM.Models
{
    public class AutoOverclockModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Readings are stored unrounded. The getters of CPUPercentage, PackageTDP, PCore and ECore
        /// round them, while PackageTemperature is returned as stored.
        /// </summary>
        private double _cpuPercentage;
        private double _packageTemperature;
        private double _packageTDP;

        private double _pCore;
        private double _eCore;

        private bool _isOverclockingOn;

        /// <summary>
        /// Text form of the temperature, set on its own; nothing in this model keeps it in step
        /// with PackageTemperature.
        /// </summary>
        private string _packageTemperature_Text;

        private double _PEcoreMax;

        // Scorecard numbers/markers
        private string _scoreMarks;
        private int _score;
        private bool _isPageDataReady;

        private bool _isToggleAutoOCInProgress;
        private bool _showAutoOCButtonError;
        private string _autoOCErrorMessage;

        private bool _showErrorPopup;

        /// <summary>
        /// Score history fields. MarkDifference is stored as given and is not computed here from
        /// the two scores.
        /// </summary>
        private int _LastBenchmarkScore;
        private int _SecondLastBenchmarkScore;
        private int _MarkDifference;

        private string _lastRunTimeStr;
        /// <summary>
        /// Normally set through LastRunTime, whose setter also refreshes _lastRunTimeStr.
        /// </summary>
        private DateTime _lastRunTime;

        private bool _isISOAlwaysOn;

        private bool _ShowAlwaysOnToolTip;

        private bool _isBenchmarkInProgress;

        public double CPUPercentage
        {
            // Math.Round uses banker's rounding by default, so a raw 45.67 reads as 45.7 but an
            // exact 0.25 reads as 0.2, not 0.3.
            get => Math.Round(_cpuPercentage, 1);
            set
            {
                _cpuPercentage = value;
                NotifyPropertyChanged("CPUPercentage");
            }
        }

        public double PackageTemperature
        {
            // Unlike the neighbouring readings, this getter applies no rounding.
            get => _packageTemperature;
            set
            {
                _packageTemperature = value;
                NotifyPropertyChanged("PackageTemperature");
            }
        }

        public double PackageTDP
        {
            get => Math.Round(_packageTDP, 1);
            set
            {
                _packageTDP = value;
                NotifyPropertyChanged("PackageTDP");
            }
        }

        public double PCore
        {
            get => Math.Round(_pCore, 1);
            set
            {
                _pCore = value;
                NotifyPropertyChanged("PCore");
            }
        }

        public double ECore
        {
            get => Math.Round(_eCore, 1);
            set
            {
                _eCore = value;
                NotifyPropertyChanged("ECore");
            }
        }

        public bool IsOverclockingOn
        {
            get => _isOverclockingOn;
            set
            {
                _isOverclockingOn = value;
                NotifyPropertyChanged("IsOverclockingOn");
            }
        }

        public string PackageTemperature_Text
        {
            get => _packageTemperature_Text;
            set
            {
                _packageTemperature_Text = value;
                NotifyPropertyChanged("PackageTemperature_Text");
            }
        }

        public double PECoreMax
        {
            get => _PEcoreMax;
            set
            {
                _PEcoreMax = value;
                NotifyPropertyChanged("PECoreMax");
            }
        }

        /// <summary>
        /// Normally written by the Score setter; a direct assignment is overwritten on the next
        /// Score change.
        /// </summary>
        public string ScoreMarks
        {
            get => _scoreMarks;
            set
            {
                _scoreMarks = value;
                NotifyPropertyChanged("ScoreMarks");
            }
        }

        public int Score
        {
            get => _score;
            // Listeners get two notifications per assignment, Score and then ScoreMarks. N0 uses
            // the current culture's group separator with no decimals, so 12345 becomes "12,345"
            // under en-US.
            set
            {
                _score = value;
                NotifyPropertyChanged("Score");
                ScoreMarks = Score.ToString("N0");
            }
        }

        public bool IsPageDataReady
        {
            get => _isPageDataReady;
            set
            {
                _isPageDataReady = value;
                NotifyPropertyChanged("IsPageDataReady");
            }
        }

        /// <summary>
        /// The progress and error flags are independent booleans; nothing here makes them exclusive
        /// or resets one when another changes.
        /// </summary>
        public bool IsToggleAutoOCInProgress
        {
            get => _isToggleAutoOCInProgress;
            set
            {
                _isToggleAutoOCInProgress = value;
                NotifyPropertyChanged("IsToggleAutoOCInProgress");
            }
        }

        public bool ShowAutoOCButtonError
        {
            get => _showAutoOCButtonError;
            set
            {
                _showAutoOCButtonError = value;
                NotifyPropertyChanged("ShowAutoOCButtonError");
            }
        }

        public string AutoOCErrorMessage
        {
            get => _autoOCErrorMessage;
            set
            {
                _autoOCErrorMessage = value;
                NotifyPropertyChanged("AutoOCErrorMessage");
            }
        }

        public bool ShowErrorPopup
        {
            get => _showErrorPopup;
            set
            {
                _showErrorPopup = value;
                NotifyPropertyChanged("ShowErrorPopup");
            }
        }

        public int LastBenchmarkScore
        {
            get => _LastBenchmarkScore;
            set
            {
                _LastBenchmarkScore = value;
                NotifyPropertyChanged("LastBenchmarkScore");
            }
        }

        public int SecondLastBenchmarkScore
        {
            get => _SecondLastBenchmarkScore;
            set
            {
                _SecondLastBenchmarkScore = value;
                NotifyPropertyChanged("SecondLastBenchmarkScore");
            }
        }

        public int MarkDifference
        {
            get => _MarkDifference;
            set
            {
                _MarkDifference = value;
                NotifyPropertyChanged("MarkDifference");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional call skips raising when no view has subscribed. The explicit names
        /// from the setters override the CallerMemberName default.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Written by the LastRunTime setter; a direct assignment is replaced on the next
        /// LastRunTime change.
        /// </summary>
        public string LastRunTimeStr
        {
            get => _lastRunTimeStr;
            set
            {
                _lastRunTimeStr = value;
                NotifyPropertyChanged("LastRunTimeStr");
            }
        }

        public DateTime LastRunTime
        {
            get => _lastRunTime;
            set
            {
                _lastRunTime = value;
                NotifyPropertyChanged("LastRunTime");
                // The format gives the full month name, the day without a leading zero and 12-hour
                // time with the AM/PM designator, all from the current culture. The text is built
                // from the value just stored, so the two always match after this setter.
                LastRunTimeStr = LastRunTime.ToString("MMMM d, h:mm tt");
            }
        }

        public bool IsISOAlwaysOn
        {
            get => _isISOAlwaysOn;
            set
            {
                _isISOAlwaysOn = value;
                NotifyPropertyChanged("IsISOAlwaysOn");
            }
        }

        public bool ShowAlwaysOnToolTip
        {                                           
            get => _ShowAlwaysOnToolTip;
            set
            {
                _ShowAlwaysOnToolTip = value;
                NotifyPropertyChanged("ShowAlwaysOnToolTip");
            }
        }

        public bool IsBenchmarkInProgress
        {
            get => _isBenchmarkInProgress;
            set
            {
                _isBenchmarkInProgress = value;
                NotifyPropertyChanged("IsBenchmarkInProgress");
            }
        }
    }
}
