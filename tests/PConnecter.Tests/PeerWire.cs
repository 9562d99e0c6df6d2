using System.IO;
using System.Text;

namespace PConnecter.Tests
{
    /// Writes what a peer sends, in the layout of RemoteMessage and CommandLibrary.
    public static class PeerWire
    {
        static void value(MemoryStream stream, byte[] v)
        {
            stream.WriteByte(1);
            stream.WriteByte((byte)v.Length);
            stream.Write(v, 0, v.Length);
        }

        /// A message: its command id, then each attribute value.
        public static byte[] Message(int id, params byte[][] values)
        {
            MemoryStream stream = new MemoryStream();
            stream.WriteByte((byte)id);
            foreach (byte[] v in values)
                value(stream, v);
            return stream.ToArray();
        }

        public static byte[] Text(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }

        /// A command library: for each command its id, then the command's name and attributes.
        public static byte[] Table(params string[][] commands)
        {
            MemoryStream stream = new MemoryStream();
            stream.WriteByte(1);
            for (int i = 0; i < commands.Length; i++)
            {
                MemoryStream cmd = new MemoryStream();
                value(cmd, Text(commands[i][0]));
                cmd.WriteByte(1);
                for (int j = 1; j < commands[i].Length; j++)
                {
                    cmd.WriteByte((byte)(j - 1));
                    value(cmd, Text(commands[i][j]));
                }
                stream.WriteByte((byte)i);
                value(stream, cmd.ToArray());
            }
            return stream.ToArray();
        }
    }
}
