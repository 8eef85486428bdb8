/*
 * Carries one raw frame, received or to be sent, as a byte array to event handlers.
 */
using System;

namespace VDCPService.SignalInterface
{
    public class SerialDataEventArgs : EventArgs
    {
        public byte[] Data;

        public SerialDataEventArgs(byte[] dataInByteArray)
        {
            Data = dataInByteArray;
        }
    }
}
