/*
 * Base class for connection transports: it holds the id, UUID, display name and the remoteDevices
 * list, and exposes lifecycle, error and search events that subclasses raise through the On
 * helpers. Lifecycle and search methods default to doing nothing or returning null or false until
 * a subclass overrides them. Every event passes a new object() as sender, so handlers identify the
 * source through the event arguments or ConnID instead.
 */
using System;
using System.Windows.Forms;


namespace PCPeregrinatoService.Connections
{
    public class Connector
    {
        /// <summary>
        /// Subclasses put this into the connectorEventArgs of their started and stopped events.
        /// </summary>
        public object tagObject;
        public Guid ConnectorUUID;

        #region Events
        public event onStartHandler EventStarted;
        public event onStopHandler EventStopped;
        public event onErrorOccuredHandler EventError;
        #endregion
        public int ConnID;
        public RemoteDevices remoteDevices = new RemoteDevices();
        public string DISP_NAME = "";
        public Connector(int ConnID ,Guid ConnectorUUID)
        {
            this.ConnectorUUID = ConnectorUUID;
            this.ConnID = ConnID;
        }
        public void onStarted(connectorEventArgs e)
        {
            // Each helper checks for subscribers first, because invoking an event with none
            // attached would throw.
            if (EventStarted != null)
                EventStarted(new object(), e);
        }
        public void OnStopped(connectorEventArgs e)
        {
            if (EventStopped != null)
                EventStopped(new object(), e);
        }
        public void OnError(connectorEventArgs e, Exception ex)
        {
            if (EventError != null)
                EventError(new object(), e, ex);
        }

        #region Events
        public event onRemoteDeviceFound EventDeviceFound;
        public event onSearchCompleted EventSearchCompleted;
        public event onSearchDeviceFound EventSearchDeviceFound;
        #endregion
        public void OnRemoteDeviceFound(DeviceFoundEventArgs e)
        {
            if (EventDeviceFound != null)
               EventDeviceFound(new object(), e);
        }
        /// <summary>
        /// ConnId is passed separately so handlers can tell which connector finished searching.
        /// </summary>
        public void onSearchCompleted(searchCompletedEventArgs e, int ConnId)
        {
            if (EventSearchCompleted != null)
                EventSearchCompleted(new object(), ConnId, e);
        }
        public void onSearchDeviceFound(searchDeviceFoundArgs e)
        {
            if (EventSearchDeviceFound != null)
                EventSearchDeviceFound(new object(), e);
        }
       
        #region Abstract methods
        public virtual void startListening() { }
        public virtual void stopListening() { }
        public virtual string getAddress() { return null; }
        public virtual void setEnabled(bool Enabled) { }
        public virtual bool isEnabled()
        { return false; }
        public virtual void Initialise() { }
        /// <summary>
        /// The default performs no search, and the isEnabled result is discarded.
        /// </summary>
        public virtual void startSearch() { isEnabled(); }
        public virtual void stopSearch() { }
        public virtual bool isListening() { return false; }
        public virtual RemoteDevice showAddDialog(IWin32Window parent)
        { return null; }
        #endregion
    }
}
