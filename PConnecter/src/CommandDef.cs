/*
 * Describes one command: its name, and an ordered list of attribute names whose positions are the
 * attribute indexes used on the wire. It also has an event that executeReceivedMessage raises when
 * a message for the command arrives.
 */
using System.Collections.Generic;
using System;

namespace PConnecter {
    /// <summary>
    /// This delegate is called when a command has been received.
    /// </summary>
    public delegate void onCommandReceived(Object o, onCommandReceivedEventArgs e);

    /// <summary>
    /// This class implements command specification.
    /// </summary>
    public class CommandDef {

        /// <summary>
        /// The string for the command.
        /// </summary>
        public string COMMAND_NAME;

        /// <summary>
        /// The list of attributes.
        /// </summary>
        private List<string> attributeList;

        /// <summary>
        /// This event is fired when the command has been received.
        /// </summary>
        public event onCommandReceived EventCommandReceived;

        /// <summary>
        /// Raises EventCommandReceived only when at least one handler is attached; with none, the
        /// message is dropped.
        /// </summary>
        public void onCommandReceived(Object pconnector, onCommandReceivedEventArgs e) {
            if (EventCommandReceived != null) {
                EventCommandReceived(pconnector, e);
            }
        }

        /// <summary>
        /// Width in bytes of the attribute index in CommandLibrary.getBytesRemoteCommand, and of
        /// the command id in RemoteMessage.getAllData.
        /// </summary>
        public int ADDRESSING_BITS = 1;

        public CommandDef(string COMMAND_NAME) {
            this.COMMAND_NAME = COMMAND_NAME;
            attributeList = new List<string>();
        }

        public CommandDef(string COMMAND_NAME , string[] attributeObject) {
            this.COMMAND_NAME = COMMAND_NAME;
            attributeList = new List<string>();
            for (int i=0; i<attributeObject.Length; i++) {
                attributeList.Add(attributeObject[i]);
            }
        }

        public string getAttributeString(int Index) {
            return attributeList[Index];
        }

        public void addAttributeString(string attribute) {
            attributeList.Add(attribute);
        }

        public int getAttributeSize() {
            return attributeList.Count;
        }

        /// <summary>
        /// List.Insert throws when key is greater than the count. addRemoteCommand catches that, so
        /// an attribute arriving with such an index is left out.
        /// </summary>
        public void addAttributeString(int key,string attribute) {
            attributeList.Insert(key,attribute);
        }

        /// <summary>
        /// Returns -1 for an unknown name; RemoteMessage.putAttribute then ignores the value and
        /// getAttributeValue returns null.
        /// </summary>
        public int getAttributeIndex(string attributeString) {
            return attributeList.IndexOf(attributeString);
        }

        /// <summary>
        /// Little-endian encoding. A SIZE of -1 picks the fewest bytes: for q = 300, SIZE grows to
        /// 2, then result[0] = 44 and result[1] = 1.
        /// </summary>
        private byte[] toByte(int SIZE, int q) {

            if (SIZE == -1) {
                SIZE = 1;
                while (q >= Math.Pow(256, SIZE)) {
                    SIZE++;
                }
            }

            byte[] result = new byte[SIZE];
            int iteration = 0;

            while (q >= 256) {
                result[iteration++] = (byte)(q % 256);
                q = (q - (q % 256)) / 256;
            }
            result[iteration++] = (byte)(q % 256);

            return result;
        }

        private int itob(byte b) {
            if (b >= 0) {
                return b;
            }
            else {
                return 256 + b;
            }
        }
    }
}
