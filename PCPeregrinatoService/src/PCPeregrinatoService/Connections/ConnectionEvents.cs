/*
 * Declares the delegates and EventArgs classes through which connectors and remote devices report
 * start, stop, errors, accepted devices, finished searches and connection changes. Most args
 * classes take their public field through the constructor. searchDeviceFoundArgs has no
 * constructor, so its field is filled in after construction. The error delegates pass the
 * exception as a separate third parameter rather than inside the args.
 */
using System;

namespace PCPeregrinatoService.Connections
{
    #region Connector events
    public delegate void onStartHandler(object sender, connectorEventArgs e);
    public delegate void onStopHandler(object sender, connectorEventArgs e);
    public delegate void onErrorOccuredHandler(object sender, connectorEventArgs e, Exception ex);
    public delegate void onRemoteDeviceFound(object sender, DeviceFoundEventArgs e);
    /// <summary>
    /// The connection id comes as its own parameter beside the found devices.
    /// </summary>
    public delegate void onSearchCompleted(object sender, int ConnId, searchCompletedEventArgs e);
    public delegate void onSearchDeviceFound(object sender, searchDeviceFoundArgs e);
    #endregion

    #region Remote device events
    public delegate void onConnectedHandler(object o, connectionEventArgs e);
    public delegate void onDisconnectedHandler(object o, connectionEventArgs e);
    public delegate void onErrorHandler(object o, connectionEventArgs e, Exception ex);
    #endregion

    /// <summary>
    /// Carries the connector's tagObject.
    /// </summary>
    public class connectorEventArgs : EventArgs
    {
        /// <summary>
        /// Typed as object, so handlers must cast it to whatever the connector stored.
        /// </summary>
        public object tagObject;
        public connectorEventArgs(object tagObject)
        {
            this.tagObject = tagObject;
        }
    }

    /// <summary>
    /// A device that the connector's listener accepted.
    /// </summary>
    public class DeviceFoundEventArgs : EventArgs
    {
        public RemoteDevice remoteDevice;
        public DeviceFoundEventArgs(RemoteDevice remoteDevice)
        {
            this.remoteDevice = remoteDevice;
        }
    }

    /// <summary>
    /// The devices that a search found; empty after a failed search.
    /// </summary>
    public class searchCompletedEventArgs : EventArgs
    {
        public RemoteDevice[] remoteDevices;
        public searchCompletedEventArgs(RemoteDevice[] remoteDevices)
        {
            this.remoteDevices = remoteDevices;
        }
    }

    public class searchDeviceFoundArgs : EventArgs
    {
        /// <summary>
        /// No constructor sets this, so it stays null until the raiser assigns it.
        /// </summary>
        public RemoteDevice remoteDevice;
    }

    public class connectionEventArgs : EventArgs
    {
        public RemoteDevice remoteDevice;
        public connectionEventArgs(RemoteDevice remoteDevice)
        {
            this.remoteDevice = remoteDevice;
        }
    }
}
