/*
 * Sets up the IPC link shared by the tests. ProgramDouble is exposed where the plugin calls the
 * program, and a proxy to the plugin's own endpoint lets tests act as the peer. Each call that
 * reaches ProgramDouble is recorded under a lock, and Take blocks until a call with the wanted
 * command id arrives.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using InterfacesIPC;
using PConnecter;

namespace PConnecter.Tests
{
    /// One call of DoFunction that reached the program.
    public class Call
    {
        public int ConnID, DeviceID;
        public string packageName;
        public byte[] data;
    }

    /// Stands in for the program at ipc://PCPeregrinatoServicePort/pcperegrinato and records what arrives.
    public class ProgramDouble : MarshalByRefObject, IMyControler
    {
        readonly List<Call> calls = new List<Call>();

        public int DoFunction(int ConnID, int DeviceID, int InstanceId, string packageName, byte[] rmBytes)
        {
            lock (calls)
            {
                calls.Add(new Call { ConnID = ConnID, DeviceID = DeviceID, packageName = packageName, data = rmBytes });
                // PulseAll wakes every waiting Take, and each one rechecks the list for its own
                // id.
                Monitor.PulseAll(calls);
            }
            return 1;
        }

        public int Count
        {
            get { lock (calls) return calls.Count; }
        }

        /// Takes the first recorded message with this command id, waiting up to ten seconds; null if none came.
        public Call Take(int id)
        {
            // The deadline is fixed once, so repeated waits together stay within ten seconds.
            DateTime end = DateTime.Now.AddSeconds(10);
            lock (calls)
            {
                while (true)
                {
                    // A message's first byte is its command id.
                    Call found = calls.Find(c => c.data[0] == id);
                    if (found != null)
                    {
                        // Removing the call means a later Take for the same id gets the next one.
                        calls.Remove(found);
                        return found;
                    }
                    if (DateTime.Now >= end)
                        return null;
                    Monitor.Wait(calls, end - DateTime.Now);
                }
            }
        }

        public override object InitializeLifetimeService()
        {
            // A null lease keeps the remoted object alive for the whole process, so it is not
            // disconnected between tests.
            return null;
        }
    }

    /// The plugin, as a plugin sets it up, joined to the program double once for all tests.
    public class PluginFixture
    {
        public ProgramDouble program = new ProgramDouble();
        public IMyControler plugin;
        public CommandDef greet = new CommandDef("greet", new string[] { "text" });
        public int sentBeforeTable;
        public Call library;

        public PluginFixture()
        {
            ChannelServices.RegisterChannel(new IpcServerChannel("program double", "PCPeregrinatoServicePort"), false);
            RemotingServices.Marshal(program, "pcperegrinato");
            PConnector.Initialise("tests", 3, 4);
            PConnector.Connect();
            CommandLibrary.addCommandDef(greet);
            // greet is added before publishing so it is part of the plugin's own table.
            PConnector.PublishLibrary();
            plugin = (IMyControler)Activator.GetObject(typeof(IMyControler), "ipc://PCPeregrinato_Plugin_tests_3_4/3_4");
            // The pause lets the plugin send anything early before the count is taken.
            Thread.Sleep(500);
            sentBeforeTable = program.Count;
            send(PeerWire.Message(0, PeerWire.Table(new[] { "reply", "text", "count" }, new[] { "status", "value" })));
            // The peer's table, id 0, triggers the held-back library, which is taken here.
            library = program.Take(0);
        }

        public void send(byte[] message)
        {
            plugin.DoFunction(3, 4, 0, "tests", message);
        }
    }
}
