using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Text;
using System.Threading;
using InterfacesIPC;
using PCPeregrinatoService.BlueConnector;
using PCPeregrinatoService.Connections;

namespace PCPeregrinatoService.Supporting
{
    /// <summary>
    /// The program's connections, one entry a connection in ConnID order.
    /// </summary>
    public class Processings
    {
        public static List<Processing> connections = new List<Processing>();

        static IpcChannel ipcChannel = null;

        /// <summary>
        /// Builds the connections and applies each one's saved settings; a connection that cannot
        /// be enabled stays off. Then hosts ControlClass for the plugins.
        /// </summary>
        public static void Initialise()
        {
            connections.Clear();
            connections.Add(new Processing(new BluetoothConnector(0)));
            ConnectionSettings settings = new ConnectionSettings();
            foreach (Processing item in connections)
            {
                item.AllowIncomming = settings.get("AllowIncomming", item.connection.ConnectorUUID);
                try
                {
                    item.setEnabled(settings.get("Enabled", item.connection.ConnectorUUID));
                }
                catch (Exception) { }
            }
            RegisterIpcServer();
        }

        /// <summary>
        /// The channel has a name of its own: under Mono most IPC channels are named "unix".
        /// </summary>
        internal static void RegisterIpcServer()
        {
            if (ipcChannel == null)
            {
                IDictionary ipcProps = new Hashtable();
                ipcProps["name"] = "pcperegrinato";
                ipcProps["authorizedGroup"] = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                ipcProps["portName"] = "PCPeregrinatoServicePort";
                ipcChannel = new IpcChannel(ipcProps, null, null);
                ChannelServices.RegisterChannel(ipcChannel, false);
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(ControlClass), "pcperegrinato", WellKnownObjectMode.Singleton);
            }
        }
    }

    /// <summary>
    /// One connection: its connector, the state asked for, and the work on its devices.
    /// </summary>
    public class Processing
    {
        public Connector connection;
        /// <summary>
        /// The state asked for; isEnabled() gives the connector's own.
        /// </summary>
        public bool Enabled;
        private bool allowIncomming;

        public Processing(Connector connection)
        {
            this.connection = connection;
            connection.EventDeviceFound += new onRemoteDeviceFound(onDeviceFound);
        }

        public bool isEnabled()
        {
            return connection.isEnabled();
        }

        /// <summary>
        /// Reaches the connector only when its state changes; enabling starts listening when
        /// AllowIncomming is set. Errors are the caller's to catch.
        /// </summary>
        public void setEnabled(bool Enabled)
        {
            this.Enabled = Enabled;
            if (Enabled == connection.isEnabled())
                return;
            connection.setEnabled(Enabled);
            if (Enabled && allowIncomming)
                connection.startListening();
        }

        /// <summary>
        /// Starts or stops the connector's listening while the connector is enabled; never throws.
        /// </summary>
        public bool AllowIncomming
        {
            get { return allowIncomming; }
            set
            {
                allowIncomming = value;
                try
                {
                    if (!connection.isEnabled())
                        return;
                    if (value && !connection.isListening())
                        connection.startListening();
                    else if (!value && connection.isListening())
                        connection.stopListening();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// A device that the listener accepted takes the place of an equal one, or joins the list,
        /// and its work starts. Accepts end on pool threads, two at once when two devices connect
        /// together, so the list is locked.
        /// </summary>
        private void onDeviceFound(object sender, DeviceFoundEventArgs e)
        {
            int index;
            lock (connection.remoteDevices)
            {
                index = connection.remoteDevices.addRemoteDevice(e.remoteDevice);
                if (index == -1)
                    index = connection.remoteDevices.Count - 1;
                else
                    connection.remoteDevices[index] = e.remoteDevice;
            }
            e.remoteDevice.ConnId = connection.ConnID;
            e.remoteDevice.DeviceId = index;
            startWork(e.remoteDevice);
        }

        /// <summary>
        /// Connects the device, then reads what it sends; a device that is already connected is
        /// read at once.
        /// </summary>
        public void startWork(RemoteDevice device)
        {
            device.EventConnected -= new onConnectedHandler(onConnected);
            device.EventConnected += new onConnectedHandler(onConnected);
            if (device.isConnected())
                startReading(device);
            else
                device.connect();
        }

        private void onConnected(object o, connectionEventArgs e)
        {
            startReading(e.remoteDevice);
        }

        private void startReading(RemoteDevice device)
        {
            Thread reader = new Thread(read);
            reader.IsBackground = true;
            reader.Start(device);
        }

        /// <summary>
        /// Hands each frame that the device sends to its plugin. A frame for a plugin that is not
        /// running is dropped; the end of the stream, or an error on it, ends the reading.
        /// </summary>
        private void read(object deviceObj)
        {
            RemoteDevice device = deviceObj as RemoteDevice;
            try
            {
                Stream stream = device.getStream();
                while (true)
                {
                    byte[] packageName = Frames.readValue(stream);
                    byte[] data = Frames.readValue(stream);
                    if (packageName == null || data == null)
                        return;
                    string name = Encoding.UTF8.GetString(packageName);
                    string id = device.ConnId + "_" + device.DeviceId;
                    try
                    {
                        IMyControler plugin = (IMyControler)Activator.GetObject(typeof(IMyControler), "ipc://PCPeregrinato_Plugin_" + name + "_" + id + "/" + id);
                        plugin.DoFunction(device.ConnId, device.DeviceId, 0, name, data);
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception) { }
        }
    }
}
