/*
 * Defines what a serial link exposes: a port name, config load and save, open, close and flush,
 * and receive and reply events.
 */
using System;

namespace VDCPService.SignalInterface
{
    interface InterfacePort
    {
        event EventHandler<SerialDataEventArgs> serialDataRecieved;
        event EventHandler<SerialDataEventArgs> serialDataReply;

        string  GetPortName();
        void    AttachEvents();
        void    LoadConfig();
        void    SaveConfig();
        void    FlushBuffer();
        void    OpenPort();
        void    ClosePort();
    }
}
