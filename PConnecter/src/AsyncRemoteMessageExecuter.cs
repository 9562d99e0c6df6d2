/*
 * Keeps a per-connection holder for handshake state, and a static registerHandshake that stores a
 * function under a command id. It then announces the id to the peer with regack and sends the
 * function's first message.
 */
using System.Collections;
using System.Collections.Generic;

namespace PConnecter
{

    public class AsyncRemoteMessageExecuter
    {
        private Hashtable asyncRemoteFunc;
        private Hashtable AsyncTolarenceTimer;
        private Hashtable TempKey;
        private Hashtable Tolarance;
        private List<int> asyncCommands;
        private PConnector pConnector;

        public AsyncRemoteMessageExecuter(PConnector pConnector)
        {
            asyncCommands = new List<int>();
            asyncRemoteFunc = new Hashtable();
        }

        internal static void registerHandshake(int CommandId, PConnector.AsyncRemoteMessageFunction remoteMessageFunction)
        {
            // Hashtable.Add throws on a key that is already present, so an earlier function for
            // the same id is removed first and the newest one wins.
            if (CommandLibrary.asyncRemoteFunctions.ContainsKey(CommandId))
            {
                CommandLibrary.asyncRemoteFunctions.Remove(CommandId);
            }
            CommandLibrary.asyncRemoteFunctions.Add(CommandId, remoteMessageFunction);
            PConnector.sendRegAck(CommandId);
            PConnector.sendMessage(CommandId);
           
        }
    }
}
