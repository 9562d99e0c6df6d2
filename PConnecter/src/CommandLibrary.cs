using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace PConnecter
{
    /**
     * This delegate is called when the command library has changed.
     */
    public delegate void onLibraryChangedListener(Object o, librarychangeEventArgs e);

    /**
     * A command library is a set of all command specifications acting as a dictionary.
     * A well-designed command library can reduce the overhead of transferring messages
     * In order for the message to transfer correctly, the client and server must use the same
     * library.
     */
    public class CommandLibrary{
        //For every command (system or other), there must be a CommendDef object (including system commands).
        internal const int COMMAND_RECEIVED = 0;
        internal const int COMMAND_SEND = 1;

        /**
         * This parameter defines whether the library is ready to be used or not
         * internally, not to be used externally.
         */
        internal static bool published = false;

        public static bool IsPublished
        {
            get { return published; }
        }

        /// <summary>
        /// Ids below this count are system commands and user commands start at this value, so it
        /// must equal the number of definitions added in initialise.
        /// </summary>
        public static int NO_OF_SYSTEMCOMMAND = 6;

        /**
         * A set of preset system commands that will be used through out
         * the process.
         */
        static List<CommandDef> rsystemCommandDef = new List<CommandDef>();
        static List<CommandDef> ssystemCommandDef = new List<CommandDef>();

        /**
         * The command libraries.
         */
        static List<CommandDef> commands = new List<CommandDef>();

        /**
         * The received command libraries.
         */
        static List<CommandDef> rcommands = new List<CommandDef>();

        /**
         * This parameter defines how many bytes that will be reserved for the command id.
         */
        public static int ADDRESSING_BYTES = 1;

        /**
         * This parameter defines how many bytes that will be reserved for the command id for receiving
         * inputs.
         */
        public static int RADDRESSING_BYTES =  1;

        /// <summary>
        /// Fired only from addCommandDef after publication; PConnector forwards each added
        /// definition to the peer.
        /// </summary>
        internal static event onLibraryChangedListener EventLibraryChanged;

        internal static void onLibraryChanged(librarychangeEventArgs e){
            if (EventLibraryChanged != null) {
                EventLibraryChanged(new Object(), e);
            }
        }

        /// <summary>
        /// Registered async functions by command id; AsyncCommands holds the ids the peer asked us
        /// to acknowledge.
        /// </summary>
        internal static Hashtable asyncRemoteFunctions;
        internal static List<int> AsyncCommands;

        /// <summary>
        /// The add order fixes each system command's id: setTable 0, addCommand 1, PluginStat 2,
        /// Error 3, ack 4, regack 5. PConnector builds messages by these numbers, so reordering
        /// changes what they mean.
        /// </summary>
        internal static void initialise() {
            AsyncCommands = new List<int>();
            asyncRemoteFunctions = new Hashtable();

            //Sets up the system commands.
            ssystemCommandDef.Clear();
            rsystemCommandDef.Clear();

            CommandDef setTableC = new CommandDef("setTable",new string[]{
                "data"
            });
            setTableC.EventCommandReceived+=new onCommandReceived( systemCommandSetTable);
            rsystemCommandDef.Add(setTableC);
            ssystemCommandDef.Add(setTableC);

            CommandDef addCommandC = new CommandDef("addCommand", new string[] {
                "data"
            });
            addCommandC.EventCommandReceived += new onCommandReceived(systemCommandAddToTable);
            rsystemCommandDef.Add(addCommandC);
            ssystemCommandDef.Add(addCommandC);

            CommandDef pluginStatC = new CommandDef("PluginStat", new string[] {
                "IsInstalled"
            });
            pluginStatC.EventCommandReceived += new onCommandReceived(systemCommandReport);
            rsystemCommandDef.Add(pluginStatC);
            ssystemCommandDef.Add(pluginStatC);

            CommandDef errorC = new CommandDef("Error", new string[] {
                "Exception"
            });
            errorC.EventCommandReceived += new onCommandReceived(systemCommandReport);
            rsystemCommandDef.Add(errorC);
            ssystemCommandDef.Add(errorC);

            CommandDef ackC = new CommandDef("ack", new string[] {
                "id"
            });
            ackC.EventCommandReceived += new onCommandReceived(AsyncAck);
            rsystemCommandDef.Add(ackC);
            ssystemCommandDef.Add(ackC);

            CommandDef RegAckC = new CommandDef("regack", new string[] {
                "id"
            });
            RegAckC.EventCommandReceived += new onCommandReceived(RegAck);
            rsystemCommandDef.Add(RegAckC);
            ssystemCommandDef.Add(RegAckC);
        }

        /// <summary>
        /// The id comes from the peer's library, so the peer's table must have arrived first; a
        /// name it lacks gives -1.
        /// </summary>
        public static void registerHandshake(string CommandName, PConnector.AsyncRemoteMessageFunction remoteMessageFunction)
        {
            int CommandId = getCommandID(COMMAND_SEND, CommandName);
            registerHandshake(CommandId, remoteMessageFunction);
        }

        /// <summary>
        /// Replaces an existing entry, asks the peer to ack every message with this id, then queues
        /// the first run. Each ack from the peer runs the function once more (see AsyncAck).
        /// </summary>
        internal static void registerHandshake(int CommandId, PConnector.AsyncRemoteMessageFunction remoteMessageFunction)
        {
            if (asyncRemoteFunctions.ContainsKey(CommandId))
            {
                asyncRemoteFunctions.Remove(CommandId);
            }
            asyncRemoteFunctions.Add(CommandId, remoteMessageFunction);
            PConnector.sendRegAck(CommandId);
            PConnector.sendMessage(CommandId);
        }

        /// <summary>
        /// The peer asks us to ack its messages with this id; ids travel as one byte, so only 0 to
        /// 255 can be named.
        /// </summary>
        internal static void RegAck(Object o, onCommandReceivedEventArgs e)
        {
            int id = itob(e.remoteMessage.getAttributeValue("id")[0]);
            AsyncCommands.Add(id);
        }

        /// <summary>
        /// An ack for one of our messages reruns the function registered for that id, so each
        /// acknowledged message triggers exactly one more.
        /// </summary>
        internal static void AsyncAck(Object o, onCommandReceivedEventArgs e)
        {
            int id = itob(e.remoteMessage.getAttributeValue("id")[0]);
            PConnector.sendMessage(id);
        }

        /// <summary>
        /// Appends one definition the peer added after it published; addRemoteCommand with id -1
        /// appends.
        /// </summary>
        internal static void systemCommandAddToTable(Object o, onCommandReceivedEventArgs e) {
            byte[] data = e.remoteMessage.getAttributeValue("data");
            addRemoteCommand(data);
        }

        /**
         * Reports the peer's plugin status or error on the console: the command's name, its attribute and the value as text.
         */
        internal static void systemCommandReport(Object o, onCommandReceivedEventArgs e) {
            CommandDef cmd = e.remoteMessage.getCommand();
            Console.WriteLine(cmd.COMMAND_NAME + " " + cmd.getAttributeString(0) + ": " + Encoding.UTF8.GetString(e.remoteMessage.getAttributeValue(0)));
        }

        /// <summary>
        /// Our library goes out once both the user has published and the peer's table has arrived;
        /// whichever comes second triggers sendLib (see PublishLibrary).
        /// </summary>
        internal static void systemCommandSetTable(Object o, onCommandReceivedEventArgs e) {
            byte[] data = e.remoteMessage.getAttributeValue("data");
            setRemoteLibrary(data);
            PConnector.isRemotePublished = true;
            if (PConnector.isUserPublished) {
                PConnector.sendLib();
            }
        }

        /// <summary>
        /// Empties system and user libraries; initialise must run afterwards before any message is
        /// built or read.
        /// </summary>
        internal static void clear() {
            ssystemCommandDef.Clear();
            rsystemCommandDef.Clear();
            rcommands.Clear();
            commands.Clear();
        }

        /**
         * Getting a command specification from the library.
         * @param type  <code>COMMAND_RECEIVED</code> command specification for received packages.
         *              <code>COMMAND_SEND</code> command specification for sent packages.
         * @param x     the ID for the command.
         * @return      the command specification of the requested ID.
         */
        internal static CommandDef getCommand(int type, int x) {

            // Received ids index the local library, sent ids the peer's library; e.g. id 7 maps to
            // commands[1] or rcommands[1]. An unknown type returns null and an id out of range
            // throws.
            CommandDef result = null;

            if (x < NO_OF_SYSTEMCOMMAND) {

                switch (type) {
                    case COMMAND_RECEIVED:
                        result = rsystemCommandDef[x];
                        break;
                    case COMMAND_SEND:
                        result = ssystemCommandDef[x];
                        break;
                }
            }
            else {
                switch (type) {
                    case COMMAND_RECEIVED:
                        result = commands[x - NO_OF_SYSTEMCOMMAND];
                        break;
                    case COMMAND_SEND:
                        result = rcommands[x - NO_OF_SYSTEMCOMMAND];
                        break;
                }
            }

            return result;
        }

        /**
         * @overload
         */
        public static CommandDef getCommand(int type, string COMMAND_NAME) {

            // Searches user commands only, so a system command name gives null.
            switch (type) {
                case COMMAND_RECEIVED:
                    foreach (CommandDef cmd in commands) {
                        if (cmd.COMMAND_NAME == COMMAND_NAME) {
                            return cmd;
                        }
                    }
                    break;
                case COMMAND_SEND:
                    foreach (CommandDef cmd in rcommands) {
                        if (cmd.COMMAND_NAME == COMMAND_NAME) {
                            return cmd;
                        }
                    }
                    break;
            }
            return null;
        }

        /**
         * Getting the ID of the command.
         * @param type  <code>COMMAND_RECEIVED</code> finds the command id from the command specification in the 
         *              library of the commands that are received.
         *              <code>COMMAND_SEND</code> finds the command id from the command specification in the 
         *              library of the commands that are sent.
         * @param COMMAND_NAME  The name of the command.
         * @return      the ID of the matching command.
         * @see <code>CommandLibrary.COMMAND_RECEIVED</code>
         * @see <code>CommandLibrary.COMMAND_SEND</code>
         */
        public static int getCommandID(int type, string COMMAND_NAME) {

            // Returns the list position offset by NO_OF_SYSTEMCOMMAND, so the first user command
            // is 6; system and unknown names give -1.
            switch (type) {
                case COMMAND_RECEIVED:
                    for (int i = 0; i < commands.Count; i++) {
                        if (commands[i].COMMAND_NAME == COMMAND_NAME) {
                            return i+NO_OF_SYSTEMCOMMAND;
                        }
                    }
                    break;
                case COMMAND_SEND:
                    for (int i = 0; i < rcommands.Count; i++) {
                        if (rcommands[i].COMMAND_NAME == COMMAND_NAME) {
                            return i+NO_OF_SYSTEMCOMMAND;
                        }
                    }
                    break;
            }
            return -1;
        }

        /**
         * Return the number of commands that are defined in the command library.
         * @param type  <code>COMMAND_RECEIVED</code> the number of commands defined in the 
         *              command specification for the received commands.
         *              <code>COMMAND_SEND</code> the number of commands defined in the command 
         *              specification for the sent commands.
         * @return      the number of command defined.
         * @see <code>CommandLibrary.COMMAND_RECEIVED</code>
         * @see <code>CommandLibrary.COMMAND_SEND</code>
         */
        public static int getSize(int type) {
            // -1 marks an unknown type.
            int cmdSize = -1;
            switch (type) {
                case COMMAND_RECEIVED :
                    cmdSize = commands.Count;
                    break;
                case COMMAND_SEND :
                    cmdSize = rcommands.Count;
                    break;
            }
            return cmdSize;
        }

        /**
         * Adding a command specification to the command library.
         * @param commandDef  the command specification to be added.
         */
        public static void addCommandDef(CommandDef commandDef) {
            commands.Add(commandDef);

            // Before publication the whole library goes out in sendLib; after it, each addition is
            // sent on its own.
            if (published) {
                onLibraryChanged(new librarychangeEventArgs(commandDef));
            }
        }

        /**
         * @overload
         */
        public static void addCommandDef(string commandString, string[] attribute) {
            CommandDef cmd = new CommandDef(commandString,attribute);
            commands.Add(cmd);

            if (published) {
                onLibraryChanged(new librarychangeEventArgs(cmd));
            }
        }

        /**
         * Obtain the byte representation of a command specifications.
         * @param cmd  the command specification that is used to create the byte representation.
         * @return the byte representation of a command specifications.
         */
        internal static byte[] getBytesRemoteCommand(CommandDef cmd) {
            // Layout: one byte giving the width of the length field, the name length, the UTF-8
            // name, ADDRESSING_BITS in one byte, then per attribute its index in ADDRESSING_BITS
            // bytes, a width byte, a length and the UTF-8 name. E.g. the name "ab" starts 01 02 61
            // 62.
            try {
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                byte[] commandData = Encoding.UTF8.GetBytes(cmd.COMMAND_NAME);
                byte[] commandDataSize = toByte(-1, commandData.Length);
                byte commandDataSizeSize = (byte)commandDataSize.Length;
                stream.WriteByte(commandDataSizeSize); //command value size
                stream.Write(commandDataSize,0,commandDataSize.Length);
                stream.Write(commandData,0,commandData.Length);

                // Written as a single byte, and addRemoteCommand reads it back as one byte.
                byte[] sAddresingBits = toByte(1, cmd.ADDRESSING_BITS);
                stream.Write(sAddresingBits, 0, sAddresingBits.Length);

                //Attributes.
                for (int i=0; i<cmd.getAttributeSize(); i++) {
                    // Indices must fit in ADDRESSING_BITS bytes, i.e. stay below 256 for the
                    // default 1; a larger one throws inside toByte.
                    byte[] attID = toByte(cmd.ADDRESSING_BITS, i);
                    stream.Write(attID, 0, attID.Length);
                    byte[] value = Encoding.UTF8.GetBytes(cmd.getAttributeString(i));
                    byte[] sValuesData = toByte(-1, value.Length);
                    byte sValuesSize = (byte)sValuesData.Length;
                    stream.WriteByte(sValuesSize); //command value size
                    stream.Write(sValuesData,0,sValuesData.Length);
                    stream.Write(value,0,value.Length);
                }
                stream.Flush();
                byte[] result = stream.ToArray();
                stream.Close();
                return result;

            }catch(System.IO.IOException e){
                return null;
            }
        }

        /**
         * Obtain the byte representation of the target command library.
         * @return the byte representation of a command library.
         */
        internal static byte[] getBytesRemoteLibrary() {
            // Layout: ADDRESSING_BYTES in one byte, then per command its list position in
            // ADDRESSING_BYTES bytes, a width byte, the definition's length and the definition
            // from getBytesRemoteCommand. Positions here carry no system offset.
            try {
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                byte[] addData = toByte(1, ADDRESSING_BYTES);
                stream.Write(addData, 0, addData.Length);

                for (int i=0; i<commands.Count; i++) {
                    byte[] ID = toByte(ADDRESSING_BYTES, i);
                    stream.Write(ID, 0, ID.Length);

                    byte[] cmdData = getBytesRemoteCommand(commands[i]);
                    byte[] cmdDataSize = toByte(-1, cmdData.Length);
                    byte cmdDataSizeSize = (byte)cmdDataSize.Length;
                    stream.WriteByte(cmdDataSizeSize); //command value size
                    stream.Write(cmdDataSize,0,cmdDataSize.Length);
                    stream.Write(cmdData,0,cmdData.Length);
                    stream.Flush();
                }
                stream.Flush();
                byte[] result = stream.ToArray();
                stream.Close();
                return result;
                
            }catch(System.IO.IOException e){
                return null;
            }
        }

        /// <summary>
        /// -1 appends at the end of the peer's library.
        /// </summary>
        internal static void addRemoteCommand(byte[] data) {
            addRemoteCommand(-1, data);
        }

        /// <summary>
        /// Reads the layout written by getBytesRemoteCommand; a truncated array throws
        /// IndexOutOfRangeException.
        /// </summary>
        internal static void addRemoteCommand(int ID, byte[] data) {

            int p = 0;
            int commandDataSize = 0;
            int commandDataSizeSize = itob(data[p++]);

            for (int i = 0; i < commandDataSizeSize; i++) {
                // Little-endian: width 2 with the bytes 44, 1 gives 44 + 256 = 300.
                commandDataSize = commandDataSize + (int)Math.Pow(256, i) * itob(data[p++]);
            }

            byte[] commandData = new byte[commandDataSize];

            for (int i = 0; i < commandData.Length; i++) {
                commandData[i] = data[p++];
            }

            CommandDef cmd = new CommandDef(Encoding.UTF8.GetString(commandData));

            int sAddresingBits = itob(data[p++]);

            // Everything after the width byte is attributes; no count is sent, so the data must
            // end exactly after the last one.
            while (p < data.Length) {
                int attributeID = 0;
                for (int i = 0; i < sAddresingBits; i++) {
                    attributeID = attributeID + (int)Math.Pow(256, i) * itob(data[p++]);
                }

                int sAttributeSize = data[p++];
                int attributeSize = 0;
                for (int i = 0; i < sAttributeSize; i++) {
                    attributeSize = attributeSize + (int)Math.Pow(256, i) * itob(data[p++]);
                }
                
                byte[] attributeData = new byte[attributeSize];
                for (int i = 0; i < attributeData.Length; i++) {
                    attributeData[i] = data[p++];
                }
                try {
                    // Indices arrive as 0, 1, 2 and so on, so each insert lands at the end; an
                    // index beyond the current count makes Insert throw, and the catch drops that
                    // attribute.
                    cmd.addAttributeString(attributeID, Encoding.UTF8.GetString(attributeData));
                }catch(Exception e) {
                }
            }

            // Otherwise the definition takes position ID and later ones shift up.
            if (ID == -1) {
                rcommands.Add(cmd);
            }
            else {
                rcommands.Insert(ID, cmd);
            }
        }

        /**
         * Set remote command library with the data.
         * @param data the byte representation of the remote command library.
         * @see <code>CommandLibrary.getBytesRemoteLibrary()</code>
         */
        internal static void setRemoteLibrary(byte[] data) {

            // Reads the layout written by getBytesRemoteLibrary; each entry is inserted at its
            // sent position in the peer's library.
            int p = 0;
            // The first byte is the id width used by every entry that follows.
            int size_size = itob(data[p++]);

            while (p < data.Length) {
                int ID = 0;
                for (int i = 0; i < size_size; i++) {
                    ID = ID + (int)Math.Pow(256, i) * itob(data[p++]);
                }

                int commandDataSize = 0;
                int commandDataSizeSize = data[p++];

                for (int i = 0; i < commandDataSizeSize; i++) {
                    commandDataSize = commandDataSize + (int)Math.Pow(256, i) * itob(data[p++]);
                }

                byte[] commandData = new byte[commandDataSize];

                for (int i = 0; i < commandData.Length; i++) {
                    commandData[i] = data[p++];
                }

                addRemoteCommand(ID, commandData);

            }
        }

        /// <summary>
        /// Little-endian base 256; SIZE -1 picks the fewest bytes (300 gives 44, 1). A fixed SIZE
        /// too small for q throws IndexOutOfRangeException.
        /// </summary>
        private static byte[] toByte(int SIZE, int q) {

            if (SIZE == -1) {
                SIZE = 1;
                while ((q ) >= Math.Pow(256, SIZE)) {
                    SIZE++;
                }
            }

            byte[] result = new byte[SIZE];
            int iteration = 0;

            while (q >= 256) {
                result[iteration++] = (byte)(q % 256);
                q = (q - (q % 256)) / 256;
            }
            result[iteration] = (byte)(q % 256);

            return result;
        }

        private static int itob(byte b) {
            if (b >= 0) {
                return b;
            }
            else {
                return 256 + b;
            }
        }
    }
}
