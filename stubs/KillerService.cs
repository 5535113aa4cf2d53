// Stand-in for the outside KillerService assembly: the data interfaces the network service
// returns, their factories, and the service client (ServiceHelper._killerService) with its
// GroupBoostManager and ServiceManager. Action lists are kept in memory.
using System;
using System.Collections.Generic;
using KillerNetworkServiceLib;
using UIUtils;

namespace KillerService
{
    public enum ProcessDomainType
    {
    }

    public class BandwidthInfo
    {
        public long Bandwidth { get; set; }
    }

    public interface IProcessDomainInfo
    {
        string Name { get; }
        string Description { get; }
        string Category { get; set; }
        bool Pinned { get; set; }
        int Priority { get; set; }
        int BandwidthLimitUp { get; set; }
        int BandwidthLimitDown { get; set; }
        BandwidthInfo BandwidthUp { get; }
        BandwidthInfo BandwidthDown { get; }
        DateTime TimeFirstConnected { get; }
        ProcessDomainType Type { get; }
        int NetworkInterfaceInfoID { get; }
    }

    public class ProcessDomainInfo : IProcessDomainInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public bool Pinned { get; set; }
        public int Priority { get; set; }
        public int BandwidthLimitUp { get; set; } = -1;
        public int BandwidthLimitDown { get; set; } = -1;
        public BandwidthInfo BandwidthUp { get; set; } = new BandwidthInfo();
        public BandwidthInfo BandwidthDown { get; set; } = new BandwidthInfo();
        public DateTime TimeFirstConnected { get; set; } = DateTime.Now;
        public ProcessDomainType Type { get; set; }

        /// <summary>
        /// -1: no interface is known for the traffic.
        /// </summary>
        public int NetworkInterfaceInfoID { get; set; } = -1;

        public ProcessDomainInfo(string nameWithPath, string category, ProcessDomainType type)
        {
            Name = nameWithPath;
            Description = nameWithPath;
            Category = category;
            Type = type;
        }
    }

    public static class ProcessDomainInfoFactory
    {
        public static IProcessDomainInfo CreateProcessDomainInfo(string nameWithPath, string category, ProcessDomainType type)
        {
            return new ProcessDomainInfo(nameWithPath, category, type);
        }
    }

    public interface ICategoryInfo
    {
        string Name { get; }
        int Priority { get; }
    }

    public class CategoryInfo : ICategoryInfo
    {
        public string Name { get; }
        public int Priority { get; }

        public CategoryInfo(string name, int priority)
        {
            Name = name;
            Priority = priority;
        }
    }

    /// <summary>
    /// Interface type as the service reports it.
    /// </summary>
    public class NetworkInterfaceTypeInfo
    {
        public NetworkInterfaceType_Type InterfaceType { get; }

        public NetworkInterfaceTypeInfo(NetworkInterfaceType_Type type)
        {
            InterfaceType = type;
        }

        public bool IsType(NetworkInterfaceType_Type type)
        {
            return (InterfaceType & type) == type;
        }
    }

    public static class ServiceUtils
    {
        public static NetworkInterfaceTypeInfo GetNetworkInterfaceTypeFromRaw(int rawType)
        {
            return new NetworkInterfaceTypeInfo((NetworkInterfaceType_Type)rawType);
        }
    }

    public interface INetworkInterfaceInfo
    {
        string MACAddress { get; }
        bool Connected { get; }
        NetworkInterfaceTypeInfo NetworkInterfaceType { get; }
    }

    public class NetworkInterfaceInfo : INetworkInterfaceInfo
    {
        public string MACAddress { get; set; }
        public bool Connected { get; set; }
        public NetworkInterfaceTypeInfo NetworkInterfaceType { get; set; }
    }

    public interface INetworkInterfaceInfoDetailed
    {
        string MACAddress { get; }
        string Name { get; }
        int NetworkInfoID { get; }
        APBand WirelessAPBand { get; }
        PhyType WirelessLinkMode { get; }
        int WirelessSignalstrength { get; }
        int LinkSpeedDown { get; }
        int LinkSpeedUp { get; }
        string DefaultGateway { get; }
        string IPV4Address { get; }
        string IPV6Address { get; }
        string SubnetMask { get; }
        bool IsWireless();
    }

    /// <summary>
    /// Link speeds are in Mbit/s; -1 means unknown. Wireless band, mode and signal come from the
    /// service and are unknown here.
    /// </summary>
    public class NetworkInterfaceInfoDetailed : INetworkInterfaceInfoDetailed
    {
        private readonly bool _isWireless;

        public string MACAddress { get; set; }
        public string Name { get; set; }
        public int NetworkInfoID { get; set; }
        public APBand WirelessAPBand { get; set; }
        public PhyType WirelessLinkMode { get; set; } = PhyType.UNKNOWN;
        public int WirelessSignalstrength { get; set; } = -1;
        public int LinkSpeedDown { get; set; } = -1;
        public int LinkSpeedUp { get; set; } = -1;
        public string DefaultGateway { get; set; }
        public string IPV4Address { get; set; }
        public string IPV6Address { get; set; }
        public string SubnetMask { get; set; }

        public NetworkInterfaceInfoDetailed(bool isWireless)
        {
            _isWireless = isWireless;
        }

        public bool IsWireless()
        {
            return _isWireless;
        }
    }

    public interface INetworkInfo
    {
        int ID { get; }
        bool Connected { get; }
    }

    public class NetworkInfo : INetworkInfo
    {
        public int ID { get; }
        public bool Connected { get; }

        public NetworkInfo(int id, bool connected)
        {
            ID = id;
            Connected = connected;
        }
    }

    public interface IMultiInterfacePriority
    {
        string MACAddress { get; }
        int PriorityNumber { get; }
    }

    public class MultiInterfacePriority : IMultiInterfacePriority
    {
        public string MACAddress { get; }
        public int PriorityNumber { get; }

        public MultiInterfacePriority(int priorityNumber, string macAddress)
        {
            PriorityNumber = priorityNumber;
            MACAddress = macAddress;
        }
    }

    public interface IGroupBoostActionInfo
    {
        string ServiceName { get; }
        string Category { get; }
        int Priority { get; }
        ServiceState ServiceState { get; }
    }

    public class GroupBoostActionInfo : IGroupBoostActionInfo
    {
        public string ServiceName { get; set; }
        public string Category { get; set; }
        public int Priority { get; set; }
        public ServiceState ServiceState { get; set; }
    }

    public static class GroupBoostActionInfoFactory
    {
        public static IGroupBoostActionInfo CreateGroupBoostActionInfo(string group, string serviceName, ServiceStart serviceStart, ServiceState serviceState, bool restore)
        {
            return new GroupBoostActionInfo()
            {
                ServiceName = serviceName,
                Category = group,
                ServiceState = serviceState
            };
        }
    }

    public interface IWin32ServiceInfo
    {
        string Name { get; }
        string DisplayName { get; }
        string Description { get; }
    }

    public class GroupBoostManager
    {
        private readonly Dictionary<string, List<IGroupBoostActionInfo>> _actions = new Dictionary<string, List<IGroupBoostActionInfo>>();

        public bool SetBoostedGroupCategoryActionList(string group, List<IGroupBoostActionInfo> actions)
        {
            _actions[group] = new List<IGroupBoostActionInfo>(actions);
            return true;
        }

        public bool GetBoostedGroupCategoryActionList(string group, ref List<IGroupBoostActionInfo> actions)
        {
            actions = _actions.TryGetValue(group, out List<IGroupBoostActionInfo> stored) ? new List<IGroupBoostActionInfo>(stored) : new List<IGroupBoostActionInfo>();
            return true;
        }
    }

    /// <summary>
    /// The service's list of Win32 services; the stand-in service manages none.
    /// </summary>
    public class ServiceManager
    {
        public bool GetWin32ServiceList(bool activeOnly, out List<IWin32ServiceInfo> services)
        {
            services = new List<IWin32ServiceInfo>();
            return true;
        }
    }

    public class KillerServiceClient
    {
        public GroupBoostManager GroupBoostManager { get; } = new GroupBoostManager();
        public ServiceManager ServiceManager { get; } = new ServiceManager();
    }
}
