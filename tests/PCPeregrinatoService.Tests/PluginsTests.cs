/*
 * Drives one message round trip between a phone and a plugin: a listener on the phone's port takes
 * the program's outgoing connection, the test plays the phone with raw frames on that socket, and
 * PConnector plays the plugin. Frames written by writeFrame and values read by readValue share one
 * layout: a count byte, that many little-endian length bytes, then the bytes themselves.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using InTheHand.Net;
using PConnecter;
using PConnecter.Tests;
using PCPeregrinatoService.BlueConnector;
using PCPeregrinatoService.Supporting;
using Xunit;

namespace PCPeregrinatoService.Tests
{
    /// A plugin on this PC and the phone, joined by the program.
    public class PluginsTests
    {
        /// What the phone writes: each value as one length byte count, the length, the bytes.
        static void writeFrame(Stream phone, string packageName, byte[] data)
        {
            MemoryStream frame = new MemoryStream();
            foreach (byte[] value in new[] { Encoding.UTF8.GetBytes(packageName), data })
            {
                // The count 2 says that two length bytes follow, low byte first, so "echo" goes
                // out as 02 04 00 followed by its four bytes.
                frame.WriteByte(2);
                frame.WriteByte((byte)value.Length);
                frame.WriteByte((byte)(value.Length >> 8));
                frame.Write(value, 0, value.Length);
            }
            phone.Write(frame.ToArray(), 0, (int)frame.Length);
        }

        static byte[] readValue(BinaryReader phone)
        {
            // Reads that layout back: with count 2 and bytes 04 00, the loop sums 4 + (0 << 8) to
            // a length of 4.
            int size = phone.ReadByte();
            int length = 0;
            for (int i = 0; i < size; i++)
                length += phone.ReadByte() << (8 * i);
            return phone.ReadBytes(length);
        }

        [Fact]
        public void MessagesGoFromThePhoneToThePluginAndBack()
        {
            // The phone's port must already listen when startWork runs, because that call makes
            // the program connect to it.
            TcpListener phoneListener = new TcpListener(IPAddress.Loopback, Desk.PHONE_PORT);
            phoneListener.Start();
            Desk.Open().Dispose();
            Processing bluetooth = Processings.connections[0];
            bluetooth.setEnabled(true);
            BTRemoteDevice device = new BTRemoteDevice(BluetoothAddress.Parse(Desk.PHONE), 0);
            bluetooth.connection.remoteDevices.addRemoteDevice(device);
            bluetooth.startWork(device);
            TcpClient phone = phoneListener.AcceptTcpClient();
            phoneListener.Stop();
            // A read that waits longer than this throws instead of hanging the test.
            phone.ReceiveTimeout = 10000;
            BinaryReader fromProgram = new BinaryReader(phone.GetStream());

            string received = null;
            ManualResetEvent done = new ManualResetEvent(false);
            CommandDef greet = new CommandDef("greet", new string[] { "text" });
            greet.EventCommandReceived += (o, e) =>
            {
                received = Encoding.UTF8.GetString(e.remoteMessage.getAttributeValue("text"));
                done.Set();
            };
            PConnector.Initialise("echo", 0, 0);
            PConnector.Connect();
            CommandLibrary.addCommandDef(greet);
            PConnector.PublishLibrary();

            // After the phone's frame for "echo", the test expects the program to send the package
            // name and then the greet table that the plugin published.
            writeFrame(phone.GetStream(), "echo", PeerWire.Message(0, PeerWire.Table(new[] { "reply", "text" })));
            Assert.Equal("echo", Encoding.UTF8.GetString(readValue(fromProgram)));
            Assert.Equal(PeerWire.Message(0, PeerWire.Table(new[] { "greet", "text" })), readValue(fromProgram));

            RemoteMessage reply = new RemoteMessage("reply", 1);
            reply.putAttribute("text", PeerWire.Text("hi"));
            PConnector.sendMessage(reply);
            Assert.Equal("echo", Encoding.UTF8.GetString(readValue(fromProgram)));
            Assert.Equal(PeerWire.Message(6, PeerWire.Text("hi")), readValue(fromProgram));

            // A frame for a package with no connected plugin comes first, and the "echo" frame
            // after it must still reach the greet handler, which sets done.
            writeFrame(phone.GetStream(), "not.running", PeerWire.Message(6, PeerWire.Text("lost")));
            writeFrame(phone.GetStream(), "echo", PeerWire.Message(6, PeerWire.Text("hello")));
            Assert.True(done.WaitOne(10000));
            Assert.Equal("hello", received);
            phone.Close();
        }
    }
}
