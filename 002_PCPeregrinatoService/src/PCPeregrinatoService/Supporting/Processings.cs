using System;
using System.Collections.Generic;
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

        /// <summary>
        /// Builds the connections and applies each one's saved settings. A connection that cannot
        /// be enabled stays off.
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
        /// and its work starts.
        /// </summary>
        private void onDeviceFound(object sender, DeviceFoundEventArgs e)
        {
            int index = connection.remoteDevices.addRemoteDevice(e.remoteDevice);
            if (index == -1)
                index = connection.remoteDevices.Count - 1;
            else
                connection.remoteDevices[index] = e.remoteDevice;
            e.remoteDevice.ConnId = connection.ConnID;
            e.remoteDevice.DeviceId = index;
            startWork(e.remoteDevice);
        }

        /// <summary>
        /// Connects the device; one that is already connected stays as it is.
        /// </summary>
        public void startWork(RemoteDevice device)
        {
            device.connect();
        }
    }
}
