/*
 * Holds the live state of one Bluetooth device for data binding and turns raw status strings into
 * display values. updateStats is the entry point: it copies a fresh reading into the properties,
 * whose setters raise change events for themselves and for the computed properties that read them,
 * such as battery icon names and audio quality brushes. updateType runs inside updateStats only
 * when the class string changes and picks a device kind, which decides the type icon and whether
 * the battery fallback applies. UpdateName and ResetName store a user rename in the service config
 * and set a flag that stops updateStats from overwriting the name.
 */
using Killer.DataAccess;
using Killer.KStringDB;
using KillerService;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UIUtils;

namespace Killer.MVVM.Models
{
    public partial class BluetoothModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Device kind picked by updateType; holds the enum's default value until the first
        /// updateStats call. The battery fallback in updateStats reads it to leave earbuds out.
        /// </summary>
        private KUIHelper.BTDeviceType _device_class;

        public int ticksNotInDevList = 0;
        private string _device_name = String.Empty;
        /// <summary>
        /// Set by UpdateName and cleared by ResetName. While true, updateStats leaves DeviceName
        /// and OldDeviceName alone, so a user rename survives later readings.
        /// </summary>
        private bool _IsNameEdited = false;
        public string DeviceName { get { return _device_name; }
            set { if (value != _device_name) { 
                    _device_name = value;
                    NotifyPropertyChanged();
                }
            } 
        }
        /// <summary>
        /// True whenever OldDeviceName holds a value; recomputed on every updateStats call and set
        /// directly by UpdateName and ResetName.
        /// </summary>
        public bool NameChanged { get; set; } = false;
        /// <summary>
        /// Name the device had before a user rename; UpdateName fills it only when it is null, so
        /// it keeps the first name across several renames.
        /// </summary>
        public string OldDeviceName { get; set; } = null;

        /// <summary>
        /// The setters share one pattern: skip when the value is equal, else raise the property's
        /// own event plus one for each computed property that reads it. A new computed property
        /// must be named in every setter it depends on, or bound views keep showing the old value.
        /// </summary>
        private string _batteryPercentage;
        public string BatteryPercentage { get { return _batteryPercentage; }
            set
            {
                if (_batteryPercentage != value)
                {
                    _batteryPercentage = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged("BatteryIconName");
                    NotifyPropertyChanged("IsAnyBudConnected");
                }
            }
        }

        private string _audioQuality;
        public string AudioQuality { get { return _audioQuality; }
            set
            {
                if (_audioQuality != value)
                {
                    _audioQuality = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged("IsLeAudioActive");
                    NotifyPropertyChanged("AudioQualityColorKey");
                    NotifyPropertyChanged("AudioQualityDisplayText");
                }
            }
        }

        public ulong DeviceAddress { get; set; }
        public string type { get; set; }
        public string classString { get; set; }
        public string ContainerID { get; set; }
        public string TypeIconName { get; set; }
        public int DriverNumber { get; set; }



        private bool _isConnected;
        public bool IsConnected { get { return _isConnected; }
            set { 
                if (_isConnected != value)
                {
                    _isConnected = value;
                    NotifyPropertyChanged();
                    // IsAnyBudConnected ORs this flag with both side flags, so a change here can
                    // flip it.
                    NotifyPropertyChanged("IsAnyBudConnected");
                    NotifyPropertyChanged("ShowLeftStatus");
                    NotifyPropertyChanged("ShowRightStatus");
                }
            }
        }

        private string _leAppearance;
        public string LeAppearance { get { return _leAppearance; }
            set
            {
                if (_leAppearance != value)
                {
                    _leAppearance = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged("HasLeAudio");
                    NotifyPropertyChanged("IsLeAudioActive");
                }
            }
        }
        public bool IsPartOfGroupDevice = false;

        private bool _isSeparateBuds = false;
        public bool IsSeparateBuds { get { return _isSeparateBuds; }
            set
            {
                if (_isSeparateBuds != value)
                {
                    _isSeparateBuds = value;
                    NotifyPropertyChanged();
                    // ShowSingleBattery needs this flag false, along with both side statuses off.
                    NotifyPropertyChanged("ShowSingleBattery");
                }
            }
        }

        private bool _rightBud = false;
        public bool RightBud { get { return _rightBud; }
            set
            {
                if (_rightBud != value)
                {
                    _rightBud = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged("ShowRightStatus");
                    NotifyPropertyChanged("ShowSingleBattery");
                }
            }
        }

        private bool _leftBud = false;
        public bool LeftBud { get { return _leftBud; }
            set
            {
                if (_leftBud != value)
                {
                    _leftBud = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged("ShowLeftStatus");
                    NotifyPropertyChanged("ShowSingleBattery");
                }
            }
        }

        private string _batteryLeft;
        public string BatteryLeft { get { return _batteryLeft; }
            set
            {
                if (_batteryLeft != value)
                {
                    _batteryLeft = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged("BatteryLeftIconName");
                }
            }
        }

        private string _batteryRight;
        public string BatteryRight { get { return _batteryRight; }
            set
            {
                if (_batteryRight != value)
                {
                    _batteryRight = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged("BatteryRightIconName");
                }
            }
        }

        /// <summary>
        /// The side connection flags feed IsAnyBudConnected, the matching side status and, through
        /// that status, ShowSingleBattery.
        /// </summary>
        private bool _connected_left = false;
        public bool connected_left { get { return _connected_left; }
            set
            {
                if (_connected_left != value)
                {
                    _connected_left = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged("IsAnyBudConnected");
                    NotifyPropertyChanged("ShowLeftStatus");
                    NotifyPropertyChanged("ShowSingleBattery");
                }
            }
        }

        private bool _connected_right = false;
        public bool connected_right { get { return _connected_right; }
            set
            {
                if (_connected_right != value)
                {
                    _connected_right = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged("IsAnyBudConnected");
                    NotifyPropertyChanged("ShowRightStatus");
                    NotifyPropertyChanged("ShowSingleBattery");
                }
            }
        }

        public bool HasLeAudio => !string.IsNullOrEmpty(LeAppearance);

        /// <summary>
        /// Example: any non-empty LeAppearance with AudioQuality "Good" gives true; the same with
        /// "-" gives false, and updateStats writes "-" whenever no audio reading applies.
        /// </summary>
        public bool IsLeAudioActive =>
            HasLeAudio && !string.IsNullOrEmpty(AudioQuality) && AudioQuality != "-";

        /// <summary>
        /// A side status shows only when that bud is present and connected; ShowSingleBattery is
        /// true only when neither side shows and the buds are not separate.
        /// </summary>
        public bool ShowLeftStatus => LeftBud && connected_left;

        public bool ShowRightStatus => RightBud && connected_right;

        public bool ShowSingleBattery =>
            !IsSeparateBuds && !ShowLeftStatus && !ShowRightStatus;

        public bool IsAnyBudConnected =>
            connected_left || connected_right || IsConnected;

        /// <summary>
        /// Maps the exact, case-sensitive quality strings to brush resource keys; anything else,
        /// including "-", yields an empty key.
        /// </summary>
        public string AudioQualityColorKey
        {
            get
            {
                if (AudioQuality == "Good") return "BTDarkGreenBrush";
                if (AudioQuality == "Moderate") return "Fair_YellowBrush";
                if (AudioQuality == "Poor") return "Poor_OrangeBrush";
                return "";
            }
        }

        /// <summary>
        /// Same mapping as the color key, but to localized text from the string table; unmatched
        /// values give an empty string.
        /// </summary>
        public string AudioQualityDisplayText
        {
            get
            {
                if (AudioQuality == "Good") return KStringDB.KStringDB.AudioQualityGood;
                if (AudioQuality == "Moderate") return KStringDB.KStringDB.AudioQualityModerate;
                if (AudioQuality == "Poor") return KStringDB.KStringDB.AudioQualityPoor;
                return "";
            }
        }

        /// <summary>
        /// Returns -1 for null, empty, "-" or text that does not parse. TrimEnd removes every
        /// trailing '%', so "80%" and "80%%" both give 80.
        /// </summary>
        static int ParseBatteryLevel(string battery)
        {
            if (string.IsNullOrEmpty(battery) || battery == "-") return -1;
            if (int.TryParse(battery.TrimEnd('%'), out int val)) return val;
            return -1;
        }

        public string BatteryIconName
        {
            get
            {
                // A level of 0 or below, and unreadable text, gives no icon. Otherwise 100 and up
                // uses icon 1, 50 to 99 icon 2, 10 to 49 icon 3, and 1 to 9 icon 4. Example: "75%"
                // parses to 75 and picks Battery_2DrawingBrush.
                int level = ParseBatteryLevel(BatteryPercentage);
                if (level <= 0) return null;
                if (level >= 100) return "Battery_1DrawingBrush";
                if (level >= 50) return "Battery_2DrawingBrush";
                if (level >= 10) return "Battery_3DrawingBrush";
                return "Battery_4DrawingBrush";
            }
        }

        public string BatteryLeftIconName
        {
            get
            {
                // Same thresholds as BatteryIconName, applied to the left-side value.
                int level = ParseBatteryLevel(BatteryLeft);
                if (level <= 0) return null;
                if (level >= 100) return "Battery_1DrawingBrush";
                if (level >= 50) return "Battery_2DrawingBrush";
                if (level >= 10) return "Battery_3DrawingBrush";
                return "Battery_4DrawingBrush";
            }
        }

        public string BatteryRightIconName
        {
            get
            {
                // Same thresholds, applied to the right-side value.
                int level = ParseBatteryLevel(BatteryRight);
                if (level <= 0) return null;
                if (level >= 100) return "Battery_1DrawingBrush";
                if (level >= 50) return "Battery_2DrawingBrush";
                if (level >= 10) return "Battery_3DrawingBrush";
                return "Battery_4DrawingBrush";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling setter's name. The names that setters pass
        /// explicitly must match property names exactly, since nothing checks them.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Order matters here. IsConnected is set before the battery and audio lines that read it,
        /// updateType runs before the fallback block that reads _device_class, and the side flags
        /// are set before that block tests ShowLeftStatus and ShowRightStatus.
        /// </summary>
        public void updateStats(ulong DevAddress, bool isConnected, string DevName, string OldDevName, string ClassStr, string type, string BatteryStr="", string AudioStr="",bool isSeparateBuds=false,bool LeftBud=false, bool RightBud=false,bool Left_connected=false, bool Right_connected = false,string BatteryLeftStr="", string BatteryRightStr="",string LeAppearanceStr = "")
        {
            DeviceAddress = DevAddress;
            IsConnected = isConnected;
            if (!_IsNameEdited)
            {
                DeviceName = DevName;
                OldDeviceName = OldDevName;
            }
            // Recomputed even when the names were skipped above, so NameChanged stays true after a
            // rename while OldDeviceName is set.
            NameChanged = OldDeviceName != null;
            // updateType is skipped when the class string is unchanged, so TypeIconName only
            // changes with the class. A null ClassStr on a model with a non-null class also
            // reaches updateType, which maps null to UNKNOWN.
            if(classString==null || !classString.Equals(ClassStr)){// if classstring changed we updated type!
                classString = ClassStr;
                this.updateType(classString);
            }
            this.type = type;
            // A disconnected device always shows "-" for the overall battery, whatever BatteryStr
            // holds.
            BatteryPercentage = (IsConnected? BatteryStr:"-");
            AudioQuality = ((IsConnected && !string.IsNullOrEmpty(AudioStr)) ? AudioStr : "-");
            IsSeparateBuds = isSeparateBuds;
            this.LeftBud = LeftBud;
            this.RightBud = RightBud;
            connected_left = Left_connected;
            connected_right = Right_connected;
            BatteryLeft = BatteryLeftStr;
            BatteryRight = BatteryRightStr;
            LeAppearance = LeAppearanceStr;
            // This second assignment decides the final value and also accepts audio when only a
            // side is connected; the earlier one can still raise change events for an interim
            // value. Example: IsConnected false, connected_left true and AudioStr "Good" give
            // "Good", where the line above gave "-".
            AudioQuality = (IsConnected || connected_left || connected_right) && !string.IsNullOrEmpty(AudioStr) && AudioStr != "-" ? AudioStr : "-";

            // For non-earbud devices showing no per-side status, a missing overall battery is
            // filled from the right side, else the left. The side value gets a "%" appended and is
            // then cleared, so it shows only once. A disconnected device keeps its "-".
            if (_device_class != KUIHelper.BTDeviceType.EARBUDS && !ShowLeftStatus && !ShowRightStatus)
            {
                // Example: a connected device with BatteryStr "" and BatteryRight "60" ends with
                // BatteryPercentage "60%" and BatteryRight null; with BatteryRight empty,
                // BatteryLeft is used the same way.
                if (IsConnected && (string.IsNullOrEmpty(BatteryPercentage) || BatteryPercentage == "-"))
                {
                    if (!string.IsNullOrEmpty(BatteryRight))
                    {
                        BatteryPercentage = BatteryRight + "%";
                        BatteryRight = null;
                    }
                    else if (!string.IsNullOrEmpty(BatteryLeft))
                    {
                        BatteryPercentage = BatteryLeft + "%";
                        BatteryLeft = null;
                    }
                }
            }
        }
        /// <summary>
        /// Copies another model's reading through the full overload, so the same ordering and
        /// fallback rules apply. This model's own rename flag still decides whether the incoming
        /// names are taken.
        /// </summary>
        public void updateStats(BluetoothModel model)
        {
            updateStats(model.DeviceAddress, model.IsConnected, model.DeviceName, model.OldDeviceName , model.classString, model.type, model.BatteryPercentage, model.AudioQuality,model.IsSeparateBuds,model.LeftBud,model.RightBud,model.connected_left,model.connected_right,model.BatteryLeft,model.BatteryRight,model.LeAppearance);
        }

        /// <summary>
        /// The argument is the class string passed from updateStats, not the type property. Exact
        /// string matches are tried first; any other text is parsed as an integer and tested bit by
        /// bit, and the first match wins. Null, non-numeric, zero or negative values end as
        /// UNKNOWN.
        /// </summary>
        public void updateType(String type)
        {
            if (type == "961") _device_class = KUIHelper.BTDeviceType.KEYBOARD_LE; 
            else if (type == "962") _device_class = KUIHelper.BTDeviceType.MOUSE_LE; 
            else if (type == "320" || type == "2560" || type == "2561" || type == "2562") _device_class = KUIHelper.BTDeviceType.DISPLAY; 
            else if (type == "1064" || type == "1056" || type == "1152" || type == "2369") _device_class = KUIHelper.BTDeviceType.EARBUDS; 
            else if (type == "2368" || type == "2370" || type == "2371" || type == "2372") 
                _device_class = KUIHelper.BTDeviceType.HEADSET; 
            else if (type == "1028") _device_class = KUIHelper.BTDeviceType.SPEAKER; 
            else if (type == "2052") _device_class = KUIHelper.BTDeviceType.TV; 
            else if (type == "64") _device_class = KUIHelper.BTDeviceType.PHONE; 
            else
            {
                int deviceClass;
                if (int.TryParse(type, out deviceClass))
                {
                    if (deviceClass > 0) 
                    { 
                        // Order is significant. The EARBUDS test is the HEADSET test plus bit 14,
                        // so it must come first, and the later AUDIO and DISPLAY tests catch
                        // values that share bit 10 but missed every earlier test. Example: 2360320
                        // has bits 21, 18 and 10 set, giving HEADSET; adding bit 14 (16384) gives
                        // 2376704 and EARBUDS.
                        if (IsBitSet(deviceClass, 21) && IsBitSet(deviceClass, 18) && IsBitSet(deviceClass, 10) && IsBitSet(deviceClass, 14)) _device_class = KUIHelper.BTDeviceType.EARBUDS; 
                        else if (IsBitSet(deviceClass, 21) && IsBitSet(deviceClass, 18) && IsBitSet(deviceClass, 10)) _device_class = KUIHelper.BTDeviceType.HEADSET; 
                        else if (!IsBitSet(deviceClass, 11) && IsBitSet(deviceClass, 10) && !IsBitSet(deviceClass, 9) && IsBitSet(deviceClass, 8) && IsBitSet(deviceClass, 14)) _device_class = KUIHelper.BTDeviceType.KEYBOARD; 
                        else if (IsBitSet(deviceClass, 13) && IsBitSet(deviceClass, 6) && !IsBitSet(deviceClass, 7) && !IsBitSet(deviceClass, 11)) _device_class = KUIHelper.BTDeviceType.KEYBOARD; 
                        else if (IsBitSet(deviceClass, 12) && !IsBitSet(deviceClass, 11) && IsBitSet(deviceClass, 10) && !IsBitSet(deviceClass, 9) && IsBitSet(deviceClass, 8) && !IsBitSet(deviceClass, 6)) _device_class = KUIHelper.BTDeviceType.MOUSE; 
                        else if (!IsBitSet(deviceClass, 12) && !IsBitSet(deviceClass, 11) && !IsBitSet(deviceClass, 10) && !IsBitSet(deviceClass, 9) && IsBitSet(deviceClass, 8)) _device_class = KUIHelper.BTDeviceType.LAPTOP; 
                        else if (!IsBitSet(deviceClass, 12) && !IsBitSet(deviceClass, 11) && IsBitSet(deviceClass, 10) && !IsBitSet(deviceClass, 9) && IsBitSet(deviceClass, 8) && IsBitSet(deviceClass, 7)) _device_class = KUIHelper.BTDeviceType.MOUSE; 
                        else if (IsBitSet(deviceClass, 10) && IsBitSet(deviceClass, 13)) _device_class = KUIHelper.BTDeviceType.UNKNOWN; 
                        else if (IsBitSet(deviceClass, 10) && IsBitSet(deviceClass, 2) && IsBitSet(deviceClass, 3)) _device_class = KUIHelper.BTDeviceType.SPEAKER; 
                        else if (IsBitSet(deviceClass, 10) && IsBitSet(deviceClass, 3) && IsBitSet(deviceClass, 4) && IsBitSet(deviceClass, 5) && IsBitSet(deviceClass, 6) && !IsBitSet(deviceClass, 2)) _device_class = KUIHelper.BTDeviceType.TV; 
                        else if (IsBitSet(deviceClass, 22) && IsBitSet(deviceClass, 20) && IsBitSet(deviceClass, 19) && IsBitSet(deviceClass, 9)) _device_class = KUIHelper.BTDeviceType.PHONE; 
                        else if (IsBitSet(deviceClass, 21) && IsBitSet(deviceClass, 10)) _device_class = KUIHelper.BTDeviceType.AUDIO; 
                        else if (IsBitSet(deviceClass, 10)) _device_class = KUIHelper.BTDeviceType.DISPLAY; 
                        else _device_class = KUIHelper.BTDeviceType.UNKNOWN; 
                    } else { 
                        _device_class = KUIHelper.BTDeviceType.UNKNOWN; }
                }
                else _device_class = KUIHelper.BTDeviceType.UNKNOWN;
                
            }
            // Runs after every branch, so TypeIconName always matches the class just picked.
            TypeIconName = KUIHelper.DictBTTypeToDrawingBrushName[_device_class];
        }


        /// <summary>
        /// Tests one bit. pos counts from 0 for the lowest bit, so IsBitSet(1024, 10) is true.
        /// </summary>
        public bool IsBitSet(int val, int pos)
        {
            return (val & (1 << pos)) != 0;
        }

        /// <summary>
        /// Writes the new and old names to config under keys built from the decimal address and the
        /// type, such as "New_name_1234_" followed by the type. Renaming back to the old name
        /// clears both keys and NameChanged instead. The edit flag is set in both cases, so
        /// updateStats stops overwriting the name either way.
        /// </summary>
        public void UpdateName(string newName)
        {
            if (OldDeviceName == null)
            {
                OldDeviceName = DeviceName;
            }
            ServiceHelper.SetConfigAttribute("New_name_"+DeviceAddress.ToString()+"_"+type, newName);
            ServiceHelper.SetConfigAttribute("Old_name_" + DeviceAddress.ToString() + "_" + type, OldDeviceName);
            DeviceName = newName;
            if(OldDeviceName == newName)
            {
                NameChanged = false;
                ServiceHelper.SetConfigAttribute("New_name_" + DeviceAddress.ToString() + "_" + type, "");
                ServiceHelper.SetConfigAttribute("Old_name_" + DeviceAddress.ToString() + "_" + type, "");
            }
            else
            {
                NameChanged = true;
            }
            
            _IsNameEdited = true;
        }

        /// <summary>
        /// Restores the earlier name, blanks both config keys and lifts the edit flag so the next
        /// updateStats can replace the names again. OldDeviceName is not cleared here; the next
        /// updateStats replaces it with the incoming value.
        /// </summary>
        public void ResetName()
        {
            DeviceName = OldDeviceName;
            ServiceHelper.SetConfigAttribute("New_name_" + DeviceAddress.ToString() + "_" + type, "");
            ServiceHelper.SetConfigAttribute("Old_name_" + DeviceAddress.ToString() + "_" + type, "");
            _IsNameEdited = false;
            NameChanged = false;
        }
    }
}
