/*
 * Provides the Bluetooth connector: it accepts incoming peers, discovers nearby devices and
 * switches the adapter on and off. Initialise, directly or through setEnabled(true), must run
 * before startListening, stopListening or startSearch, because it creates Adapter and btListener.
 * Listening is a chain of asynchronous accepts, and each accepted client becomes a BTRemoteDevice
 * raised through EventDeviceFound. Discovery runs on its own thread and reports through
 * onSearchCompleted. setEnabled(false) disconnects the connected devices in remoteDevices, stops
 * listening and drops both objects.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using InTheHand.Net;
using PCPeregrinatoService.Connections;
using PCPeregrinatoService.BlueConnector.Dialog;
using InTheHand.Net.Sockets;
using InTheHand.Net.Bluetooth;



namespace PCPeregrinatoService.BlueConnector
{
    public class BluetoothConnector : Connector
    {
        private const int MAX_MESSAGE_SIZE = 16384;
        public BluetoothClient Adapter = null;
        private BluetoothListener btListener = null;
        /// <summary>
        /// Shared by startListening, stopListening and the accept callback; once false, the
        /// callback stops re-arming.
        /// </summary>
        private bool doListen = false;
        private Thread searchThread;
        /// <summary>
        /// Same value as BTRemoteDevice's ServiceName, so outgoing connects target the service this
        /// listener registers; the UUID passed to the base constructor is a different value.
        /// </summary>
        private Guid ServiceNameIn = new Guid("50d6552c-996d-45bb-9876-b6092ecce88a");
        public BluetoothConnector(int ConnID)
            : base(ConnID, new Guid("{50d65523-996d-45bb-9876-b6092ecce88a}"))
        {
            DISP_NAME = "Bluetooth Connections";
        }
        public override void startListening()
        {
            try
            {
                // Pending serves as a started check: if it throws, the listener is started, so a
                // second call after a stop does not start it twice.
                try
                {
                    btListener.Pending();
                }
                catch (Exception e1)
                {
                    btListener.Start();
                }
                doListen = true;
                btListener.BeginAcceptBluetoothClient(new AsyncCallback(deviceFound), btListener);
                onStarted(new connectorEventArgs(this.tagObject));
            }
            catch (Exception e)
            {
                // Any failure, such as btListener still null before Initialise, leaves listening
                // off and raises no started event.
                doListen = false;
            }
        }
        /// <summary>
        /// The next accept is armed before this one is ended so peers keep being accepted.
        /// Exceptions, including one from a client that is not connected, are swallowed and that
        /// peer is dropped; with doListen false the callback neither ends nor re-arms.
        /// </summary>
        private void deviceFound(IAsyncResult result)
        {
            try
            {
                BluetoothListener listener = (BluetoothListener)result.AsyncState;
                if (doListen)
                {
                    listener.BeginAcceptBluetoothClient(new AsyncCallback(deviceFound), listener);
                    BluetoothClient client = listener.EndAcceptBluetoothClient(result);
                    BTRemoteDevice dv = new BTRemoteDevice(client, ConnID);
                    OnRemoteDeviceFound(new DeviceFoundEventArgs(dv));

                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Each call replaces both Adapter and btListener with new instances.
        /// </summary>
        public override void Initialise()
        {
            base.Initialise();
            Adapter = new BluetoothClient();
            btListener = new InTheHand.Net.Sockets.BluetoothListener(ServiceNameIn);
        }
        public override void setEnabled(bool Enabled)
        {
            if (Enabled)
                Initialise();
            else
            {

                // Adapter is nulled first, so isEnabled reports false from here on; a failing
                // disconnect is ignored so the remaining devices are still closed.
                Adapter.Close();
                Adapter = null;
                foreach (var item in remoteDevices)
                {
                    if (item.isConnected())
                    {
                        try
                        {
                            item.disconnect();
                        }
                        catch (Exception e) { }
                    }
                }
                // Must come before btListener is nulled, because stopListening calls Stop on it.
                stopListening();
                btListener = null;

            }
        }

        public override bool isEnabled()
        {
            if (Adapter == null)
                return false;
            return true;

        }

        public override bool isListening()
        {
            return doListen;
        }
        public override void stopListening()
        {
            doListen = false;
            btListener.Stop();
            OnStopped(new connectorEventArgs(this.tagObject));
        }
        public override void stopSearch()
        {
            // Exceptions are ignored, including the null searchThread when no search has been
            // started.
            try
            {
                if (searchThread.IsAlive)
                    searchThread.Abort();

            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Does nothing while disabled, and a new thread starts only when none exists or the
        /// previous one has finished, so at most one search runs.
        /// </summary>
        public override void startSearch()
        {
            if (isEnabled())
            {
                if (searchThread == null)
                {
                    searchThread = new Thread(search);
                    searchThread.Start();
                }
                else if (!searchThread.IsAlive)
                {
                    searchThread = new Thread(search);
                    searchThread.Start();
                }
            }
        }

        private void search()
        {
            RemoteDevice[] bl = new RemoteDevice[0];
            try
            {

                // Asks for up to 50 devices, including authenticated and remembered ones but not
                // unknown ones, so unpaired devices in range are not listed.
                BluetoothDeviceInfo[] list = Adapter.DiscoverDevices(50, true, true, false);
                bl = new RemoteDevice[list.Length];
                for (int i = 0; i < list.Length; i++)
                {
                    bl[i] = new BTRemoteDevice(list[i].DeviceAddress, this.ConnID);
                }
            }
            catch (Exception e)
            {
            }
            // Reported even after a failure, with the empty array, so listeners always receive a
            // result.
            onSearchCompleted(new searchCompletedEventArgs(bl), ConnID);

        }

        public override string getAddress()
        {
            var radio = BluetoothRadio.PrimaryRadio;
            if (radio == null)
            {
                Console.WriteLine("No radio hardware or unsupported software stack");
                return "<Bluetooth-Address>";
            }

            // Format "C" gives the address as colon-separated hex pairs.
            return radio.LocalAddress.ToString("C");
        }

        public override RemoteDevice showAddDialog(IWin32Window parent)
        {
            return BTConnectionDialog.getDeviceShowDialog(parent, ConnID);
        }
    }
}
