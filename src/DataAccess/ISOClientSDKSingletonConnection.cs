using Intel.IntelConnect.IPC.Sdk.v1;
using Overclocking.Plugin.ClientSDK.v1;
using System;
using System.Threading.Tasks;  
using UIUtils;
using UIUtils.Logging;

namespace Killer.DataAccess
{
    public class ISOClientSDKSingletonConnection
    {
        // Private static instance of the singleton
        private static ISOClientSDKSingletonConnection _instance = null;
        private static readonly object _lock = new object(); // To ensure thread safety

        private ISDKClientChannel _channel;
        public Action OnConnectionLost;

        // Private constructor to prevent instantiation from outside
        private ISOClientSDKSingletonConnection()
        {
            InitChannel();
        }

        private void InitChannel()
        {
            // Create and initialize the Channel instance
            _channel = OverclockingApi.CreateSdkChannel(EtwLoggerFactory.Create());
            _channel.OnDisconnect += OnDisconnected;
        }
        // Public static method to get the instance, thread-safe
        public static ISOClientSDKSingletonConnection Instance
        {
            get
            {
                // Creation happens inside the lock so concurrent callers share one instance and
                // one channel.
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new ISOClientSDKSingletonConnection();
                    }
                   
                    return _instance;
                }
            }
        }

        // Whether the instance is created
        public static bool IsInstanceCreated
        {
            get
            {
                lock(_lock)
                {
                    return _instance != null;
                }
            }
        }

        //async connect to the server
        public async Task<bool> ConnectAsync()
        {
            try
            {
                // failed to open channel
                if (!await _channel.ConnectAsync())
                {
                    StaticLogger.logger.SendError($"ISOClientSDKSingletonConnection : Failed to connect to server");
                    return false;
                }
                StaticLogger.logger.SendInfo($"ISOClientSDKSingletonConnection : Connection established");
                return true;
            }
            catch (Exception e)
            {
                // Exceptions are logged and reported as false, so callers only ever see a bool.
                StaticLogger.logger.SendError($"Error Creating channel and connectiong to server - {e}");
                return false;
            }
        }
        // Public property to access the underlying client instance
        public OverclockingApi Client
        {
            // Each read wraps the current channel in a new OverclockingApi, so keeping a client
            // across ResetConnection leaves it tied to the old, disposed channel.
            get { return new OverclockingApi(_channel); }
        }

        // Public property for accessing the underlying channel
        public ISDKClientChannel Channel
        {
            get { return _channel; }
        }
        /// <summary>
        /// Afterwards _channel is null, so Client, Channel and ConnectAsync have nothing to work
        /// with until ResetConnection builds a new channel. Calling it twice is harmless because of
        /// the null check.
        /// </summary>
        public void CloseChannel()
        {
            if (_channel != null)
            {
                try
                {
                    // Unsubscribe before Dispose so a disconnect raised while disposing does not
                    // fire OnConnectionLost for a close that was asked for.
                    _channel.OnDisconnect -= OnDisconnected;
                    _channel.Dispose();
                }
                catch(Exception e) 
                { 
                    StaticLogger.logger.SendError($"ISOClientSDKSingletonConnection: Exception during CloseChannel - {e}");
                }
                finally
                {
                    // Cleared even when Dispose throws, so a half-closed channel is never reused.
                    _channel = null;
                }
            }
        }
        /// <summary>
        /// Detaches and disposes the old channel, then builds a fresh one, but does not connect it;
        /// callers must call ConnectAsync again. If InitChannel throws, the error is logged and
        /// _channel stays null, so the next ConnectAsync reports failure.
        /// </summary>
        public void ResetConnection()
        {
            try
            {
                StaticLogger.logger.SendInfo("Resetting connection...");
                if (_channel != null)
                {
                    _channel.OnDisconnect -= OnDisconnected;
                    _channel.Dispose();
                    _channel = null;
                }
                InitChannel();
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError($"Exception while creating new channel - {e}");
            }
        }
        public void OnDisconnected()
        {
            // Null-conditional, so a drop with no subscriber is ignored.
            OnConnectionLost?.Invoke();
        }
    }
}
