using System;
using InterfacesIPC;
using PCPeregrinatoService.Connections;

namespace PCPeregrinatoService.Supporting
{
    /// <summary>
    /// The program's side of IMyControler, which the plugins call at
    /// ipc://PCPeregrinatoServicePort/pcperegrinato to send a message to a device.
    /// </summary>
    public class ControlClass : MarshalByRefObject, IMyControler
    {
        /// <summary>
        /// Writes one frame (packageName, rmBytes) to the device's stream.
        /// </summary>
        /// <returns>1 if it was written; 0 when there is no such device or it is not connected.</returns>
        public int DoFunction(int ConnID, int DeviceID, int InstanceId, String packageName, byte[] rmBytes)
        {
            try
            {
                RemoteDevice device = Processings.connections[ConnID].connection.remoteDevices[DeviceID];
                if (!device.isConnected())
                    return 0;
                lock (device)
                {
                    Frames.write(device.getStream(), packageName, rmBytes);
                }
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
