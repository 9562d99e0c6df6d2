/*
 * Connects a plugin process to a host over .NET Remoting IPC. Initialise builds the queue and
 * command library and opens a server channel where the peer calls ControlClass.DoFunction. Connect
 * gets a proxy of the host for outgoing calls. Outgoing messages are queued and sent by a
 * background worker, while received ones are parsed and handed to their command's event on a new
 * thread. A handshake re-runs a registered function each time the peer acknowledges its command,
 * keeping asynchronous updates flowing.
 */
using System.ComponentModel;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Timers;
using System.Threading;
using System;
using System.Collections;
using System.Collections.Generic;
using InterfacesIPC;


namespace PConnecter
{
    public class PConnector
    {

        static Object thisp;
        static String PackageName;
        static int ConnID;
        static int DeviceID;

        /// <summary>
        /// Filled by sendMessage(RemoteMessage) and drained by bwasync_DoWork; enqueue and dequeue
        /// lock on the queue itself.
        /// </summary>
        static Queue<RemoteMessage> finalexecuteQueue;

        /// <summary>
        /// Order matters: the queue must exist before any send, and the library is cleared and its
        /// six system commands rebuilt so ids 0 to 5 are fixed. PackageName is set before
        /// RegisterIpcServer puts it into the port name.
        /// </summary>
        public static void Initialise(String packageName, int ConnId, int DeviceId)
        {
            serialiser.DoWork += new System.ComponentModel.DoWorkEventHandler(bwasync_DoWork);
            finalexecuteQueue = new Queue<RemoteMessage>();
            PackageName = packageName;
            ConnID = ConnId;
            DeviceID = DeviceId;
            CommandLibrary.EventLibraryChanged += new onLibraryChangedListener(onLibraryChanged);
            CommandLibrary.clear();
            CommandLibrary.initialise();
            RegisterIpcServer(ConnId, DeviceId);
        }

        /// <summary>
        /// The library is sent only once both are true. isRemotePublished turns true when the
        /// peer's setTable arrives, isUserPublished when PublishLibrary runs, and whichever comes
        /// second calls sendLib.
        /// </summary>
        internal static bool isRemotePublished = false;
        internal static bool isUserPublished = false;

        /// <summary>
        /// Fires for commands added after publishing and sends just the new definition as system
        /// command 1 (addCommand), which the peer appends to its send-side list.
        /// </summary>
        private static void onLibraryChanged(Object o, librarychangeEventArgs e)
        {
            RemoteMessage remoteMessage = new RemoteMessage(1, CommandLibrary.COMMAND_SEND);
            remoteMessage.putAttribute("data", CommandLibrary.getBytesRemoteCommand(e.commandDef));
            sendMessage(ConnID, DeviceID, 0, remoteMessage.getAllData());
        }

        /**
         * Publishing the current command library to the other peer.
         */
        public static void PublishLibrary()
        {
            isUserPublished = true;
            if (isRemotePublished)
            {
                sendLib();
            }
        }

        /// <summary>
        /// Its DoWork loop has no exit, so after the first start IsBusy stays true and later sends
        /// only enqueue.
        /// </summary>
        static BackgroundWorker serialiser = new BackgroundWorker();

        static IpcServerChannel ipcServer = null;

        /// <summary>
        /// Creates the channel once per process, restricted to the current Windows user's name as
        /// authorised group, and publishes ControlClass as one shared instance. For package p, conn
        /// 2 and device 7 the port is PCPeregrinato_Plugin_p_2_7 and the URI is 2_7.
        /// </summary>
        internal static void RegisterIpcServer(int ConnId, int DeviceId)
        {
            if (ipcServer == null)
            {
                IDictionary ipcProps = new System.Collections.Hashtable();
                ipcProps["name"] = "ipc";
                ipcProps["authorizedGroup"] = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                ipcProps["portName"] = "PCPeregrinato_Plugin_" + PackageName + "_" + ConnId + "_" + DeviceId;
                ipcServer = new IpcServerChannel(ipcProps, null);
                ChannelServices.RegisterChannel(ipcServer, false);
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(ControlClass), ConnId + "_" + DeviceId, WellKnownObjectMode.Singleton);
                Console.WriteLine(ipcServer.GetChannelUri());
            }
        }

        /**
         * Encapsulating the command library into a remote message.
         * @see <code>RemoteMessage</code>
         */
        internal static void sendLib()
        {
            // System command 0 (setTable); the peer rebuilds its send-side list from these bytes.
            RemoteMessage remoteMessage = new RemoteMessage(0, CommandLibrary.COMMAND_SEND);
            remoteMessage.putAttribute("data", CommandLibrary.getBytesRemoteLibrary());
            sendMessage(ConnID, DeviceID, 0, remoteMessage.getAllData());
            // From here on, addCommandDef reports each new command through onLibraryChanged.
            CommandLibrary.published = true;
        }

        internal static void sendRegAck(int Id)
        {
            // System command 5 (regack) tells the peer that Id has a handshake function, so the
            // peer will ack each message with that id. The id travels in one byte, so only 0 to
            // 255 arrive unchanged.
            RemoteMessage remoteMessage = new RemoteMessage(5, CommandLibrary.COMMAND_SEND);
            remoteMessage.putAttribute("id", new byte[] { (byte)Id });
            sendMessage(ConnID, DeviceID, 0, remoteMessage.getAllData());
            CommandLibrary.published = true;
        }

        /**
        * obtain the remote message and dequeue  
        */
        public static RemoteMessage dequeueRemoteMessage()
        {

            lock (finalexecuteQueue)
            {
                // Queue.Dequeue throws InvalidOperationException when the queue is empty.
                return finalexecuteQueue.Dequeue();
            }
        }

        /**
         * Sending a remote message to a peer.
         * @param remoteMessage
         */
        public static void sendMessage(RemoteMessage remoteMessage)
        {
            // A null message is not queued, but the worker is still started.
            if (remoteMessage != null) {
                lock (finalexecuteQueue) {
                    finalexecuteQueue.Enqueue(remoteMessage);
                }
            }

            // RunWorkerAsync throws while the worker is busy; the loop retries until a start
            // succeeds or IsBusy reads true.
            while (true) {
                try {
                    if (!serialiser.IsBusy)
                        serialiser.RunWorkerAsync();
                    break;
                } catch (Exception e) {
                    continue;
                }
            }
        }

        /// <summary>
        /// count drops for each id queued and rises for each one processed; Max and Min keep its
        /// extremes.
        /// </summary>
        static int Max = 0;
        static int Min = 0;
        static int count = 0;
        static Queue<int> asyncexecuteQueue;
        static Thread processThread;

        /**
         * @overload
         * Using the id value of the command and the hashtable to find and execute the command.
         */
        public static void sendMessage(int remoteMessageFunction)
        {
            // Handshake loop: registerHandshake calls this once and AsyncAck calls it on every ack
            // from the peer, so the stored function runs again after each acknowledgement.
            count--;
            Min = (count < Min) ? count : Min;
            if (asyncexecuteQueue == null) {
                asyncexecuteQueue = new Queue<int>();
            }
            lock (asyncexecuteQueue) {
                asyncexecuteQueue.Enqueue(remoteMessageFunction);

                // Only one processing thread runs. It clears processThread under this same lock
                // when it finds the queue empty, so an id queued after that starts a new thread.
                if ((processThread == null || !processThread.IsAlive)) {
                    processThread = new System.Threading.Thread(AsyncProcess);
                    processThread.Start();
                }
            }
        }

        /**
         * Processes the queued functions until the queue is empty; a function queued after that starts a new thread.
         */
        static void AsyncProcess() {
            while (asyncexecuteQueue != null) {
                int remoteMessageFunction;
                lock (asyncexecuteQueue) {
                    if (asyncexecuteQueue.Count == 0) {
                        processThread = null;
                        break;
                    }
                    remoteMessageFunction = asyncexecuteQueue.Dequeue();
                }
                count++;
                Max = (count > Max) ? count : Max;
                // Invokes the function stored by registerHandshake for the id and queues the
                // RemoteMessage it returns.
                sendMessage(((AsyncRemoteMessageFunction)CommandLibrary.asyncRemoteFunctions[remoteMessageFunction])());
            }
            Thread.CurrentThread.Abort();
        }


        /**
         * A delegate that can be used withing the remote object class extension to send an asynchronous messages
         * whenever there is a change.
         * @see <code>PConnector.sendMessage(int remoteMessageFunction)</code>
         */
        public delegate RemoteMessage AsyncRemoteMessageFunction();

        private static void bwasync_DoWork(object sender, DoWorkEventArgs e)
        {

            while (true)
            {
                // Polls every 300 ms and sends each message through the host proxy; any exception
                // from a send is swallowed and that message is lost.
                Thread.Sleep(300);
                while (finalexecuteQueue.Count > 0)
                {
                    try
                    {
                        RemoteMessage re;
                        lock (finalexecuteQueue) {
                            re = finalexecuteQueue.Dequeue();
                        }
                        if (re != null)
                        {
                            sendMessage(ConnID, DeviceID, 0, re.getAllData());
                        }
                        CommandLibrary.published = true;
                    }
                    catch (Exception e2) { }
                }

            }
        }

        static IMyControler program = null;

        [Serializable]
        public class ControlClass : MarshalByRefObject, IMyControler
        {
            /**
             * Processing the received command. 
             * @return 1 if the received message has been handed over for execution.
             * @return 0 otherwise.
             */
            public int DoFunction(int ConnID, int DeviceID, int InstanceId, String packageName, byte[] rmBytes)
            {
                // Returns 0 for instance -1, for null bytes, and when parsing throws. A 1 only
                // means parsing worked: the handler runs later on its own thread, so its errors
                // never reach the caller.
                if (InstanceId != -1)
                {
                    if (rmBytes != null)
                    {
                    
                try
                    {
                        // Parsed against the receive-side list, which is this side's own command
                        // library.
                        RemoteMessage rmReceived = new RemoteMessage(rmBytes, CommandLibrary.COMMAND_RECEIVED);
                        Thread executeThread = new Thread(executeReceivedMessage);
                        executeThread.Start(rmReceived);

                    }
                    catch (Exception e) {
                        return 0;
                    }
                    return 1;
                    }
                    return 0;
                }

                return 0;
            }
        }

        static void executeReceivedMessage(Object rmcObj)
        {
            RemoteMessage rm = rmcObj as RemoteMessage;
            // The ack (system command 4) is queued before the handlers run, so the peer re-runs
            // its handshake function while this message is still being handled.
            if (CommandLibrary.AsyncCommands.Contains(rm.ID))
            {
                sendAck(rm.ID);
            }
            // Handlers run one after another on this message's thread.
            rm.getCommand().onCommandReceived(thisp, new onCommandReceivedEventArgs(ConnID, DeviceID, 0, rm));
        }




        public static void Connect()
        {
            try
            {
                // Connects to the host's fixed endpoint only once. A failure is swallowed and
                // leaves program null, so the direct send in sendMessage has no proxy to call.
                if (program == null)
                {
                    IDictionary ipcClientProps = new System.Collections.Hashtable();
                    ipcClientProps["name"] = "ipc client";
                    IpcClientChannel ipcClient = new IpcClientChannel(ipcClientProps, null);
                    ChannelServices.RegisterChannel(ipcClient, false);
                    RemotingConfiguration.RegisterWellKnownClientType(typeof(IMyControler), "ipc://" + "PCPeregrinatoServicePort" + "/" + "pcperegrinato");
                    program = (IMyControler)Activator.GetObject(typeof(IMyControler), "ipc://" + "PCPeregrinatoServicePort" + "/" + "pcperegrinato");
                }
            }
            catch (Exception e)
            {
            }
        }

        internal static void sendAck(int ID)
        {
            RemoteMessage remoteMessage = new RemoteMessage(4, CommandLibrary.COMMAND_SEND);
            remoteMessage.putAttribute("id", new byte[] { (byte)ID });
            // Queued rather than sent directly, so the ack leaves through the background worker in
            // order with other queued messages.
            sendMessage(remoteMessage);
            CommandLibrary.published = true;
        }

        /**
         * Sending the byte representation of a remote message to the other peer.
         * @param ConnID 
         * @param DeviceID
         * @param InstanceId
         * @param cmd   the byte representation of a remote message
         * @see <code>RemoteMessage.getAllData()</code>
         */
        private static void sendMessage(int ConnID, int DeviceID, int InstanceId, byte[] cmd)
        {
            // Blocking remote call on the host proxy, which Connect must have set.
            program.DoFunction(ConnID, DeviceID, InstanceId, PackageName, cmd);
        }
    }
}
