// A stand-in for the 32feet.NET Bluetooth library (not the real one): connections, carried over
// loopback TCP. A device's address's low 16 bits are its TCP port on 127.0.0.1; this machine listens
// on its radio address's port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using InTheHand.Net.Bluetooth;

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        public BluetoothAddress DeviceAddress;

        internal BluetoothDeviceInfo(BluetoothAddress address)
        {
            DeviceAddress = address;
        }
    }

    public class BluetoothClient
    {
        /// <summary>
        /// How long an inquiry takes.
        /// </summary>
        const int INQUIRY_MS = 3000;

        private TcpClient tcp;

        public BluetoothClient()
        {
            BluetoothRadio.required();
            tcp = new TcpClient();
        }

        internal BluetoothClient(TcpClient accepted)
        {
            tcp = accepted;
        }

        public void Connect(BluetoothEndPoint remoteEP)
        {
            tcp.Connect(IPAddress.Loopback, remoteEP.Address.Port);
        }

        public bool Connected
        {
            get { return tcp.Connected; }
        }

        public Socket Client
        {
            get { return tcp.Client; }
        }

        /// <summary>
        /// The peer; its address carries the peer's TCP port.
        /// </summary>
        public BluetoothEndPoint RemoteEndPoint
        {
            get
            {
                IPEndPoint peer = (IPEndPoint)tcp.Client.RemoteEndPoint;
                return new BluetoothEndPoint(new BluetoothAddress((ulong)peer.Port), Guid.Empty);
            }
        }

        public Stream GetStream()
        {
            return tcp.GetStream();
        }

        public void Close()
        {
            tcp.Close();
        }

        /// <summary>
        /// The remembered devices, at most maxDevices, after the time an inquiry takes.
        /// </summary>
        public BluetoothDeviceInfo[] DiscoverDevices(int maxDevices, bool authenticated, bool remembered, bool unknown)
        {
            BluetoothRadio radio = BluetoothRadio.required();
            Thread.Sleep(INQUIRY_MS);
            List<BluetoothDeviceInfo> found = new List<BluetoothDeviceInfo>();
            foreach (KeyValuePair<BluetoothAddress, string> device in radio.remembered)
            {
                if (found.Count < maxDevices)
                    found.Add(new BluetoothDeviceInfo(device.Key));
            }
            return found.ToArray();
        }

        /// <summary>
        /// The remembered name, else an empty string.
        /// </summary>
        public string GetRemoteMachineName(BluetoothAddress device)
        {
            foreach (KeyValuePair<BluetoothAddress, string> remembered in BluetoothRadio.required().remembered)
            {
                if (remembered.Key.Equals(device))
                    return remembered.Value;
            }
            return "";
        }
    }

    /// <summary>
    /// Listens on the TCP port of this machine's radio address.
    /// </summary>
    public class BluetoothListener
    {
        private TcpListener listener;

        public BluetoothListener(Guid service)
        {
            listener = new TcpListener(IPAddress.Loopback, BluetoothRadio.required().LocalAddress.Port);
        }

        public void Start()
        {
            listener.Start();
        }

        /// <summary>
        /// Throws InvalidOperationException before Start.
        /// </summary>
        public bool Pending()
        {
            return listener.Pending();
        }

        public IAsyncResult BeginAcceptBluetoothClient(AsyncCallback callback, object state)
        {
            return listener.BeginAcceptTcpClient(callback, state);
        }

        public BluetoothClient EndAcceptBluetoothClient(IAsyncResult asyncResult)
        {
            return new BluetoothClient(listener.EndAcceptTcpClient(asyncResult));
        }

        public void Stop()
        {
            listener.Stop();
        }
    }
}
