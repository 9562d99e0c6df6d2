/*
 * Wraps one Bluetooth peer as a RemoteDevice, built from an address, an endpoint, or a client that
 * is already connected. connect and reconnect start a background thread that opens a fresh
 * BluetoothClient to remoteEndPoint and raises the base class's connected or error event from that
 * thread. disconnect closes the client and raises the disconnected event. IsConnected tests the
 * live socket, equality compares getAttribute strings, and the stream accessors need remoteClient
 * to hold a connected client.
 */
using System;
using PCPeregrinatoService.Connections;
using InTheHand.Net.Sockets;
using InTheHand.Net;
using System.IO;
using System.Threading;


namespace PCPeregrinatoService.BlueConnector
{
    /// <summary>
    /// remoteEndPoint identifies the peer; remoteClient is the live client and stays null until a
    /// connect succeeds.
    /// </summary>
    public class BTRemoteDevice :RemoteDevice
    {
        public BluetoothClient remoteClient = null;
        /// <summary>
        /// Service class id joined to the address in the address-based constructor; connect reaches
        /// the peer's service through it via remoteEndPoint.
        /// </summary>
        private Guid ServiceName = new Guid("{50d6552c-996d-45bb-9876-b6092ecce88a}");
        public BluetoothEndPoint  remoteEndPoint;



        #region Override Methods
        /// <summary>
        /// If the endpoint cannot be built, remoteEndPoint stays null and later name, attribute or
        /// connect calls fail.
        /// </summary>
        public BTRemoteDevice(BluetoothAddress btAddr, int ConnID)
            : base(ConnID)
        {
            try
            {
                remoteEndPoint = new BluetoothEndPoint(btAddr, ServiceName);
            }
            catch (Exception e) { }
            remoteClient = null;
        }

        public BTRemoteDevice(BluetoothEndPoint bt, int connid)
            : base(connid)
        {
            remoteEndPoint = bt;
            remoteClient = null;
        }

        /// <summary>
        /// Takes over a client that is already connected, such as one accepted by a listener; an
        /// unconnected client throws, so no device object is created for it.
        /// </summary>
        public BTRemoteDevice(BluetoothClient bt, int connid)
            : base(connid)
        {
            if (bt.Connected)
            {
                remoteEndPoint = bt.RemoteEndPoint;
                remoteClient = bt;
            }
            else
            {
                throw new Exception("Device is failed to connect");
            }
        }

        /// <summary>
        /// Uses a separate, short-lived BluetoothClient only for the name lookup, so it works
        /// without remoteClient; a null remoteEndPoint throws here.
        /// </summary>
        public override string getName()
        {
            BluetoothClient bc = new BluetoothClient();
            string name = bc.GetRemoteMachineName(remoteEndPoint.Address);
            bc.Close();
            return name;
        }

        /// <summary>
        /// When the Sap text has no colon, index 1 is out of range and the catch returns the
        /// address's own ToString instead.
        /// </summary>
        public override string getAttribute()
        {
            string Address;
            try
            {
                Address = remoteEndPoint.Address.Sap.ToString().Split(':')[1];
            }
            catch (Exception e)
            {
                Address = remoteEndPoint.Address.ToString();

            }
            return Address;

        }
        /// <summary>
        /// Devices match when their getAttribute strings are equal ignoring case and surrounding
        /// whitespace; an argument that is not a BTRemoteDevice fails the cast and gives false, as
        /// does any exception from either getAttribute.
        /// </summary>
        public override bool isEquals(RemoteDevice rm)
        {
            try
            {
                BTRemoteDevice rdevice = (BTRemoteDevice)rm;
                if (rdevice.getAttribute().ToLower().Trim().Equals(getAttribute().ToLower().Trim()))
                    return true;
                return false;
            }
            catch (Exception E)
            {
                return false;
            }
        }
        public override bool isConnected()
        {
            return     IsConnected;
        }
        /// <summary>
        /// A zero-timeout read poll is true both when data is waiting and when the peer has closed;
        /// peeking one byte tells them apart, since 0 bytes means the remote end closed. Peek
        /// leaves the byte for the next reader, and any exception counts as not connected.
        /// </summary>
        public bool IsConnected
        {
            get {
                try
                {
                    if (remoteClient != null && remoteClient.Connected && remoteClient.Client.Connected)
                    {
                        if (remoteClient.Client.Poll(0,System.Net.Sockets.SelectMode.SelectRead))
                        {
                            byte[] ff = new byte[1];
                            if (remoteClient.Client.Receive(ff, System.Net.Sockets.SocketFlags.Peek) == 0)
                                return false;
                            return true;
                        }
                        return true;
                    }
                    else
                        return false;
                }
                catch
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Returns at once; the outcome arrives later through EventConnected or EventError. A call
        /// made while a connect thread is still alive does nothing.
        /// </summary>
        public override void connect()
        {
                if (!IsConnected)
                    if (connectit == null || !connectit.IsAlive)
                    {
                        
                        connectit = new Thread(new ThreadStart(connectit_func));
                        connectit.Start();
                    }
        }
        /// <summary>
        /// At most one worker per device; connect and reconnect check IsAlive so attempts never
        /// overlap.
        /// </summary>
        private  Thread connectit;
        private  void connectit_func()
        {

            
            try
            {
                try
                {
                    // On a first connect remoteClient is null; the resulting exception is
                    // ignored.
                    remoteClient.Close();
                }
                catch(Exception e){}
                // remoteClient is replaced only after Connect succeeds, so IsConnected stays false
                // during the attempt, and the connected handlers run on this worker thread.
                BluetoothClient client = new BluetoothClient();
                client.Connect(remoteEndPoint);
                remoteClient = client;
                 
                onConnected(new connectionEventArgs(this));
            }
            catch(Exception e)
            {
                
                // Connect failures, including a null remoteEndPoint, reach callers only through
                // EventError, never as a thrown exception.
                OnEventError(new connectionEventArgs(this),e);
            }
        }
        /// <summary>
        /// Throws when no connect has succeeded yet, because remoteClient is still null; the
        /// disconnected event follows only a Close that returned.
        /// </summary>
        public override void disconnect()
        {
            remoteClient.Close();
            OnEventDisconnected(new connectionEventArgs(this));
        }
        /// <summary>
        /// Unlike disconnect, a failing Close is swallowed here and then no disconnected event is
        /// raised; afterwards a connect thread starts as in connect.
        /// </summary>
        public override void reconnect()
        {
            try
            {
                remoteClient.Close();
                OnEventDisconnected(new connectionEventArgs(this));
            }
            catch (Exception e) { }
            if (!IsConnected)
                if (connectit == null || !connectit.IsAlive)
                {
                    connectit = new Thread(new ThreadStart(connectit_func));
                    connectit.Start();
                }
                
        }
        /// <summary>
        /// Each call asks the current client for its stream, and it throws while remoteClient is
        /// null.
        /// </summary>
        public Stream Stream
        {
            get { return remoteClient.GetStream(); }
        }
        public override Stream getStream()
        {
            return remoteClient.GetStream();
        }
        #endregion
    }
}
