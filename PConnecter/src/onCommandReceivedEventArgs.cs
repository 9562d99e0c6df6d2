/*
 * Carries a received message to command handlers along with its connection, device and instance
 * numbers; executeReceivedMessage passes 0 as the instance.
 */
using System;

namespace PConnecter {
    public class onCommandReceivedEventArgs : EventArgs {

        public readonly RemoteMessage remoteMessage;

        public readonly int ConnId;

        public readonly int DeviceId;

        public readonly int InstanceId;

        public onCommandReceivedEventArgs(int ConnId, int DeviceId,int InstanceId,RemoteMessage remoteMessage) {
            this.ConnId = ConnId;
            this.DeviceId = DeviceId;
            this.remoteMessage = remoteMessage;
            this.InstanceId = InstanceId;
        }

    }
}
