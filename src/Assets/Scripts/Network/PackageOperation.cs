/*
 * Bundles an operation code, a byte-keyed payload and a reliability flag, all set only in the
 * constructor. The payload dictionary is kept by reference, not copied.
 */
using System.Collections.Generic;

namespace UnityClient.Network
{
    public class PackageOperation
    {
        public PackageOperation(byte operationCode, Dictionary<byte, object> data, bool sendReliable)
        {
            this.operationCode = operationCode;
            this.data = data;
            this.sendReliable = sendReliable;
        }

        public byte operationCode { get; private set; }
        public Dictionary<byte, object> data { get; private set; }
        public bool sendReliable { get; private set; }
    }
}
