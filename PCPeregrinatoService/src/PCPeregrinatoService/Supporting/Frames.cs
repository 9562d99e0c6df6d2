using System;
using System.IO;
using System.Text;

namespace PCPeregrinatoService.Supporting
{
    /// <summary>
    /// What crosses a device's connection: frames of a plugin's package name (UTF-8) and then its
    /// message's data, each written as RemoteMessage writes an attribute value: one byte n, the
    /// length in n bytes little-endian, then the bytes.
    /// </summary>
    public class Frames
    {
        public static void write(Stream stream, string packageName, byte[] data)
        {
            MemoryStream frame = new MemoryStream();
            writeValue(frame, Encoding.UTF8.GetBytes(packageName));
            writeValue(frame, data);
            stream.Write(frame.ToArray(), 0, (int)frame.Length);
            stream.Flush();
        }

        private static void writeValue(MemoryStream frame, byte[] value)
        {
            int size = 1;
            while (size < 4 && value.Length >= 1 << (8 * size))
                size++;
            frame.WriteByte((byte)size);
            for (int i = 0; i < size; i++)
                frame.WriteByte((byte)(value.Length >> (8 * i)));
            frame.Write(value, 0, value.Length);
        }

        /// <summary>
        /// Reads one value; null at the end of the stream, EndOfStreamException in the middle of one.
        /// </summary>
        public static byte[] readValue(Stream stream)
        {
            int size = stream.ReadByte();
            if (size == -1)
                return null;
            int length = 0;
            byte[] lengthBytes = readFully(stream, size);
            for (int i = 0; i < size; i++)
                length += lengthBytes[i] << (8 * i);
            return readFully(stream, length);
        }

        private static byte[] readFully(Stream stream, int count)
        {
            byte[] result = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(result, read, count - read);
                if (n <= 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return result;
        }
    }
}
