// A stand-in for the 32feet.NET Bluetooth library (not the real one): Bluetooth addresses and end
// points. An address's low 16 bits are its TCP port on 127.0.0.1.
using System;
using System.Globalization;

namespace InTheHand.Net
{
    /// <summary>
    /// A 48-bit Bluetooth address, written as twelve hex digits with or without ':' between pairs.
    /// </summary>
    public class BluetoothAddress
    {
        internal readonly ulong value;

        internal BluetoothAddress(ulong value)
        {
            this.value = value & 0xFFFFFFFFFFFF;
        }

        public uint Sap
        {
            get { return (uint)(value & 0xFFFFFFFF); }
        }

        /// <summary>
        /// The TCP port on 127.0.0.1 that stands for this address.
        /// </summary>
        internal int Port
        {
            get { return (int)(value & 0xFFFF); }
        }

        public static BluetoothAddress Parse(string s)
        {
            BluetoothAddress result;
            if (!TryParse(s, out result))
                throw new FormatException("Not a Bluetooth address: " + s);
            return result;
        }

        public static bool TryParse(string s, out BluetoothAddress result)
        {
            result = null;
            if (s == null)
                return false;
            s = s.Trim();
            if (s.Length == 17)
            {
                for (int i = 2; i < 17; i += 3)
                    if (s[i] != ':')
                        return false;
                s = s.Replace(":", "");
            }
            ulong value;
            if (s.Length != 12 || !ulong.TryParse(s, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
                return false;
            result = new BluetoothAddress(value);
            return true;
        }

        public override string ToString()
        {
            return value.ToString("X12");
        }

        /// <summary>
        /// "C" gives the address with ':' between pairs; any other format gives the twelve digits.
        /// </summary>
        public string ToString(string format)
        {
            string digits = ToString();
            if (format != "C")
                return digits;
            string result = digits.Substring(0, 2);
            for (int i = 2; i < 12; i += 2)
                result += ":" + digits.Substring(i, 2);
            return result;
        }

        public override bool Equals(object obj)
        {
            BluetoothAddress other = obj as BluetoothAddress;
            return other != null && other.value == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }
    }

    /// <summary>
    /// A device's address; the stand-in has one service a device, so the service is not kept.
    /// </summary>
    public class BluetoothEndPoint
    {
        public BluetoothAddress Address;

        public BluetoothEndPoint(BluetoothAddress address, Guid service)
        {
            Address = address;
        }
    }
}
