using System;
using System.Collections.Generic;

namespace PConnecter
{
    /**
     * This class is the main hutb of used by the API to transfer data from one into another using 
     * .Net Remoting communication method.
     * In order to minimize the transfer package size, it is not accepting a Type object instead send a 
     * number in a variable length representation. This will reduce the extra bytes that are reserved to 
     * specify the type of the data being transfered (almost half of the transferd packet but it depends). 
     * the number of bytes to use must be specfied in the command library.
     * In addition, there is built in proper command differentiator based on the command object's byte value in
     * order to assist the API's aim to provide a production level type standard (machine based language).
     * @see <code>CommandLibrary.getCommand</code>
     */
    public class RemoteMessage
    {
        /// <summary>
        /// The command id; together with type it selects the CommandDef that names the attributes.
        /// </summary>
        internal int ID;
        List<byte[]> attributeValues;
        int type;

        /// <summary>
        /// One empty value per attribute, so getAllData writes every slot and unset ones go out
        /// with length 0.
        /// </summary>
        internal RemoteMessage(int ID, int type)
        {
            this.type = type;
            this.ID = ID;
            int attributeCount = CommandLibrary.getCommand(type, ID).getAttributeSize();
            attributeValues = new List<byte[]>();
            for (int i = 0; i < attributeCount; i++)
            {
                attributeValues.Add(new byte[] { });
            }
        }

        /**
        * Assist to create a remote message for the named command with empty attribute values in
        * byte representation.
        */
        public RemoteMessage(String COMMAND_NAME, int type)
        {
            // An unknown name gives id -1, and getCommand then throws.
            this.type = type;
            ID = CommandLibrary.getCommandID(type, COMMAND_NAME);

            int attributeCount = CommandLibrary.getCommand(type, ID).getAttributeSize();

            attributeValues = new List<byte[]>();
            for (int i = 0; i < attributeCount; i++)
            {
                attributeValues.Add(new byte[] { });
            }
        }

        public RemoteMessage(byte[] data, int type)
        {
            this.type = type;
            setAllData(data);
        }

        public CommandDef getCommand()
        {
            return CommandLibrary.getCommand(type, ID);
        }

        public void setCommand(int type, int ID)
        {
            this.type = type;
            this.ID = ID;
            int attributeCount = CommandLibrary.getCommand(type, ID).getAttributeSize();
            attributeValues = new List<byte[]>();
            for (int i = 0; i < attributeCount; i++)
            {
                attributeValues.Add(new byte[] { });
            }
        }

        /**
         * Creation of a remote message that contains pair of string of attribute and is byte representation
         * of the value.
         * @param attributeName is the string version attribue name (only used to create the way to reference
         * the attribute in the packet).
         */
        /**
         * @param value is the byte value of the attribute name.
         */
        public void putAttribute(String attributeName, byte[] value)
        {
            // Unknown attribute names are ignored without error.
            CommandDef cmd = CommandLibrary.getCommand(type, ID);
            int key = cmd.getAttributeIndex(attributeName);
            if (key != -1)
            {
                attributeValues[key] = value;
            }
        }

        /**
         * @overvload
         * @param key
         */
        public void putAttribute(int key, byte[] value) {
            attributeValues[key] = value;
        }

        /**
         * Retrieving an attribute value from a remote message
         * @param attributeName is the attribute name in a string that is transfered from peer.
         * @return returns the byte array of the value associated with the attribute.
         */
        public byte[] getAttributeValue(String attributeName)
        {
            CommandDef cmd = CommandLibrary.getCommand(type, ID);
            int key = cmd.getAttributeIndex(attributeName);
            if (key != -1)
            {
                return attributeValues[key];
            }

            // null for a name the command does not define.
            return null;
        }

        /**
         * @overload
         * @param index
         */
        public byte[] getAttributeValue(int index)
        {
            return attributeValues[index];
        }

        /**
         * Gets the whole remote message of byte representation.
        * @return byte that contatains command Id and variable length representation of pair of attribute number and value.
        */
        internal byte[] getAllData()
        {
            // Layout: the id in the command's ADDRESSING_BITS bytes, then per attribute a width
            // byte, the length and the bytes. Values carry no index, so they are read back by
            // position. Returns null if anything throws.
            byte[] result = null;
            try
            {
                byte[] sID = toByte(CommandLibrary.getCommand(type, ID).ADDRESSING_BITS, ID);
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                stream.Write(sID, 0, sID.Length);

                for (int i = 0; i < attributeValues.Count; i++)
                {
                    byte[] value = attributeValues[i];
                    byte[] sValuesData = toByte(-1, value.Length);
                    byte sValuesSize = (byte)sValuesData.Length;
                    stream.WriteByte(sValuesSize); //command value size
                    stream.Write(sValuesData, 0, sValuesData.Length);
                    stream.Write(value, 0, value.Length);
                }
                stream.Flush();
                result = stream.ToArray();
                stream.Close();
            }
            catch (Exception e) {
            }
            return result;
        }

        /**
         * Assisting transformation from integral to byte.
         */
        private static byte[] toByte(int SIZE, int q)
        {
            // SIZE -1 picks the width; a value one below a power of 256 gets an extra zero byte,
            // e.g. 255 gives 255, 0 while 10 gives 10. Decoding sums the bytes, so the value comes
            // back unchanged.
            if (SIZE == -1)
            {
                SIZE = 1;
                while ((q) >= Math.Pow(256, SIZE) - 1)
                {
                    SIZE++;
                }
            }
            
            byte[] result = new byte[SIZE];
            int iteration = 0;

            while (q >= 256)
            {
                result[iteration++] = (byte)(q % 256);
                q = (q - (q % 256)) / 256;
            }

            result[iteration] = (byte)(q % 256);

            return result;
        }

        private int itob(byte b)
        {
            if (b >= 0)
            {
                return b;
            }
            else
            {
                return 256 + b;
            }
        }
        protected void setAllData(byte[] data)
        {

            attributeValues = new List<byte[]>();
            int p = 0;
            ID = 0;
            // The id is read with CommandLibrary.ADDRESSING_BYTES while getAllData writes it with
            // the command's ADDRESSING_BITS; both default to 1 and must agree.
            for (int i = 0; i < CommandLibrary.ADDRESSING_BYTES; i++)
            {
                ID = ID + (int)Math.Pow(256, i) * itob(data[i]);
                p++;
            }
            // An unknown id throws here, which DoFunction turns into a return of 0.
            int sAddresingBits = CommandLibrary.getCommand(type, ID).ADDRESSING_BITS;

            // Values are appended in order until the data ends, so their count comes from the
            // data, not from the command definition.
            while (p < data.Length)
            {
             
                int sValueSize = data[p++];
                int valueSize = 0;
                for (int i = 0; i < sValueSize; i++)
                {
                    valueSize = valueSize + (int)Math.Pow(256, i) * itob(data[p++]);
                }
                byte[] value = new byte[valueSize];

                for (int i = 0; i < value.Length; i++)
                {
                    value[i] = data[p++];
                }

                attributeValues.Add(value);
            }
        }
    }
}
