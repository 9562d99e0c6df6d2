/*
 * Exercises the window through its controls as a user would, against the radio file and settings
 * folder that Desk sets up. Each test gets a new window from Desk.Open, which turns off the
 * previous connections and initialises Processings again, and Dispose closes that window. Tests
 * that play a phone open TCP listeners or clients on the ports taken from the low 16 bits of the
 * addresses in Desk. Settings saved by one test would carry over into the next Desk.Open, so the
 * settings test writes them back to off.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using PCPeregrinatoService.Supporting;
using PCPeregrinatoService.UI;
using Xunit;

namespace PCPeregrinatoService.Tests
{
    /// The window's jobs, as a user does them.
    public class WindowTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from a freshly opened
        /// window.
        /// </summary>
        readonly UI.Connections window = Desk.Open();

        public void Dispose()
        {
            window.Close();
            window.Dispose();
        }

        Processing bluetooth
        {
            // Looked up on each use rather than kept, so it follows whatever
            // Processings.Initialise last placed at index 0.
            get { return Processings.connections[0]; }
        }

        [Fact]
        public void WindowShowsTheBluetoothTabWithTheRadiosAddress()
        {
            Assert.Equal("Bluetooth Connections", Desk.Tab(window).Text);
            // The label shows the radio address in the colon form used on the first line of the
            // radio file.
            Assert.Equal(Desk.RADIO, Desk.Tab(window).basic_Panel.addressLabel.Text);
        }

        [Fact]
        public void EnabledTurnsTheConnectionOnAndStaysOffWithNoRadio()
        {
            Desk.Tab(window).basic_Panel.checkBox2.Checked = true;
            Assert.True(bluetooth.isEnabled());
            Assert.True(Desk.Tab(window).basic_Panel.button2.Enabled);

            Desk.Tab(window).basic_Panel.checkBox2.Checked = false;
            string radio = Environment.GetEnvironmentVariable("BLUETOOTH_STANDIN");
            // With the variable unset there is no radio, so enabling fails and the box must return
            // to unchecked; finally restores the variable for the tests that run after this one.
            Environment.SetEnvironmentVariable("BLUETOOTH_STANDIN", null);
            try
            {
                Desk.Tab(window).basic_Panel.checkBox2.Checked = true;
                Assert.False(Desk.Tab(window).basic_Panel.checkBox2.Checked);
                Assert.False(bluetooth.isEnabled());
            }
            finally
            {
                Environment.SetEnvironmentVariable("BLUETOOTH_STANDIN", radio);
            }
        }

        [Fact]
        public void SearchListsTheRememberedDevices()
        {
            Desk.Tab(window).basic_Panel.checkBox2.Checked = true;
            Desk.Tab(window).basic_Panel.button10.Select();
            Desk.Tab(window).basic_Panel.button10.PerformClick();
            // The busy picture shows right after the click and must be hidden again once the
            // remembered phone is listed.
            Assert.True(Desk.Tab(window).basic_Panel.pictureBox1.Visible);
            Assert.True(Desk.Until(() => Desk.Panel(window, 0) != null));
            Assert.Equal("Phone", Desk.Panel(window, 0).label1.Text);
            // The name comes from the radio file, and the address is shown as twelve hex digits
            // without colons.
            Assert.Equal("AABBCCDDD432", Desk.Panel(window, 0).label2.Text);
            Assert.False(Desk.Tab(window).basic_Panel.pictureBox1.Visible);

            // The next search rebuilds the tabs once, not once for each search before it.
            int rebuilds = 0;
            Desk.Find<TabControl>(window).First().ControlAdded += (o, e) => rebuilds++;
            Desk.Tab(window).basic_Panel.button10.PerformClick();
            Assert.True(Desk.Until(() => rebuilds == 1));
            // Waits one more second to show that no further rebuild follows, and the phone is
            // still listed only once.
            Assert.False(Desk.Until(() => rebuilds > 1, 1));
            Assert.Single(Desk.Tab(window).scList.lbList);
        }

        [Fact]
        public void AddDeviceAddsOneByItsAddressAndNothingOnCancelOrAnInvalidOne()
        {
            Desk.Tab(window).basic_Panel.checkBox2.Checked = true;
            Desk.AddDevice(window, "AA:BB:CC:DD:D4:33", "OK");
            Assert.Equal("AABBCCDDD433", Desk.Panel(window, 0).label2.Text);

            Desk.AddDevice(window, "AA:BB:CC:DD:D4:34", "Cancel");
            // "AA:BB:CC:DD:D4" has 14 characters, which is neither the 17 of the colon form nor 12
            // digits, so it does not parse; the empty text fails the same length check.
            Desk.AddDevice(window, "AA:BB:CC:DD:D4", "OK");
            Desk.AddDevice(window, "", "OK");
            Assert.Single(bluetooth.connection.remoteDevices);
            Assert.Single(Desk.Tab(window).scList.lbList);
        }

        [Fact]
        public void ConnectConnectsToTheDeviceAndDisconnectDisconnects()
        {
            // The phone's address ends in D4:32, so connecting to it goes to port 0xD432 on
            // loopback, where this listener waits.
            TcpListener phone = new TcpListener(IPAddress.Loopback, Desk.PHONE_PORT);
            phone.Start();
            try
            {
                Desk.Tab(window).basic_Panel.checkBox2.Checked = true;
                Desk.AddDevice(window, Desk.PHONE, "OK");
                Desk.Panel(window, 0).button1.PerformClick();
                Assert.True(Desk.Until(() => Desk.Panel(window, 0).label2.Text == "CONNECTED"));
                Assert.Equal("Disconnect", Desk.Panel(window, 0).button1.Text);
                // The program's connection waits in the listener's backlog, so it can still be
                // accepted after the window already reports it.
                TcpClient accepted = phone.AcceptTcpClient();

                Desk.Panel(window, 0).button1.PerformClick();
                Assert.Equal("Connect", Desk.Panel(window, 0).button1.Text);
                // Closed sees zero bytes or an IOException once the program has closed its end.
                Assert.True(Desk.Closed(accepted));
            }
            finally
            {
                phone.Stop();
            }
        }

        [Fact]
        public void ConnectShowsTheErrorWhenNothingListens()
        {
            Desk.Tab(window).basic_Panel.checkBox2.Checked = true;
            // Port 0xD433 has no listener, so the connect is refused; that error text must show on
            // the panel, and the button must stay ready for another try.
            Desk.AddDevice(window, "AA:BB:CC:DD:D4:33", "OK");
            Desk.Panel(window, 0).button1.PerformClick();
            Assert.True(Desk.Until(() => Desk.Find<Label>(Desk.Panel(window, 0)).Any(l => l.Visible && l.Text.Contains("refused"))));
            Assert.Equal("Connect", Desk.Panel(window, 0).button1.Text);
            Assert.True(Desk.Panel(window, 0).button1.Enabled);
        }

        [Fact]
        public void AllowIncomingListsADeviceThatConnectsAlreadyConnected()
        {
            using (TcpClient phone = Desk.IncomingPhone(window))
            {
                // Index 0 is the remembered phone listed by the search that enabling starts; the
                // incoming device follows at index 1.
                Assert.Equal(2, bluetooth.connection.remoteDevices.Count);
                Assert.True(bluetooth.connection.remoteDevices[1].isConnected());
                Assert.Equal("Disconnect", Desk.Panel(window, 1).button1.Text);

                // Two that connect before the next refresh each get their own panel.
                using (TcpClient second = new TcpClient("127.0.0.1", Desk.RADIO_PORT))
                using (TcpClient third = new TcpClient("127.0.0.1", Desk.RADIO_PORT))
                {
                    // Each incoming device's address is built from that client's own local port,
                    // so the two are not equal and get panels 2 and 3; disconnecting panel 2
                    // leaves device 3 connected.
                    Assert.True(Desk.Until(() => Desk.Panel(window, 3) != null));
                    Desk.Panel(window, 2).button1.PerformClick();
                    Assert.False(bluetooth.connection.remoteDevices[2].isConnected());
                    Assert.True(bluetooth.connection.remoteDevices[3].isConnected());
                }
            }
        }

        [Fact]
        public void TurningEnabledOffDisconnectsTheDevicesAndStopsListening()
        {
            using (TcpClient phone = Desk.IncomingPhone(window))
            {
                Desk.Tab(window).basic_Panel.checkBox2.Checked = false;
                Assert.True(Desk.Closed(phone));
                // Turning the connection off also stops the listener, so nothing accepts on the
                // radio's port and the connect is refused.
                Assert.Throws<SocketException>(() => new TcpClient().Connect("127.0.0.1", Desk.RADIO_PORT));
            }
        }

        [Fact]
        public void StatusRefreshFollowsEachDevicesState()
        {
            TcpClient phone = Desk.IncomingPhone(window);
            Assert.True(Desk.Until(() => Desk.Panel(window, 1).label2.Text == "CONNECTED"));
            phone.Close();
            // The program must notice the phone closing its end without any click, and the panel's
            // status text must then equal the device's own attribute.
            Assert.True(Desk.Until(() => Desk.Panel(window, 1).button1.Text == "Connect"));
            Assert.Equal(bluetooth.connection.remoteDevices[1].getAttribute(), Desk.Panel(window, 1).label2.Text);
        }

        [Fact]
        public void SettingsKeepsItsChoicesForTheNextStartAndCancelChangesNothing()
        {
            try
            {
                // The handler is queued before the click because the dialog is modal: the click
                // returns only once the timer, firing inside the dialog's loop, has pressed a
                // button.
                Desk.WhenShown<PCPeregrinatoService.UI.Dialogs.Settings>(settings =>
                {
                    foreach (CheckBox box in Desk.Find<CheckBox>(settings))
                        box.Checked = true;
                    Desk.Button(settings, "OK").PerformClick();
                });
                Desk.Click(window, "Settings");
                // The choices confirmed with OK are kept for the next start and leave the running
                // connection off.
                Assert.False(bluetooth.isEnabled());

                Desk.WhenShown<PCPeregrinatoService.UI.Dialogs.Settings>(settings =>
                {
                    foreach (CheckBox box in Desk.Find<CheckBox>(settings))
                        box.Checked = false;
                    Desk.Button(settings, "Cancel").PerformClick();
                });
                Desk.Click(window, "Settings");

                // Opening again reads the kept choices, so Cancel must have left the all-checked
                // ones in place.
                using (UI.Connections next = Desk.Open())
                {
                    Assert.True(bluetooth.isEnabled());
                    Assert.True(bluetooth.connection.isListening());
                    Assert.True(Desk.Tab(next).basic_Panel.checkBox2.Checked);
                    Assert.True(Desk.Tab(next).basic_Panel.checkBox1.Checked);
                }
            }
            finally
            {
                // Writes both choices back to off so that the windows of later tests do not start
                // enabled and listening.
                ConnectionSettings saved = new ConnectionSettings();
                saved.set("Enabled", bluetooth.connection.ConnectorUUID, false);
                saved.set("AllowIncomming", bluetooth.connection.ConnectorUUID, false);
                saved.Save();
            }
        }

        [Fact]
        public void AboutOpensAndCloses()
        {
            Desk.Click(window, "Help");
            Assert.True(Desk.Until(() => Application.OpenForms.OfType<AboutBox>().Any(f => f.Visible)));
            AboutBox about = Application.OpenForms.OfType<AboutBox>().First();
            Assert.Contains("PcPeregrinato Connector", Desk.Find<Label>(about).First().Text);
            Desk.Button(about, "OK").PerformClick();
            Assert.True(Desk.Until(() => !Application.OpenForms.OfType<AboutBox>().Any()));
        }

        [Fact]
        public void PluginsOpensThePluginsPage()
        {
            string browser = Path.Combine(Desk.folder, "bin");
            Directory.CreateDirectory(browser);
            // A script named xdg-open, placed first on PATH, writes the argument it receives to a
            // file that the test then reads.
            File.WriteAllText(Path.Combine(browser, "xdg-open"), "#!/bin/sh\necho \"$1\" > \"" + Path.Combine(Desk.folder, "opened") + "\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(browser, "xdg-open")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", browser + ":" + path);
            try
            {
                Desk.Click(window, "Plugins");
                Assert.True(Desk.Until(() => File.Exists(Path.Combine(Desk.folder, "opened"))));
                Assert.Equal("http://www.connector-plugins.example", File.ReadAllText(Path.Combine(Desk.folder, "opened")).Trim());
            }
            finally
            {
                // Restores PATH so that later tests run the usual programs.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
