/*
 * Builds a list of paired Bluetooth devices by matching Windows device enumeration results against
 * address details read from the registry, then merges that list into an observable collection.
 * UpdateBluetooth starts a background thread that runs scan_bt_devices to completion and then
 * UpdateCollection, and a flag keeps scans from overlapping. scan_bt_devices runs a classic pass
 * and then an LE pass, filling globalBTinfoList and reading and writing caches for battery, audio
 * quality and appearance held on Globals.MainHelper. An LE device whose container ID matches a
 * classic entry is folded into that entry as its left or right bud instead of being listed itself.
 * UpdateCollection keys entries by device address and drops any that miss three consecutive scans.
 */
using Killer.MVVM.Models;
using System.Threading;
using System.Threading.Tasks;

using System.Collections.ObjectModel;
using System;
using UIUtils;
using Windows.Devices.Enumeration;
using Windows.Devices.Bluetooth;
using System.Linq;
using Killer.Services;
using static UIUtils.RegistryHelper;
using System.Collections.Generic;
using Windows.Foundation.Collections;
using System.Data;
using System.Collections.Concurrent;

namespace Killer.DataAccess
{
    /// <summary>
    /// Scan results live in instance fields that each scan clears and refills, so one instance
    /// serves one scan at a time, guarded by _isThreadRunning.
    /// </summary>
    public class BluetoothHelper
    {
        /// <summary>
        /// Set before the scan thread starts and cleared by that thread after UpdateCollection, so
        /// a call arriving in between only logs and returns.
        /// </summary>
        private bool _isThreadRunning = false;
        /// <summary>
        /// Container IDs of accepted classic devices, appended in step with their models in
        /// globalBTinfoList; the LE pass relies on index i here matching index i there.
        /// </summary>
        private List<string> ClassicBTDevices = new List<string>();
        private List<ulong> LEBTDevices = new List<ulong>();
        /// <summary>
        /// Count of entries in globalBTinfoList: each accepted classic device plus each LE device
        /// that was not folded into a classic entry. Reset to zero at the start of each scan.
        /// </summary>
        public int _number_of_devices = 0;
        /// <summary>
        /// Addresses already accepted in the classic pass; a second enumerated device that resolves
        /// to the same registry address is disposed and skipped.
        /// </summary>
        private HashSet<ulong> setDeviceAddress = new HashSet<ulong>();
        /// <summary>
        /// Result of the latest scan, rebuilt from empty each time; classic models come first, in
        /// the same order as ClassicBTDevices, followed by standalone LE models.
        /// </summary>
        private List<BluetoothModel> globalBTinfoList = new List<BluetoothModel>();
        /// <summary>
        /// Returns at once: nothing is awaited, so the scan runs on its own thread and callers can
        /// neither wait for it nor see its errors. A call while a scan is running is skipped rather
        /// than queued.
        /// </summary>
        public async void UpdateBluetooth()
        {

            if (!_isThreadRunning)
            {
                _isThreadRunning = true;
                try
                {
                var thread = new Thread(() =>
                {
                    StaticLogger.logger.SendVerbose("BTScan - Thread starting");
                    // Wait blocks this dedicated thread until both scan passes finish, so
                    // UpdateCollection always reads a complete globalBTinfoList rather than one
                    // still being filled.
                    scan_bt_devices().Wait();
                    StaticLogger.logger.SendVerbose("BTScan - Done");
                    // The flag is cleared after the collection is updated, so a new scan cannot
                    // clear the device list while this update still reads it.
                    UpdateCollection();
                    _isThreadRunning = false;
                })
                {
                    IsBackground = true
                };

                // Apartment state can only be set before Start; setting it afterward throws.
                thread.SetApartmentState(ApartmentState.STA);

                thread.Start();
                }
                catch (Exception ex)
                {
                    // Only failures while creating or starting the thread land here; exceptions
                    // raised inside the thread body are not caught by this block.
                    StaticLogger.logger.SendError(ex.ToString());
                }
            }
            else
            {
                StaticLogger.logger.SendVerbose("BTScan - Thread already running - skipping update");
            }
        }

        /// <summary>
        /// Merges the latest scan into BluetoothCollection by DeviceAddress using a per-model miss
        /// counter: every existing entry is bumped, entries seen again are reset to zero, and
        /// entries reaching three are dropped. It runs on the scan thread, so the observable
        /// collection is changed from that thread.
        /// </summary>
        private void UpdateCollection()
        {
            try
            {

            // remove devices that are not in the device list for 3 ticks
            foreach (var btDevice in BluetoothCollection) 
            { 
                // Example: a device absent from three scans in a row goes 1, 2, 3 and is removed
                // on the third; one seen again in between is reset and starts over.
                ++btDevice.ticksNotInDevList;
            }

            BluetoothModel knownDev = null;

            // add new/update battery of existing
            foreach (BluetoothModel model in globalBTinfoList.ToList())
            {
                // Matching is by address only, so a changed name or connection state updates the
                // existing entry instead of creating a second one.
                knownDev = BluetoothCollection.FirstOrDefault(x => x.DeviceAddress == model.DeviceAddress);
                if (knownDev != null)
                {
                    knownDev.updateStats(model);
                }
                else
                {
                    // New entries get their values through the same updateStats call as existing
                    // ones, so both paths copy the same fields from the scan model.
                    knownDev = new BluetoothModel();
                    knownDev.updateStats(model);

                    if(knownDev.IsPartOfGroupDevice == false)
                    {
                        BluetoothCollection.Add(knownDev);
                    }
                }
                knownDev.ticksNotInDevList = 0; // reset tick. it is still in the device list
            }

            // remove obsolete devices from the list
            foreach (var btDevice in BluetoothCollection.ToList())
            {
                // The loop walks a copy because removing from a collection while enumerating it
                // directly throws.
                if(btDevice.ticksNotInDevList >= 3)
                {
                BluetoothCollection.Remove(btDevice);
                }
            }
            }
            catch (Exception e)
            {
            // A failure here leaves the collection partly updated, and it is written to the
            // console rather than to the logger.
            Console.WriteLine("Exception in UpdateCollection " + e.Message);
            }
        }
        static HashSet<string> previousDeviceIds = new HashSet<string>();
        /// <summary>
        /// Rebuilds globalBTinfoList in two passes, classic then LE; the LE pass must come second
        /// because it folds LE buds into classic entries by index. Each pass has its own try, so a
        /// failure in one does not stop the other, and each device has an inner try so one bad
        /// device is logged and skipped.
        /// </summary>
        public async Task scan_bt_devices()
        {

                // All per-scan state is cleared first, so the result reflects only this scan;
                // continuity across scans comes from UpdateCollection's tick counters and the
                // shared caches.
                ClassicBTDevices.Clear();
                LEBTDevices.Clear();
                _number_of_devices = 0;
                setDeviceAddress.Clear();
                globalBTinfoList.Clear();

                try
                {
                    // Only paired devices are enumerated; each is then opened by ID, and one that
                    // cannot be opened is passed over.
                    var devices = await DeviceInformation.FindAllAsync(BluetoothDevice.GetDeviceSelectorFromPairingState(true));
                    // Each registry tuple holds the address in Item1, container ID in Item2, class
                    // string in Item4 and driver number in Item6; the LE pass also reads Item5.
                    var classicDetailsDict = UIUtils.RegistryHelper.GetCompleteClassicDeviceInfo("Classic");

                    if (devices.Count() == 0)
                    {
                        StaticLogger.logger.SendVerbose("no BT devices");
                    }
                    foreach (DeviceInformation device in devices)
                    {
                        try
                        {
                            // Try to open the device to get its address
                            BluetoothDevice bluetoothDevice = await BluetoothDevice.FromIdAsync(device.Id);
                            if (bluetoothDevice != null)
                            {
                                // Takes the text after the first hyphen of the device ID as the
                                // address to match; with no hyphen, IndexOf gives -1 and the whole
                                // ID is used.
                                var deviceId = device.Id.Substring(device.Id.IndexOf('-') + 1);
                                (ulong, string, string, string, string, int)? classicDeviceDetails = null;
                                foreach (var key in classicDetailsDict.Keys)
                                {
                                    // Linear search: the registry address is formatted as
                                    // lowercase colon-separated hex and compared exactly, so the
                                    // ID suffix must be in that same form to match. The first
                                    // matching entry wins.
                                    if (deviceId == ConvertAddressToColonSeparatedHex(classicDetailsDict[key].Item1))
                                    {
                                        classicDeviceDetails = classicDetailsDict[key];
                                        break;
                                    }
                                }

                                // A device with no registry match produces no model but is still
                                // disposed below.
                                if (classicDeviceDetails != null)
                                {
                                    string cod = classicDeviceDetails.Value.Item4;
                                    ulong myDeviceAddress = classicDeviceDetails.Value.Item1;
                                    string containerId = classicDeviceDetails.Value.Item2;
                                    // IsConnected compares the ConnectionStatus name with
                                    // "Connected", so any other status counts as disconnected.
                                    BluetoothModel info = new BluetoothModel
                                    {
                                        DeviceAddress = myDeviceAddress,
                                        IsConnected = bluetoothDevice.ConnectionStatus.ToString() == "Connected" ? true : false
                                    };
                                    // Checked after the model is built but before anything is
                                    // stored, so a duplicate address leaves no trace in the lists
                                    // or caches.
                                    if (setDeviceAddress.Contains(myDeviceAddress))
                                    {
                                        bluetoothDevice?.Dispose();
                                        continue;
                                    }
                                    // A user-set name stored in config under
                                    // New_name_<address>_classic overrides the system name;
                                    // Old_name_ is read only when such an override exists,
                                    // otherwise OldDeviceName is null.
                                    var newName = UIUtils.ServiceHelper.GetConfigAttributeString("New_name_" + myDeviceAddress.ToString() + "_classic", "");
                                    if (newName != "")
                                    {
                                        info.DeviceName = newName;
                                        info.OldDeviceName = UIUtils.ServiceHelper.GetConfigAttributeString("Old_name_" + myDeviceAddress.ToString() + "_classic", "");
                                    }
                                    else
                                    {
                                        info.DeviceName = device.Name;
                                        info.OldDeviceName = null;
                                    }
                                    info.classString = cod;
                                    info.ContainerID = containerId;
                                    info.DriverNumber = classicDeviceDetails.Value.Item6;
                                    info.type = "classic";
                                    // Cached battery and audio quality are discarded for a
                                    // disconnected device, so after a reconnect they stay absent
                                    // until the caches are refilled.
                                    if (info.IsConnected == false)
                                    {
                                        Globals.MainHelper.classicBattery.Remove(info.DeviceAddress.ToString());
                                        Globals.MainHelper.classicAudioQuality.Remove(info.DeviceAddress.ToString());
                                    }
                                    // Audio quality is kept only while the address is listed in
                                    // onCallDevices; off a call it is dropped even when the device
                                    // is connected.
                                    if (Globals.MainHelper.onCallDevices.ContainsKey(info.DeviceAddress.ToString()) == false)
                                    {
                                        Globals.MainHelper.classicAudioQuality.Remove(info.DeviceAddress.ToString());
                                    }

                                    // The classic pass reads battery and audio quality only from
                                    // these caches, never from the device itself.
                                    if (Globals.MainHelper.classicBattery.ContainsKey(info.DeviceAddress.ToString()))
                                    {
                                        info.BatteryPercentage = Globals.MainHelper.classicBattery[info.DeviceAddress.ToString()];
                                    }
                                    if (Globals.MainHelper.classicAudioQuality.ContainsKey(info.DeviceAddress.ToString()))
                                    {
                                        info.AudioQuality = Globals.MainHelper.classicAudioQuality[info.DeviceAddress.ToString()];
                                    }

                                    // A device with an empty name is left out of every list, so it
                                    // also never serves as a classic container for the LE pass.
                                    if (!string.IsNullOrEmpty(info.DeviceName))
                                    {
                                        globalBTinfoList.Add(info);
                                        setDeviceAddress.Add(myDeviceAddress);
                                        // Appended together with globalBTinfoList.Add above,
                                        // keeping the two lists index-aligned.
                                        ClassicBTDevices.Add(info.ContainerID);
                                        _number_of_devices++;
                                    }
                                }
                                bluetoothDevice?.Dispose();
                            }
                        }
                        catch (Exception ex)
                        {
                            StaticLogger.logger.SendError("Exception while detecting BT classic devices: " + ex.Message);
                        }
                        
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    // Second pass over paired LE devices, with registry details read for LE
                    // entries in the same tuple layout.
                    var devices = await DeviceInformation.FindAllAsync(BluetoothLEDevice.GetDeviceSelectorFromPairingState(true));
                    var leDetailsDict = UIUtils.RegistryHelper.GetCompleteClassicDeviceInfo("LE");



                    if (devices.Count() == 0)
                    {
                        StaticLogger.logger.SendVerbose("no BT devicesLE");
                    }
                    foreach (DeviceInformation device in devices)
                    {

                        try
                        {
                            // Try to open the device to get its address
                            BluetoothLEDevice bluetoothLeDevice = await BluetoothLEDevice.FromIdAsync(device.Id);
                            if (bluetoothLeDevice != null)
                            {
                                var deviceId = device.Id.Substring(device.Id.IndexOf('-') + 1);
                                (ulong, string, string, string, string, int)? leDeviceDetails = null;
                                foreach (var key in leDetailsDict.Keys)
                                {
                                    if (deviceId == ConvertAddressToColonSeparatedHex(leDetailsDict[key].Item1))
                                    {
                                        leDeviceDetails = leDetailsDict[key];
                                        break;
                                    }
                                }
                                // Unlike the classic pass, an unmatched LE device is logged before
                                // being skipped.
                                if (leDeviceDetails == null)
                                {
                                    StaticLogger.logger.SendVerbose($"No matching LE device found for deviceId: {deviceId}, device name: {device.Name}");
                                    bluetoothLeDevice?.Dispose();
                                    continue;
                                }
                                
                                BluetoothModel info = new BluetoothModel();
                                var address = leDeviceDetails.Value.Item1;
                                info.DeviceAddress = address;
                                info.ContainerID = leDeviceDetails.Value.Item2;
                                info.IsConnected = bluetoothLeDevice.ConnectionStatus.ToString() == "Connected" ? true : false;
                                info.DriverNumber = leDeviceDetails.Value.Item6;
                                // Item5 is preferred as the class string; when it is "0", Item4 is
                                // used instead.
                                info.classString = (leDeviceDetails.Value.Item5 == "0") ? leDeviceDetails.Value.Item4 : leDeviceDetails.Value.Item5;

                                // Same name override as the classic pass but keyed with the _LE
                                // suffix, so classic and LE entries for one address can carry
                                // different names.
                                var newName = UIUtils.ServiceHelper.GetConfigAttributeString("New_name_" + address.ToString() + "_LE", "");
                                if (newName != "")
                                {
                                    info.DeviceName = newName;
                                    info.OldDeviceName = UIUtils.ServiceHelper.GetConfigAttributeString("Old_name_" + address.ToString() + "_LE", "");
                                }
                                else
                                {
                                    info.DeviceName = device.Name;
                                    info.OldDeviceName = null;
                                }
                                // Audio quality survives only when the device is both connected
                                // and on a call, and in that case the cached value, if any, is
                                // copied.
                                if (!info.IsConnected || !Globals.MainHelper.onCallDevices.ContainsKey(info.DeviceAddress.ToString()))
                                {
                                    Globals.MainHelper.leAudioQuality.Remove(info.DeviceAddress.ToString());
                                }
                                else if (Globals.MainHelper.leAudioQuality.ContainsKey(info.DeviceAddress.ToString()))
                                {
                                    info.AudioQuality = Globals.MainHelper.leAudioQuality[info.DeviceAddress.ToString()];
                                }

                                // Appearance is fetched once per address while connected and then
                                // served from the leAppearance cache; a disconnected device with
                                // no cached value keeps its default.
                                if (info.IsConnected && !Globals.MainHelper.leAppearance.ContainsKey(info.DeviceAddress))
                                {
                                    info.LeAppearance = await Globals.MainHelper.GetBluetoothLEAppearanceAsync(bluetoothLeDevice);
                                    Globals.MainHelper.leAppearance[info.DeviceAddress] = info.LeAppearance;

                                }
                                else if (Globals.MainHelper.leAppearance.ContainsKey(info.DeviceAddress))
                                {
                                    info.LeAppearance = Globals.MainHelper.leAppearance[info.DeviceAddress];
                                }

                                info.type = "LE";

                                // First model already in this scan's list with the same container
                                // ID, possibly the classic entry for the same physical device; its
                                // connection state lets the battery be read even when this LE half
                                // shows disconnected.
                                var existingModelInBTList = globalBTinfoList.FirstOrDefault(x => x.ContainerID == info.ContainerID);

                                int value;
                                // A missing counter starts at 100, the refresh threshold, so the
                                // first connected scan of an address reads the battery right away.
                                if (Globals.MainHelper.timeoutForBatteryLevel.TryGetValue(info.DeviceAddress, out value) == false)
                                {
                                    Globals.MainHelper.timeoutForBatteryLevel[info.DeviceAddress] = 100;
                                }

                                if (info.IsConnected || (existingModelInBTList != null && existingModelInBTList.IsConnected))
                                {
                                    // A counter at or above 100 forces a fresh read and resets it
                                    // to 0; below that, the cached level is used and the counter
                                    // rises by one. Trace: a read at scan N sets 0, scans N+1 to
                                    // N+100 use the cache and raise it to 100, and scan N+101
                                    // reads again.
                                    if (Globals.MainHelper.timeoutForBatteryLevel[info.DeviceAddress] >= 100)
                                    {
                                        // The fresh value goes to this LE model when it is
                                        // connected; otherwise it goes to the matching entry, and
                                        // only if that entry has no battery yet.
                                        if (info.IsConnected)
                                        {
                                            info.BatteryPercentage = await Globals.MainHelper.GetBluetoothBatteryLevelAsync(bluetoothLeDevice, info.DeviceAddress);
                                            Globals.MainHelper.batteryLevel[info.DeviceAddress] = info.BatteryPercentage;
                                            Globals.MainHelper.timeoutForBatteryLevel[info.DeviceAddress] = 0;

                                        }
                                        else if (existingModelInBTList != null && existingModelInBTList.BatteryPercentage == null)
                                        {
                                            existingModelInBTList.BatteryPercentage = await Globals.MainHelper.GetBluetoothBatteryLevelAsync(bluetoothLeDevice, info.DeviceAddress);
                                            Globals.MainHelper.batteryLevel[info.DeviceAddress] = existingModelInBTList.BatteryPercentage;
                                            Globals.MainHelper.timeoutForBatteryLevel[info.DeviceAddress] = 0;
                                        }
                                    }
                                    else
                                    {
                                        // Even below the threshold the device is queried when the
                                        // cache has no value for this address, and the result is
                                        // cached for later scans.
                                        if (info.IsConnected)
                                        {
                                            if (!Globals.MainHelper.batteryLevel.TryGetValue(info.DeviceAddress, out string cachedLevel))
                                            {
                                                cachedLevel = await Globals.MainHelper.GetBluetoothBatteryLevelAsync(bluetoothLeDevice, info.DeviceAddress);
                                                Globals.MainHelper.batteryLevel[info.DeviceAddress] = cachedLevel;
                                            }
                                            info.BatteryPercentage = cachedLevel;
                                        }
                                        else if (existingModelInBTList != null && existingModelInBTList.BatteryPercentage == null)
                                        {
                                            if (!Globals.MainHelper.batteryLevel.TryGetValue(info.DeviceAddress, out string cachedLevel))
                                            {
                                                cachedLevel = await Globals.MainHelper.GetBluetoothBatteryLevelAsync(bluetoothLeDevice, info.DeviceAddress);
                                                Globals.MainHelper.batteryLevel[info.DeviceAddress] = cachedLevel;
                                            }
                                            existingModelInBTList.BatteryPercentage = cachedLevel;
                                        }
                                        Globals.MainHelper.timeoutForBatteryLevel[info.DeviceAddress]++;
                                    }
                                }
                                else
                                {
                                    // With neither this device nor its container match connected,
                                    // the counter is set back to 100 so the next connection
                                    // triggers an immediate read.
                                    Globals.MainHelper.timeoutForBatteryLevel[info.DeviceAddress] = 100;
                                }

                                // Only named LE devices with a class string are kept; the loop
                                // below decides whether the device joins a classic entry or stands
                                // alone.
                                if (!string.IsNullOrEmpty(info.DeviceName) && info.classString != null)
                                {
                                    int i = 0;
                                    // may be second element of dual bud device
                                    foreach (string x in ClassicBTDevices) 
                                    {
                                        // ClassicBTDevices and globalBTinfoList are walked with
                                        // the same index i, which holds because classic entries
                                        // fill the start of globalBTinfoList in ClassicBTDevices
                                        // order. Every classic entry with this container ID is
                                        // updated, not only the first.
                                        if (x == info.ContainerID)
                                        {
                                            // right device
                                            if (globalBTinfoList.Where(m => m.ContainerID == info.ContainerID && m.type == "classic").All(m => info.DriverNumber <= m.DriverNumber))
                                            {
                                                // Reached when this LE device's driver number is at
                                                // most that of every classic entry sharing its
                                                // container; e.g. classic driver 5 with LE driver 3
                                                // or 5 gives right, while LE driver 7 gives left. A
                                                // side's battery is filled only when the classic
                                                // entry has no overall BatteryPercentage.
                                                globalBTinfoList[i].RightBud = true;
                                                globalBTinfoList[i].connected_right = info.IsConnected;
                                                if(globalBTinfoList[i].ContainerID == x && string.IsNullOrEmpty(globalBTinfoList[i].BatteryPercentage))
                                                    globalBTinfoList[i].BatteryRight = info.BatteryPercentage;
                                            }
                                            else
                                            {
                                                // A later LE device on the same container can set
                                                // the other side, so both bud flags may end up true
                                                // on one entry.
                                                globalBTinfoList[i].LeftBud = true;
                                                globalBTinfoList[i].connected_left = info.IsConnected;
                                                if (globalBTinfoList[i].ContainerID == x && string.IsNullOrEmpty(globalBTinfoList[i].BatteryPercentage))
                                                    globalBTinfoList[i].BatteryLeft = info.BatteryPercentage;
                                            }

                                            // An audio quality already on the classic entry wins;
                                            // the LE value only fills a gap.
                                            if(globalBTinfoList[i].AudioQuality == null)
                                                globalBTinfoList[i].AudioQuality = info.AudioQuality;


                                            // Class string and appearance are overwritten with the
                                            // LE values, so with several LE devices on one
                                            // container the last one processed wins.
                                            globalBTinfoList[i].classString = info.classString;
                                            globalBTinfoList[i].LeAppearance = info.LeAppearance;
                                            globalBTinfoList[i].IsSeparateBuds = true;
                                            // Marks the LE model as absorbed, so it is not added
                                            // to globalBTinfoList on its own.
                                            info.IsPartOfGroupDevice = true;
                                        }
                                        i++;
                                    }

                                    // With no classic container match, the LE device becomes its
                                    // own entry and counts toward _number_of_devices.
                                    if(!info.IsPartOfGroupDevice)
                                    {
                                        globalBTinfoList.Add(info);
                                        _number_of_devices++;
                                    }
                                }
                            }       
                            // Disposed whether or not a model was kept; the model holds copied
                            // values, not the device object.
                            bluetoothLeDevice?.Dispose();
                        }
                        catch (Exception ex)
                        {
                            StaticLogger.logger.SendError("Exception while detecting LE devices: " + ex.Message);
                        }
                        
                    }
                }
                catch (Exception ex)
                {
                    StaticLogger.logger.SendError("Exception while detecting BT LE devices: " + ex.Message);
                }
        }


        /// <summary>
        /// Formats an address as 12 lowercase hex digits, zero-padded, in six colon-joined pairs;
        /// e.g. 0x1A2B3C4D5E6F gives 1a:2b:3c:4d:5e:6f and 0xABCDEF gives 00:00:00:ab:cd:ef. Only
        /// the first 12 digits are used, so addresses are expected to fit in 48 bits.
        /// </summary>
        private static string ConvertAddressToColonSeparatedHex(ulong address)
        {
            string hexString = address.ToString("x12");
            string formattedHex = string.Join(":", Enumerable.Range(0, 6)
                                                                .Select(i => hexString.Substring(i * 2, 2)));

            return formattedHex;
        }

        /// <summary>
        /// Public collection that UpdateCollection changes in place on the scan thread; entries
        /// persist across scans and are matched by DeviceAddress.
        /// </summary>
        public ObservableCollection<BluetoothModel> BluetoothCollection = new ObservableCollection<BluetoothModel>();
    }

}
