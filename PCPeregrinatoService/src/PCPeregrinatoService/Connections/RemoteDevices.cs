using System.Collections.Generic;

namespace PCPeregrinatoService.Connections
{
    /// <summary>
    /// The devices of one connector, in the order they were found.
    /// </summary>
    public class RemoteDevices : List<RemoteDevice>
    {
        /// <summary>
        /// Appends the device and returns -1, or returns the index of the equal device already
        /// there and appends nothing.
        /// </summary>
        public int addRemoteDevice(RemoteDevice device)
        {
            int index = device.getIndex(this);
            if (index == -1)
                Add(device);
            return index;
        }
    }
}
