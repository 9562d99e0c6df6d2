// A stand-in for the 32feet.NET Bluetooth library (not the real one): the radio. It is described by
// the text file that the environment variable BLUETOOTH_STANDIN names: its first line is this
// machine's radio address; each further line is a remembered device, its address, a space, its name.
// Without the variable there is no radio.
using System;
using System.Collections.Generic;
using System.IO;

namespace InTheHand.Net.Bluetooth
{
    public class BluetoothRadio
    {
        public BluetoothAddress LocalAddress;

        /// <summary>
        /// The remembered devices: address and name.
        /// </summary>
        internal List<KeyValuePair<BluetoothAddress, string>> remembered = new List<KeyValuePair<BluetoothAddress, string>>();

        /// <summary>
        /// Null when BLUETOOTH_STANDIN names no file, as on a PC with no Bluetooth stack. The file is
        /// read at each call.
        /// </summary>
        public static BluetoothRadio PrimaryRadio
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("BLUETOOTH_STANDIN");
                if (String.IsNullOrEmpty(path))
                    return null;
                BluetoothRadio radio = new BluetoothRadio();
                foreach (string line in File.ReadAllLines(path))
                {
                    if (line.Trim() == "")
                        continue;
                    if (radio.LocalAddress == null)
                    {
                        radio.LocalAddress = BluetoothAddress.Parse(line);
                        continue;
                    }
                    string[] parts = line.Trim().Split(new char[] { ' ' }, 2);
                    radio.remembered.Add(new KeyValuePair<BluetoothAddress, string>(
                        BluetoothAddress.Parse(parts[0]), parts.Length > 1 ? parts[1] : ""));
                }
                return radio;
            }
        }

        /// <summary>
        /// The radio, or PlatformNotSupportedException when there is none.
        /// </summary>
        internal static BluetoothRadio required()
        {
            BluetoothRadio radio = PrimaryRadio;
            if (radio == null)
                throw new PlatformNotSupportedException("No Bluetooth radio (BLUETOOTH_STANDIN is not set)");
            return radio;
        }
    }
}
