using System;

namespace InterfacesIPC
{
    /**
     * The remote object that a plugin and the program call on each other over .NET Remoting IPC.
     * @see <code>PConnector.ControlClass</code>
     */
    public interface IMyControler
    {
        /**
         * Hands over the byte representation of a remote message.
         * @return 1 if the message has been handed over, 0 otherwise.
         */
        int DoFunction(int ConnID, int DeviceID, int InstanceId, String packageName, byte[] rmBytes);
    }
}
