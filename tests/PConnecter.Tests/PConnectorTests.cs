/*
 * Runs the plugin end of PConnecter over IPC against one shared PluginFixture. Each test either
 * feeds peer bytes to the plugin through fixture.send and watches its events, library or console,
 * or calls the plugin API and checks what reached the program through program.Take. The tests
 * share static PConnector and CommandLibrary state and one recorded call list, so parallel runs
 * are switched off. Ids follow the peer table the fixture sent, where reply is 6 and status 7. The
 * lower ids are library 0, add-command 1, plugin status 2, error 3, ack 4 and register 5.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using PConnecter;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PConnecter.Tests
{
    public class PConnectorTests : IClassFixture<PluginFixture>
    {
        readonly PluginFixture fixture;

        public PConnectorTests(PluginFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void PublishedLibraryGoesOutOnceThePeersTableArrives()
        {
            // The fixture counted the program's calls after publishing but before sending the
            // peer's table, so zero shows the library is held back until that table arrives.
            Assert.Equal(0, fixture.sentBeforeTable);
            Assert.NotNull(fixture.library);
            // The library call is read as a type-1 message whose data attribute holds the plugin's
            // own table, greet with text, in PeerWire.Table layout.
            byte[] table = new RemoteMessage(fixture.library.data, 1).getAttributeValue("data");
            Assert.Equal(PeerWire.Table(new[] { "greet", "text" }), table);

            RemoteMessage reply = new RemoteMessage("reply", 1);
            reply.putAttribute("count", PeerWire.Text("2"));
            // The peer table listed reply first and status second, and they get ids 6 and 7.
            Assert.Equal(6, CommandLibrary.getCommandID(1, "reply"));
            // Attributes are indexed in table order, text 0 and count 1, so the value put under
            // count reads back at index 1.
            Assert.Equal("2", Encoding.UTF8.GetString(reply.getAttributeValue(1)));
        }

        [Fact]
        public void MessageFromThePeerFiresItsCommandDefEvent()
        {
            string received = null;
            ManualResetEvent done = new ManualResetEvent(false);
            onCommandReceived handler = (o, e) =>
            {
                received = e.ConnId + "/" + e.DeviceId + " " + Encoding.UTF8.GetString(e.remoteMessage.getAttributeValue("text"));
                done.Set();
            };
            fixture.greet.EventCommandReceived += handler;
            // Id 6 from the peer resolves to greet in the plugin's own table, so greet's event
            // fires with the connection and device ids 3 and 4 that send passes.
            fixture.send(PeerWire.Message(6, PeerWire.Text("hello")));
            Assert.True(done.WaitOne(5000));
            // The handler is removed because greet is shared with every test through the fixture.
            fixture.greet.EventCommandReceived -= handler;
            Assert.Equal("3/4 hello", received);
        }

        [Fact]
        public void SendMessageDeliversTheBytesWithThePeersCommandId()
        {
            RemoteMessage reply = new RemoteMessage("reply", 1);
            reply.putAttribute("text", PeerWire.Text("hi"));
            PConnector.sendMessage(reply);
            Call call = fixture.program.Take(6);
            Assert.NotNull(call);
            Assert.Equal("3 4 tests", call.ConnID + " " + call.DeviceID + " " + call.packageName);
            // count was never set, yet it goes out after text as an empty value of length zero.
            Assert.Equal(PeerWire.Message(6, PeerWire.Text("hi"), new byte[0]), call.data);
        }

        [Fact]
        public void AddCommandDefAfterPublishingSendsAddCommand()
        {
            Assert.True(CommandLibrary.IsPublished);
            // Once the library is published, adding a definition sends an id-1 message to the
            // program.
            CommandLibrary.addCommandDef("later", new string[] { "a", "b" });
            Call call = fixture.program.Take(1);
            Assert.NotNull(call);

            // The peer's side decodes it as systemCommandAddToTable does.
            fixture.send(call.data);
            CommandDef decoded = null;
            // The test polls every 100 ms for up to five seconds until later shows up in the
            // type-1 table.
            for (int i = 0; i < 50 && decoded == null; i++)
            {
                Thread.Sleep(100);
                decoded = CommandLibrary.getCommand(1, "later");
            }
            Assert.NotNull(decoded);
            Assert.Equal("a b", decoded.getAttributeString(0) + " " + decoded.getAttributeString(1));
        }

        [Fact]
        public void RegisterHandshakeSendsRegackAndTheMessageAgainOnEachAck()
        {
            int calls = 0;
            CommandLibrary.registerHandshake("status", () =>
            {
                RemoteMessage status = new RemoteMessage("status", 1);
                status.putAttribute("value", new byte[] { (byte)++calls });
                return status;
            });
            // Registering sends id 5 carrying status's id 7, then status's message from the first
            // builder call, so value is 1.
            Assert.Equal(PeerWire.Message(5, new byte[] { 7 }), fixture.program.Take(5).data);
            Assert.Equal(PeerWire.Message(7, new byte[] { 1 }), fixture.program.Take(7).data);

            // An ack, id 4, naming id 7 makes the plugin run the builder again and resend, now
            // with value 2.
            fixture.send(PeerWire.Message(4, new byte[] { 7 }));
            Call again = fixture.program.Take(7);
            Assert.NotNull(again);
            Assert.Equal(PeerWire.Message(7, new byte[] { 2 }), again.data);

            // An ack that comes while another handshake's message is being built is answered too.
            CommandLibrary.registerHandshake("reply", () =>
            {
                // The one-second sleep keeps reply's builder busy while the next ack for status
                // arrives.
                Thread.Sleep(1000);
                return new RemoteMessage("reply", 1);
            });
            Assert.NotNull(fixture.program.Take(5));
            fixture.send(PeerWire.Message(4, new byte[] { 7 }));
            Assert.NotNull(fixture.program.Take(6));
            Call third = fixture.program.Take(7);
            Assert.NotNull(third);
            // A third builder call gives value 3, so the ack was not dropped while reply's builder
            // ran.
            Assert.Equal(PeerWire.Message(7, new byte[] { 3 }), third.data);
        }

        [Fact]
        public void MessageFollowsTheCommandAndTypeItIsSetTo()
        {
            RemoteMessage message = new RemoteMessage("reply", 1);
            Assert.Equal("reply", message.getCommand().COMMAND_NAME);
            // After setCommand the message is status, so later attribute names are looked up in
            // status's definition.
            message.setCommand(1, CommandLibrary.getCommandID(1, "status"));
            message.putAttribute("value", new byte[] { 9 });
            Assert.Equal("status", message.getCommand().COMMAND_NAME);
            Assert.Equal(new byte[] { 9 }, message.getAttributeValue("value"));
        }

        [Fact]
        public void PluginStatusAndErrorFromThePeerAreReportedAndAddNoCommand()
        {
            int size = CommandLibrary.getSize(1);
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                // Ids 2 and 3 carry a plugin status and an error, which the plugin prints to the
                // console.
                fixture.send(PeerWire.Message(2, PeerWire.Text("1")));
                fixture.send(PeerWire.Message(3, PeerWire.Text("boom")));
                for (int i = 0; i < 50 && !(output.ToString().Contains("PluginStat") && output.ToString().Contains("Error")); i++)
                    Thread.Sleep(100);
            }
            finally
            {
                // Console.Out is restored in finally so a failed wait does not leave later output
                // going into this StringWriter.
                Console.SetOut(console);
            }
            Assert.Contains("PluginStat IsInstalled: 1", output.ToString());
            Assert.Contains("Error Exception: boom", output.ToString());
            // Neither message may add a command to the type-1 table.
            Assert.Equal(size, CommandLibrary.getSize(1));
        }

        [Fact]
        public void MessageThatThePeerRegisteredIsAnsweredWithAck()
        {
            // Id 5 from the peer registers a handshake for id 6, and the pause lets the plugin
            // take it in before the next message.
            fixture.send(PeerWire.Message(5, new byte[] { 6 }));
            Thread.Sleep(500);
            fixture.send(PeerWire.Message(6, PeerWire.Text("sync")));
            Call ack = fixture.program.Take(4);
            Assert.NotNull(ack);
            // The plugin answers a message with a registered id with an ack, id 4, naming that id.
            Assert.Equal(PeerWire.Message(4, new byte[] { 6 }), ack.data);
        }
    }
}
