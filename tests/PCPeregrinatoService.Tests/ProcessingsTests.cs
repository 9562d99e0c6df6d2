/*
 * Checks the rules that Processing and RemoteDevices keep, using a connector and a device that
 * only count the calls that reach them. Each test builds a Processing over the connector, sets the
 * connector's fields, acts through the Processing or the connector, and then reads the counters.
 */
using System;
using PCPeregrinatoService.BlueConnector;
using PCPeregrinatoService.Connections;
using PCPeregrinatoService.Supporting;
using InTheHand.Net;
using Xunit;

namespace PCPeregrinatoService.Tests
{
    /// The rules that the window's jobs rest on.
    public class ProcessingsTests
    {
        /// A connector that counts what reaches it.
        class CountingConnector : Connector
        {
            public bool enabled, listening, failListening;
            public int setEnabledCalls, startListeningCalls, stopListeningCalls;

            public CountingConnector() : base(0, Guid.NewGuid()) { }
            public override bool isEnabled() { return enabled; }
            public override bool isListening() { return listening; }
            public override void setEnabled(bool Enabled) { setEnabledCalls++; enabled = Enabled; }
            /// <summary>
            /// The call is counted before it may throw, so a failed start still shows in
            /// startListeningCalls.
            /// </summary>
            public override void startListening()
            {
                startListeningCalls++;
                if (failListening)
                    throw new InvalidOperationException();
                listening = true;
            }
            public override void stopListening() { stopListeningCalls++; listening = false; }
        }

        /// A device that is equal to another of the same name and counts its connects.
        class NamedDevice : RemoteDevice
        {
            public string name;
            public int connects;

            public NamedDevice(string name) : base(0) { this.name = name; }
            /// <summary>
            /// Equality rests on the name alone, so a new object with an existing name counts as
            /// the same device.
            /// </summary>
            public override bool isEquals(RemoteDevice rm) { return rm is NamedDevice && ((NamedDevice)rm).name == name; }
            public override void connect() { connects++; }
        }

        [Fact]
        public void AddRemoteDeviceAppendsANewDeviceAndGivesTheIndexOfAnEqualOne()
        {
            RemoteDevices devices = new RemoteDevices();
            Assert.Equal(-1, devices.addRemoteDevice(new BTRemoteDevice(BluetoothAddress.Parse("AABBCCDDEE01"), 0)));
            Assert.Equal(-1, devices.addRemoteDevice(new BTRemoteDevice(BluetoothAddress.Parse("AABBCCDDEE02"), 0)));
            // The lower-case colon form parses to the same 48-bit value as "AABBCCDDEE02", so the
            // index 1 of the equal device comes back and Count stays 2.
            Assert.Equal(1, devices.addRemoteDevice(new BTRemoteDevice(BluetoothAddress.Parse("aa:bb:cc:dd:ee:02"), 0)));
            Assert.Equal(2, devices.Count);
        }

        [Fact]
        public void SetEnabledAndAllowIncommingReachTheConnectorOnlyOnAChange()
        {
            CountingConnector connector = new CountingConnector();
            Processing processing = new Processing(connector);
            // Allowing incoming connections while the connection is disabled must not start
            // listening yet.
            processing.AllowIncomming = true;
            Assert.Equal(0, connector.startListeningCalls);

            processing.setEnabled(true);
            processing.setEnabled(true);
            processing.AllowIncomming = true;
            // Both counts are joined into one string so one assertion checks them both: the
            // repeated setEnabled(true) and AllowIncomming = true add no calls.
            Assert.Equal("1 1", connector.setEnabledCalls + " " + connector.startListeningCalls);

            processing.AllowIncomming = false;
            processing.AllowIncomming = false;
            processing.setEnabled(false);
            processing.setEnabled(false);
            // The second setEnabled call is the first change to false, so setEnabledCalls reaches
            // 2, and listening stops only once.
            Assert.Equal("2 1", connector.setEnabledCalls + " " + connector.stopListeningCalls);
        }

        [Fact]
        public void AllowIncommingNeverThrows()
        {
            CountingConnector connector = new CountingConnector();
            // The connector is made enabled directly so that the setter tries to listen, and
            // failListening makes that start throw; the test passes only if the setter swallows
            // the exception.
            connector.enabled = true;
            connector.failListening = true;
            new Processing(connector).AllowIncomming = true;
            Assert.Equal(1, connector.startListeningCalls);
        }

        [Fact]
        public void AnAcceptedDeviceTakesThePlaceOfAnEqualOneAndItsWorkStarts()
        {
            CountingConnector connector = new CountingConnector();
            // The Processing is not kept; the test relies on it reacting to the connector's
            // found-device events.
            new Processing(connector);
            connector.remoteDevices.Add(new NamedDevice("a"));
            connector.remoteDevices.Add(new NamedDevice("b"));
            NamedDevice again = new NamedDevice("a");
            NamedDevice other = new NamedDevice("c");

            connector.OnRemoteDeviceFound(new DeviceFoundEventArgs(again));
            connector.OnRemoteDeviceFound(new DeviceFoundEventArgs(other));
            Assert.Same(again, connector.remoteDevices[0]);
            Assert.Same(other, connector.remoteDevices[2]);
            // The replacing device takes index 0 and the new one index 2, which match their places
            // in the list, and each of them was connected once.
            Assert.Equal("0 2 1 1", again.DeviceId + " " + other.DeviceId + " " + again.connects + " " + other.connects);
        }
    }
}
