/*
 * Base class for a peer device handled by connectors: it holds ids and tag fields plus the
 * connected, disconnected and error events, which subclasses raise through the On helpers. Device
 * operations default to doing nothing or returning null or false. getIndex locates a device in a
 * list through isEquals.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PCPeregrinatoService.Connections
{
    public class RemoteDevice
    {
        #region Events
        public event onConnectedHandler EventConnected;
        public event onDisconnectedHandler EventDisconnected;
        public event onErrorHandler EventError;
        #endregion
        public object tagObject;
        public object connection;
        public bool isWorking;
        /// <summary>
        /// Only ConnId is set by the constructor; DeviceId keeps its default of 0 unless assigned
        /// elsewhere.
        /// </summary>
        public int ConnId ,DeviceId ;

        public RemoteDevice(int ConnID)
        {
            this.ConnId = ConnID;
        }
        public void onConnected(connectionEventArgs e)
        {
            if (EventConnected != null)
                EventConnected(new object(), e);
        }
        public void OnEventDisconnected(connectionEventArgs e)
        {
            if (EventDisconnected != null)
                EventDisconnected(new object(), e);
        }
        public void OnEventError(connectionEventArgs e, Exception ex)
        {
            if (EventError != null)
                EventError(new object(), e, ex);
        }
        #region Abstract Methods
        public virtual object[] getData() { return null; }
        public virtual void setData(object[] a) { }
        public virtual string getName() { return null; }
        public virtual void setName(string DISP_NAME) { }
        public virtual string getAttribute() { return null; }
        public virtual bool isConnected() { return false; }
        public virtual void reconnect() { }
        public virtual void connect() { }
        public virtual void disconnect() { }
        public virtual Stream getStream() { return null; }
        public virtual bool isEquals(RemoteDevice rm) { return false; }
        #endregion
        /// <summary>
        /// Calls each item's isEquals with this device, so the item's override judges the match;
        /// for a list [A, B] where only B matches, the result is 1. With the base isEquals, which
        /// returns false, the result is -1.
        /// </summary>
        public int getIndex(List<RemoteDevice> remoteDevices)
        {
            int i = 0;
            foreach (RemoteDevice item in remoteDevices)
            {
                if (item.isEquals(this))
                    return i;
                i++;
            }
            return -1;
        }
    }
}
