using System;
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
            Assert.Equal(0, fixture.sentBeforeTable);
            Assert.NotNull(fixture.library);
            byte[] table = new RemoteMessage(fixture.library.data, 1).getAttributeValue("data");
            Assert.Equal(PeerWire.Table(new[] { "greet", "text" }), table);

            RemoteMessage reply = new RemoteMessage("reply", 1);
            reply.putAttribute("count", PeerWire.Text("2"));
            Assert.Equal(6, CommandLibrary.getCommandID(1, "reply"));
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
            fixture.send(PeerWire.Message(6, PeerWire.Text("hello")));
            Assert.True(done.WaitOne(5000));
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
            Assert.Equal(PeerWire.Message(6, PeerWire.Text("hi"), new byte[0]), call.data);
        }

        [Fact]
        public void AddCommandDefAfterPublishingSendsAddCommand()
        {
            Assert.True(CommandLibrary.IsPublished);
            CommandLibrary.addCommandDef("later", new string[] { "a", "b" });
            Call call = fixture.program.Take(1);
            Assert.NotNull(call);

            // The peer's side decodes it as systemCommandAddToTable does.
            fixture.send(call.data);
            CommandDef decoded = null;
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
            Assert.Equal(PeerWire.Message(5, new byte[] { 7 }), fixture.program.Take(5).data);
            Assert.Equal(PeerWire.Message(7, new byte[] { 1 }), fixture.program.Take(7).data);

            fixture.send(PeerWire.Message(4, new byte[] { 7 }));
            Call again = fixture.program.Take(7);
            Assert.NotNull(again);
            Assert.Equal(PeerWire.Message(7, new byte[] { 2 }), again.data);
        }

        [Fact]
        public void MessageThatThePeerRegisteredIsAnsweredWithAck()
        {
            fixture.send(PeerWire.Message(5, new byte[] { 6 }));
            Thread.Sleep(500);
            fixture.send(PeerWire.Message(6, PeerWire.Text("sync")));
            Call ack = fixture.program.Take(4);
            Assert.NotNull(ack);
            Assert.Equal(PeerWire.Message(4, new byte[] { 6 }), ack.data);
        }
    }
}
