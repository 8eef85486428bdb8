using System;
using System.Collections.Generic;
using System.IO.Ports;
using Microsoft.Win32;

namespace VDCPService.SignalInterface
{
    /// <summary>
    /// Wraps a SerialPort for VDCP traffic. The constructor loads settings, opens the port and
    /// clears its buffers. Incoming bytes raise serialDataRecieved. Once AttachEvents is called,
    /// this class's own handler gathers the bytes into frames, checks each checksum and answers by
    /// raising serialDataReply. The reply handler writes to the port under sendDataLock. Before
    /// AttachEvents neither event has a handler, so data read from the port gets no reply.
    /// </summary>
    public class RS422Port : InterfacePort, IDisposable
    {
        #region TRANSMISSION ERROR TYPE ENUM
        /// <summary>
        /// Values are bit flags. The chosen value becomes the second byte of the NAK packet.
        /// </summary>
        public enum ErrorType
        {
            ERR_UNDEF = 0x01,  // 1
            ERR_SWOVERRUN = 0x02,  // 2
            ERR_CHKSUM = 0x04,  // 4
            ERR_PARITY = 0x10,  // 16
            ERR_OVERRUN = 0x20,  // 32
            ERR_FRAMING = 0x40,  // 64
            ERR_TIMEOUT = 0x80   // 128
        };

        #endregion

        SerialPort ioPort;
        object sendDataLock;
        // Bytes of a frame not yet complete, kept across DataReceived events.
        List<byte> receiveBuffer = new List<byte>();

        public event EventHandler<SerialDataEventArgs> serialDataRecieved;
        public event EventHandler<SerialDataEventArgs> serialDataReply;

        #region CTOR/DTOR

        public RS422Port()
        {
            sendDataLock = new object();
            ioPort = new SerialPort();
            ioPort.DataReceived += new SerialDataReceivedEventHandler(ioPort_DataReceived);

            LoadConfig();
            OpenPort();
            FlushBuffer();
        }

        ~RS422Port()
        {
            Dispose();
        }

        #endregion

        #region METHODS

        public string GetPortName()
        {
            return ioPort.PortName;
        }

        public void AttachEvents()
        {
            serialDataRecieved += new EventHandler<SerialDataEventArgs>(ioPort_SerialDataRecieved);
            serialDataReply += new EventHandler<SerialDataEventArgs>(ioPort_SerialDataReply);
        }

        public void LoadConfig()
        {
            // If the settings key is missing, the port falls back to COM1 at 38400 baud. Framing
            // is always 8 data bits, odd parity and one stop bit, whatever is stored.
            RegistryKey key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\VDCPService\\Settings");

            ioPort.PortName = (key != null) ? key.GetValue("COMPort", "COM1").ToString() : "COM1";
            ioPort.BaudRate = (key != null) ? (int)key.GetValue("BaudRate", 38400) : 38400;
            ioPort.RtsEnable = true;
            ioPort.DtrEnable = true;
            ioPort.DataBits = 8;
            ioPort.Parity = Parity.Odd;
            ioPort.StopBits = StopBits.One;
            ioPort.Handshake = Handshake.None;
            ioPort.ReadTimeout = 500;
            // A 10 ms write timeout keeps a stalled line from holding sendDataLock for long.
            ioPort.WriteTimeout = 10;

            if (key != null)
            {
                key.Close();
            }
        }

        public void SaveConfig()
        {
            try
            {
                // CreateSubKey opens the key or creates it. Any failure, such as lacking rights to
                // the machine hive, is ignored and the settings stay unsaved.
                RegistryKey key = Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Services\\VDCPService\\Settings");
                key.SetValue("COMPort", ioPort.PortName);
                key.SetValue("BaudRate", ioPort.BaudRate, RegistryValueKind.DWord);

                key.Close();
            }
            catch
            {

            }
        }

        public void FlushBuffer()
        {
            // The discard calls need an open port, so flushing a closed port does nothing.
            if (ioPort.IsOpen)
            {
                ioPort.DiscardInBuffer();
                ioPort.DiscardOutBuffer();
            }
        }

        public void OpenPort()
        {
            if (!ioPort.IsOpen)
            {
                ioPort.Open();
            }
        }

        public void ClosePort()
        {
            if (ioPort.IsOpen)
            {
                ioPort.Close();
            }
        }

        public void SendACK()
        {
            byte[] Packet = new byte[3] { 0x04, 0x01, 0x11 };

            // Fire the event that we've got data to send!
            serialDataReply(this, new SerialDataEventArgs(Packet));
        }

        /// <param name="errorType"></param>
        public void SendNAK(ErrorType errorType)
        {
            byte[] Packet = new byte[2] { 0x05, (byte)errorType };

            // Fire the event that we've got data to send!
            serialDataReply(this, new SerialDataEventArgs(Packet));
        }
        #endregion

        #region INTERFACE METHODS
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is removed only on an explicit Dispose(true). The port itself is
                // closed and disposed on both paths.
                ioPort.DataReceived -= new SerialDataReceivedEventHandler(ioPort_DataReceived);
            }

            if (ioPort != null)
            {
                if (ioPort.IsOpen)
                {
                    ioPort.Close();
                }
                ioPort.Dispose();
            }
        }

        #endregion

        #region COM PORT EVENT HANDLER.

        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ioPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // All bytes available at this moment are read in one go. A frame can therefore arrive
            // split across several events or packed together with others, which is why framing is
            // done separately.
            int bytesRead = ioPort.BytesToRead;
            byte[] buffer = new byte[bytesRead];
            int count = ioPort.Read(buffer, 0, bytesRead);

            // No data read.
            if (count == 0)
                return;

            // Fire the event that we've got data!
            if (serialDataRecieved != null)
            {
                serialDataRecieved(this, new SerialDataEventArgs(buffer));
            }
            else // No receiver attached, send a single byte reply
            {
                // With no subscriber a single byte is still sent back through the reply
                // handler, when one is attached.
                byte[] Packet = new byte[1] { 0x04 };

                // Fire the event that we've got data to send!
                EventHandler<SerialDataEventArgs> reply = serialDataReply;
                if (reply != null)
                {
                    reply(this, new SerialDataEventArgs(Packet));
                }
            }
        }

        #endregion

        #region VDCP EVENT SIGNAL IMPLEMENTATION

        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ioPort_SerialDataRecieved(object sender, SerialDataEventArgs e)
        {
            // A VDCP frame is STX (0x02), a byte count, that many command and data bytes, and a
            // checksum that brings their sum to zero. Each whole frame is answered with ACK, or
            // with NAK when its checksum is wrong; bytes outside a frame are dropped with a NAK.
            lock (receiveBuffer)
            {
                // The lock keeps the pending bytes consistent if two receive events overlap.
                receiveBuffer.AddRange(e.Data);
                while (receiveBuffer.Count > 0)
                {
                    // When the first byte is not the start byte, the whole buffer is discarded and
                    // one NAK is sent. Any valid frame later in the same chunk is lost with it.
                    if (receiveBuffer[0] != 0x02)
                    {
                        receiveBuffer.Clear();
                        SendNAK(ErrorType.ERR_UNDEF);
                        return;
                    }
                    // The handler waits for more bytes until the count byte is present and the
                    // whole frame has arrived: start byte, count byte, that many bytes, then the
                    // checksum.
                    if (receiveBuffer.Count < 2 || receiveBuffer.Count < receiveBuffer[1] + 3)
                        return;

                    int frameLength = receiveBuffer[1] + 3;
                    byte checkSum = 0;
                    // The sum runs over the data bytes and the checksum; the count byte is not
                    // included. For example, 02 02 10 20 D0 has frameLength 5, and 0x10 + 0x20 +
                    // 0xD0 wraps to 0 in a byte, so an ACK is sent.
                    for (int i = 2; i < frameLength; i++)
                        checkSum += receiveBuffer[i];
                    receiveBuffer.RemoveRange(0, frameLength);

                    if (checkSum == 0)
                        SendACK();
                    else
                        SendNAK(ErrorType.ERR_CHKSUM);
                }
            }
        }

        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ioPort_SerialDataReply(object sender, SerialDataEventArgs e)
        {
            if (ioPort.IsOpen)
            {
                // The lock stops two replies from interleaving their bytes on the line. A reply
                // raised while the port is closed is dropped.
                lock (sendDataLock)
                {
                    ioPort.Write(e.Data, 0, e.Data.Length);
                }
            }
        }
        #endregion
    }
}
