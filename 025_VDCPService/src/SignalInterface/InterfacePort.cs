/*
 * Defines what a serial transport provides: received frames and replies raised as byte-array
 * events, and opening, closing and flushing the port.
 */
using System;

namespace VDCPService.SignalInterface
{
    public interface InterfacePort : IDisposable
    {
        event EventHandler<SerialDataEventArgs> serialDataRecieved;
        event EventHandler<SerialDataEventArgs> serialDataReply;

        void AttachEvents();

        void LoadConfig();
        void OpenPort();
        void ClosePort();
        void FlushBuffer();

        string GetPortName();
    }
}
