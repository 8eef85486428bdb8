/*
 * Bridges a serial port to the service. Incoming bytes are split into frames using the first
 * byte's category nibble and length nibble, checked against a one-byte additive checksum, and
 * answered. Replies are built from state on the parent service, such as timecode, transport status
 * and video standard, and transport commands are passed on through the parent's player client.
 * Each reply is raised on serialDataReply, whose handler writes it to the port under a lock. The
 * constructor loads settings and opens the port, but frames are only handled after AttachEvents
 * has run.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Threading;
using Microsoft.Win32;
using System.Diagnostics;
using WCFService;

namespace VDCPService.SignalInterface
{
    class Sony9PinPort : InterfacePort, IDisposable
    {
        /// <summary>
        /// Error codes placed in the third byte of a NAK reply; each value is a single bit.
        /// </summary>
        public enum ErrorType
        {
            ERR_UNDEF       = 0x01,
            ERR_SWOVERRUN   = 0x02,
            ERR_CHKSUM      = 0x04,
            ERR_PARITY      = 0x10,
            ERR_OVERRUN     = 0x20,
            ERR_FRAMING     = 0x40,
            ERR_TIMEOUT     = 0x80
        }

        /// <summary>
        /// The first four values are matched against the high nibble of a frame's first byte; ACK
        /// and NAK are whole first bytes of replies.
        /// </summary>
        enum commandTypes
        {
            setStatus = 0x00,
            getStatus = 0x60,
            getDeviceType = 0x20,
            deviceEditing = 0x40,
            ACK = 0x10,
            NAK = 0x11
        }

        /// <summary>
        /// Number of 1 ms read attempts spent collecting a frame body; each attempt may also wait
        /// up to the 5 ms read timeout before the frame is rejected as short.
        /// </summary>
        const int maxWaitRetry = 50;

        string ioPortName;
        SerialPort ioPort;
        BackgroundWorker interpretationWorker;
        /// <summary>
        /// Source of the timecode, status and video standard used in replies, and target for
        /// transport commands and timer mode.
        /// </summary>
        VDCPService srvParent;
        /// <summary>
        /// Serialises port writes so replies raised from different threads do not interleave on the
        /// line.
        /// </summary>
        object sendDataLock;

        public event EventHandler<SerialDataEventArgs> serialDataRecieved;
        public event EventHandler<SerialDataEventArgs> serialDataReply;

        public Sony9PinPort(VDCPService parent, int ComPort)
        {
            srvParent = parent;
            sendDataLock = new object();
            // A port number of 3 becomes COM3; zero or a negative number leaves the name null, so
            // LoadConfig falls back to the registry.
            ioPortName = (ComPort <= 0) ? null : "COM" + ComPort;
            ioPort = new SerialPort();
            // SerialPort raises DataReceived on a separate thread, so frame handling and replies
            // run there, not on the caller's thread.
            ioPort.DataReceived += new SerialDataReceivedEventHandler(ioPort_DataReceived);
            interpretationWorker = new BackgroundWorker();
            interpretationWorker.DoWork += interpretationWorker_DoWork;
            // Settings must be applied before Open, and FlushBuffer only discards anything once
            // the port is open, so this order matters.
            LoadConfig();
            OpenPort();
            FlushBuffer();
        }

        ~Sony9PinPort()
        {
            this.Dispose();
        }

        public string GetPortName()
        {
            return ioPort.PortName;
        }

        /// <summary>
        /// Hooks the protocol handler and the port writer onto this object's own events. Until this
        /// runs, received frames are read and dropped, and replies reach only other subscribers.
        /// </summary>
        public void AttachEvents()
        {
            this.serialDataRecieved += ioPort_SerialDataRecieved;
            this.serialDataReply += ioPort_SerialDataReply;
        }

        /// <summary>
        /// Runs before OpenPort because PortName can only be set while the port is closed.
        /// </summary>
        public void LoadConfig()
        {
            //Setup port settings
            RegistryKey settingsKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\VDCPService\Settings");
            // The port name comes from the constructor argument first, then the COMPort registry
            // value, then COM1.
            ioPort.PortName = ((ioPortName != null) ? ioPortName : ((settingsKey != null) ? settingsKey.GetValue("COMPort", "COM1").ToString() : "COM1"));
            // The cast expects BaudRate stored as a DWORD, which is the kind SaveConfig writes; a
            // string value would throw InvalidCastException.
            ioPort.BaudRate = ((settingsKey != null) ? (int)settingsKey.GetValue("BaudRate", 38400) : 38400);
            ioPort.RtsEnable = true;
            ioPort.DtrEnable = true;
            ioPort.DataBits = 8;
            // The line format is fixed at 8 data bits, odd parity, one stop bit and no handshake;
            // none of these is read from the registry.
            ioPort.Parity = Parity.Odd;
            ioPort.StopBits = StopBits.One;
            ioPort.Handshake = Handshake.None;
            // Mono's SerialPort throws NotImplementedException for these two; it keeps nulls anyway
            // and never raises DataReceived.
            try
            {
                ioPort.DiscardNull = false;
                // DataReceived is raised once at least three bytes are buffered, which is the
                // length of the shortest frame.
                ioPort.ReceivedBytesThreshold = 3;
            }
            catch (NotImplementedException)
            {
            }
            // Read gives up after 5 ms with a TimeoutException, which the frame loop catches and
            // counts as one retry.
            ioPort.ReadTimeout = 5;
            if (settingsKey != null) settingsKey.Close();
            //Setup process priority
            Process currentProcess = Process.GetCurrentProcess();
            // Priority applies to the whole process and is set again each time settings are
            // loaded.
            currentProcess.PriorityClass = ProcessPriorityClass.RealTime;
        }

        /// <summary>
        /// Writes the port name and baud rate back to the key LoadConfig reads; any failure, such
        /// as lacking rights to HKLM, is swallowed.
        /// </summary>
        public void SaveConfig()
        {
            try
            {
                RegistryKey regKey = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\VDCPService\Settings");
                regKey.SetValue("COMPort", ioPort.PortName);
                regKey.SetValue("BaudRate", ioPort.BaudRate, RegistryValueKind.DWord);
                regKey.Close();
            }
            catch
            {
            }
        }

        public void FlushBuffer()
        {
            // Discarding on a closed port throws, so this is a no-op until OpenPort has opened it.
            if(ioPort.IsOpen)
            {
                ioPort.DiscardInBuffer();
                ioPort.DiscardOutBuffer();
            }
        }

        public void OpenPort()
        {
            interpretationWorker.WorkerSupportsCancellation = true;
            // IsBusy keeps a second OpenPort call from starting the worker twice, which would
            // throw.
            if (!interpretationWorker.IsBusy)
                interpretationWorker.RunWorkerAsync();

            if (!ioPort.IsOpen)
                ioPort.Open();
        }

        /// <summary>
        /// Closes the port first, then asks the worker to stop; the worker sees the request within
        /// its one-second sleep.
        /// </summary>
        public void ClosePort()
        {
            if (ioPort.IsOpen)
                ioPort.Close();
            if (interpretationWorker.WorkerSupportsCancellation)
            {
                interpretationWorker.CancelAsync();
            }
        }

        /// <summary>
        /// The reply is 0x10, 0x01 and then 0x11, the sum of the first two. It is raised, not
        /// written directly, so both the logger and the port writer receive it.
        /// </summary>
        public void SendACK()
        {
            byte[] payload = new byte[3];
            //ACK SDU
            payload[0] = (byte)commandTypes.ACK;
            payload[1] = 0x01;
            payload[2] = 0x11;

            //Raise data sent event
            serialDataReply(this, new SerialDataEventArgs(payload));
        }

        /// <summary>
        /// Four-byte reply whose last byte is the low eight bits of the sum of the first three;
        /// ERR_CHKSUM gives 0x11, 0x12, 0x04, 0x27.
        /// </summary>
        public void SendNAK(ErrorType errorType)
        {
            byte[] payload = new byte[4];
            payload[0] = (byte)commandTypes.NAK;
            payload[1] = 0x12;
            payload[2] = (byte)errorType;
            payload[3] = (byte)(payload[0] + payload[1] + payload[2]);

            //Raise data sent event
            serialDataReply(this, new SerialDataEventArgs(payload));
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The port is closed and disposed on both paths; the DataReceived handler is unhooked only
        /// when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // get rid of managed resources
                ioPort.DataReceived -= new SerialDataReceivedEventHandler(ioPort_DataReceived);
            }
            if(ioPort != null)
            {
                if (ioPort.IsOpen) ioPort.Close();
                ioPort.Dispose();
            }
        }

        /// <summary>
        /// Reads one frame and raises it on serialDataRecieved. It returns true only when a handler
        /// received the frame; false tells the caller to stop draining the buffer.
        /// </summary>
        private bool ProcessOneCommand()
        {
            if (ioPort.BytesToRead > 0)
            {
                // ReadByte needs no retry here because BytesToRead above guarantees a byte is
                // buffered.
                int commandType = ioPort.ReadByte();
                // Only the four category nibbles start a frame. Any other first byte drops the
                // whole input buffer, so the next read starts on fresh data rather than mid-frame.
                if (((commandType & 0xF0) == (int)commandTypes.setStatus) ||
                    ((commandType & 0xF0) == (int)commandTypes.getStatus) ||
                    ((commandType & 0xF0) == (int)commandTypes.getDeviceType) ||
                    ((commandType & 0xF0) == (int)commandTypes.deviceEditing))
                {
                    //Read all frame data
                    int payloadLength = (commandType & 0x0F) + 3;
                    // Frame length is the low nibble plus three, for the command byte, the second
                    // byte and the checksum: 0x20 gives 3 bytes and 0x61 gives 4.
                    byte[] payload = new byte[payloadLength];
                    int payloadOffset = 0;
                    payload[payloadOffset++] = (byte)commandType;
                    // Collects the rest of the frame over at most maxWaitRetry reads with 1 ms
                    // between them; each Read may return fewer bytes than asked.
                    for (int waitRetry = maxWaitRetry; (waitRetry > 0) && (payloadOffset < payload.Length); --waitRetry)
                    {
                        try
                        {
                            // A TimeoutException from the 5 ms read timeout also lands in this
                            // catch and just costs one retry.
                            payloadOffset += ioPort.Read(payload, payloadOffset, payload.Length - payloadOffset);
                        }
                        catch (Exception)
                        {
                            //Do nothing. This should happen when ports are closed
                        }
                        Thread.Sleep(1);
                    }
                    // Check if enough bytes remained inside the serial buffer
                    if (payloadOffset != payload.Length )
                    {
                        // A short frame is NAKed and the rest of the input dropped, so its tail is
                        // not parsed as a new command.
                        SendNAK(ErrorType.ERR_UNDEF);
                        ioPort.DiscardInBuffer();
                        return false;
                    }

                    //Raise data received event
                    if (serialDataRecieved != null)
                    {
                        // Handlers run synchronously on this thread, so the reply is written
                        // before the next frame is read.
                        serialDataRecieved(this, new SerialDataEventArgs(payload));
                        return true;
                    }
                }
                else
                {
                    ioPort.DiscardInBuffer();
                }
            }       
            // Also reached when a complete frame has no handler, in which case the frame is
            // consumed and dropped.
            return false;
        }

        /// <summary>
        /// Only checks for cancellation once a second; frame handling happens on the DataReceived
        /// path, not here.
        /// </summary>
        private void interpretationWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            while (true)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                else
                {
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// One event can cover several buffered frames, so this drains them in turn and stops at
        /// the first frame that fails or is discarded.
        /// </summary>
        private void ioPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            while( ioPort.BytesToRead > 0 )
            {
                if (!ProcessOneCommand())
                    break;
            }
        }

        /// <summary>
        /// Checks a frame's checksum and dispatches on its category nibble and second byte. Every
        /// path raises exactly one reply, which is data, an ACK or a NAK.
        /// </summary>
        private void ioPort_SerialDataRecieved(object sender, SerialDataEventArgs e)
        {
            //Calculate and check Checksum
            byte calcChecksum = 0;
            // The checksum is the sum of all bytes but the last, wrapped to eight bits by byte
            // overflow; a frame 0x20, 0x01 must end in 0x21.
            for (int i = 0; (i < (e.Data.Length - 1)); i++)
                calcChecksum += e.Data[i];
            if (calcChecksum != e.Data[e.Data.Length - 1])
            {
                //Send nAck
                SendNAK(ErrorType.ERR_CHKSUM);
                // Drops further input so bytes after a bad frame are not parsed as a new one.
                ioPort.DiscardInBuffer();
                return;
            }

            if ((e.Data[0] & 0xF0) == (int)commandTypes.getStatus)
            {
                //Get Status category
                //Check Data Recognition
                if (e.Data[1] == 0x0C)
                {
                    //Status sense, 0x61, 0x00, 0x00
                    bool playFwd = ((e.Data[2] & 0x10) > 0);
                    bool playRew = ((e.Data[2] & 0x20) > 0);
                    bool pbTCInfoAvail = (e.Data[2] & 0x01) > 0;
                    bool pbCTLInfoAvail = (e.Data[2] & 0x02) > 0;
                    byte[] inData;
                    // The reply is 7 bytes, or 11 when a play bit (0x10 or 0x20) and a timecode
                    // bit (0x01 or 0x02) are both set. In the 11-byte form the timecode and the
                    // four zero bytes each get their own slot.
                    if ( (playFwd || playRew) && (pbTCInfoAvail || pbCTLInfoAvail))
                        inData = new byte[7 + 4];
                    else
                        inData = new byte[7];
                    // The first two reply bytes are chosen by an exact match on the request byte;
                    // a value that matches none of these leaves both bytes zero.
                    if ((int)e.Data[2] == 0x04) //Still
                    {
                        inData[0] = 0x74;
                        inData[1] = 0x00;
                    }
                    else if ((e.Data[2] == 0x01) || (e.Data[2] == 0x03)) //Play
                    {
                        inData[0] = 0x74;
                        inData[1] = 0x04;
                    }
                    else if (e.Data[2] == 0x02) //Fwd Play Lock
                    {
                        inData[0] = 0x74;
                        inData[1] = 0x06;
                    }
                    else if ((e.Data[2] == 0x10) || (e.Data[2] == 0x30)) //Rec
                    {
                        inData[0] = 0x74;
                        inData[1] = 0x05;
                    }
                    else if (e.Data[2] == 0x20) //Rec Lock
                    {
                        inData[0] = 0x74;
                        inData[1] = 0x07;
                    }
                    else if ((e.Data[2] == 0x11) || (e.Data[2] == 0x33)) //Emmergency REc
                    {
                        inData[0] = 0x78;
                        inData[1] = 0x04;
                    }
                    else if (e.Data[2] == 0x22) //Emmergency Rec Lock
                    {
                        inData[0] = 0x78;
                        inData[1] = 0x06;
                    }

                    // Running checksum of the reply, wrapped to eight bits. For a Still request
                    // (0x04) nothing is added, so 0x74 becomes the last byte of a 7-byte reply.
                    byte byteSum = (byte)((inData[0] + inData[1]) & 255);
                    if( pbTCInfoAvail || pbCTLInfoAvail )
                    {
                        // Timecode is the parent's current four bytes, placed straight after the
                        // two header bytes.
                        inData[2] = srvParent.nTimeCode[0];
                        inData[3] = srvParent.nTimeCode[1];
                        inData[4] = srvParent.nTimeCode[2];
                        inData[5] = srvParent.nTimeCode[3];
                        byteSum += (byte)((inData[2] + inData[3] + inData[4] + inData[5]) & 255);
                    }
                    if (playFwd || playRew )
                    {
                        // The zero bytes follow the timecode in an 11-byte reply, or take its
                        // place at offset 2 in a 7-byte one. For request 0x11 the reply is 0x78,
                        // 0x04, timecode at 2 to 5, zeros at 6 to 9, and the checksum at 10.
                        int nOff = ((inData.Length == 11) ? 6 : 2);
                        inData[nOff + 0] = 0x00;
                        inData[nOff + 1] = 0x00;
                        inData[nOff + 2] = 0x00;
                        inData[nOff + 3] = 0x00;
                        byteSum += (byte)((inData[nOff + 0] + inData[nOff + 1] + inData[nOff + 2] + inData[nOff + 3]) & 255);
                    }
                    inData[inData.Length - 1] = byteSum;
                    serialDataReply(this, new SerialDataEventArgs(inData));
                    return;
                }
                else if (e.Data[1] == 0x20) //Control panel status
                {
                    // The third request byte packs a start index in its high nibble and a count in
                    // its low nibble into a 16-byte status table. For 0x13 the reply is 6 bytes:
                    // 0x73, 0x20, table bytes 1 to 3, then the checksum.
                    int statusCatSubByte = (e.Data[2] & 0xF0) >> 4;
                    int statusCatSubByteCount = e.Data[2] & 0x0F;
                    byte[] inData = new byte[3 + statusCatSubByteCount];

                    inData[0] = (byte)(0x70 + statusCatSubByteCount);
                    inData[1] = 0x20;

                    //Form payload for status data
                    byte[] tempStatus = new byte[16];
                    // Every table byte not set below stays zero.
                    Array.Clear(tempStatus, 0, tempStatus.Length);

                    //Status 1
                    switch (srvParent.nVTRStatus)
                    {
                        // Maps the parent's current transport status to table bytes 0 to 2, plus
                        // byte 4 for the error and cue statuses. A status not listed, such as
                        // vtrEMGSTOP, leaves the table all zero.
                        case VTRStatus.vtrEJECT:
                            tempStatus[0] = 0x20;
                            break;
                        case VTRStatus.vtrSTOP:
                            tempStatus[1] = 0xA0;
                            tempStatus[2] = 0x80;
                            break;
                        case VTRStatus.vtrJOG_STILL:
                            tempStatus[1] = 0x80;
                            tempStatus[2] = 0x92;
                            break;
                        case VTRStatus.vtrVAR_STILL:
                            tempStatus[1] = 0x80;
                            tempStatus[2] = 0x8A;
                            break;
                        case VTRStatus.vtrSHUTTLE_STILL:
                            tempStatus[1] = 0x80;
                            tempStatus[2] = 0xA2;
                            break;
                        case VTRStatus.vtrPLAY:
                            tempStatus[1] = 0x81;
                            tempStatus[2] = 0x80;
                            break;
                        case VTRStatus.vtrFAST_FWD:
                            tempStatus[1] = 0x84;
                            tempStatus[2] = 0x80;
                            break;
                        case VTRStatus.vtrJOG_FWD:
                            tempStatus[1] = 0x80;
                            tempStatus[2] = 0x90;
                            break;
                        case VTRStatus.vtrVAR_FWD:
                            tempStatus[1] = 0x80;
                            tempStatus[2] = 0x88;
                            break;
                        case VTRStatus.vtrSHUTTLE_FWD:
                            tempStatus[1] = 0x80;
                            tempStatus[2] = 0xA0;
                            break;
                        case VTRStatus.vtrREWIND:
                            tempStatus[1] = 0x88;
                            tempStatus[2] = 0x84;
                            break;
                        case VTRStatus.vtrJOG_REV:
                            tempStatus[1] = 0x80;
                            tempStatus[2] = 0x94;
                            break;
                        case VTRStatus.vtrVAR_REV:
                            tempStatus[1] = 0x80;
                            tempStatus[2] = 0x8C;
                            break;
                        case VTRStatus.vtrSHUTTLE_REV:
                            tempStatus[1] = 0x80;
                            tempStatus[2] = 0xA4;
                            break;
                        case VTRStatus.vtrERROR:
                            tempStatus[1] = 0x80;
                            tempStatus[2] = 0x80;
                            tempStatus[4] = 0x01;  //ErrorStatus
                            break;
                        case VTRStatus.vtrCUE:
                            tempStatus[1] = 0x80;
                            tempStatus[2] = 0x80;
                            tempStatus[4] = 0x01;  //ErrorStatus
                            break;
                        case VTRStatus.vtrSERVO:
                            tempStatus[1] = 0x80;
                            tempStatus[2] = 0x81;
                            break;
                    }
                     
                    //Status Sense data build
                    byte byteSum = 0;

                    byteSum += inData[0];
                    byteSum += inData[1];
                    // Copying stops at the end of the table, so a start plus count past 16 leaves
                    // the remaining reply bytes zero. The checksum covers the header and every
                    // byte copied.
                    for (int i = 0; (i < statusCatSubByteCount) && (statusCatSubByte + i < tempStatus.Length); i++)
                        byteSum += inData[2 + i] = tempStatus[statusCatSubByte + i];

                    inData[inData.Length - 1] = (byte)(byteSum & 0xFF);
                    serialDataReply(this, new SerialDataEventArgs(inData));
                    return;
                }
                else
                {
                    // Any other get-status request is acknowledged without data.
                    SendACK();
                }
            }
            else if ((e.Data[0] & 0xF0) == (int)commandTypes.setStatus)
            {
                //Set Status category
                //Check Data Recognition
                if (e.Data[1] == 0x0C)
                {
                    //Lan control command for operation SDU
                    SendACK();
                }
                else if (e.Data[1] == 0x11)
                {
                    //Device type/version request SDU
                    byte[] inData = new byte[5];
                    // The reply is 0x12, 0x11, a video standard byte, 0x00 and a checksum; NTSC
                    // gives checksum 0x43. A standard outside 0 to 2 leaves the third byte zero.
                    inData[0] = 0x12;
                    inData[1] = 0x11;
                    switch (srvParent.nVideoStandard)
                    {
                        case 0:
                            inData[2] = 0x20; //NTSC
                            break;
                        case 1:
                            inData[2] = 0x21; //PAL
                            break;
                        case 2:
                            inData[2] = 0x22; //SECAM
                            break;
                    }
                    inData[3] = 0x00;
                    inData[4] = (byte)((inData[0] + inData[1] + inData[2] + inData[3]) & 255);
                    serialDataReply(this, new SerialDataEventArgs(inData));
                    return;
                }
                else if (e.Data[1] == 0x1D )
                {
                    //Clock mode
                    SendACK();
                }
                else
                {
                    SendACK();
                }
            }
            else if ((e.Data[0] & 0xF0) == (int)commandTypes.getDeviceType)
            {
                //Device Type category
                //Check Data Recognition
                if (e.Data[1] == 0x00)
                {
                    // Transport commands only store the requested status on the player client and
                    // signal it with SendCmdReady. The reply is the ACK at the end of this block.
                    srvParent.playerClient.sendVTRStatus = VTRStatus.vtrSTOP;
                    srvParent.playerClient.SendCmdReady();
                }
                else if (e.Data[1] == 0x01)
                {
                    srvParent.playerClient.sendVTRStatus = VTRStatus.vtrPLAY;
                    srvParent.playerClient.SendCmdReady();
                }
                else if (e.Data[1] == 0x04)
                {
                    srvParent.playerClient.sendVTRStatus = VTRStatus.vtrEMGSTOP;
                    srvParent.playerClient.SendCmdReady();
                }
                else if (e.Data[1] == 0x0F)
                {
                    srvParent.playerClient.sendVTRStatus = VTRStatus.vtrEJECT;
                    srvParent.playerClient.SendCmdReady();
                }
                else if (e.Data[1] == 0x10)
                {
                    srvParent.playerClient.sendVTRStatus = VTRStatus.vtrFAST_FWD;
                    srvParent.playerClient.SendCmdReady();
                }
                else if (e.Data[1] == 0x11)
                {
                    //Data is 2 bytes, 1st encoding the speed,
                    //2nd byte is +-1 weighting factor
                    if (e.Data[2] == 0x00)
                    {
                        //If speed is 0, then go to STILL state
                        srvParent.playerClient.sendVTRStatus = VTRStatus.vtrJOG_STILL;
                        srvParent.playerClient.SendCmdReady();
                    }
                    else {
                        srvParent.playerClient.sendVTRStatus = VTRStatus.vtrJOG_FWD;
                        
                        srvParent.playerClient.bSendForward = true;
                        // The speed byte maps logarithmically to 10 to the power of byte/32 minus
                        // 2, so 32 gives 0.1, 64 gives 1.0 and 96 gives 10.
                        srvParent.playerClient.dSendSpeed = Math.Pow(10, ((double)e.Data[2] / 32) - 2);
                        //Adjust for factor
                        if ((e.Data[0] & 0x0F) == 2)
                        {
                            //Use second byte as weighting factor
                            if (e.Data[3] > 0)
                            {
                                // Used only when the frame carries two data bytes (low nibble 2).
                                // The second byte adds Data[3]/265 of the gap between this speed
                                // step and the next one up.
                                srvParent.playerClient.dSendSpeed += ((e.Data[3] / 265.0)) *
                                    (Math.Pow(10, (((double)e.Data[2] + 1) / 32) - 2) - Math.Pow(10, ((double)e.Data[2] / 32) - 2));
                            }
                        }
                        srvParent.playerClient.SendCmdReady();
                    }
                }
                else if (e.Data[1] == 0x12)
                {
                    if (e.Data[2] == 0x00)
                    {
                        //If speed is 0, then go to STILL state
                        srvParent.playerClient.sendVTRStatus = VTRStatus.vtrVAR_STILL;
                        srvParent.playerClient.SendCmdReady();
                    }
                    else
                    {
                        srvParent.playerClient.sendVTRStatus = VTRStatus.vtrVAR_FWD;
                        
                        srvParent.playerClient.bSendForward = true;
                        srvParent.playerClient.dSendSpeed = Math.Pow(10, ((double)e.Data[2] / 32) - 2);
                        //Adjust for factor
                        if ((e.Data[0] & 0x0F) == 2)
                        {
                            //Use second byte as weighting factor
                            if (e.Data[3] > 0)
                            {
                                srvParent.playerClient.dSendSpeed += ((e.Data[3] / 265.0)) *
                                    (Math.Pow(10, (((double)e.Data[2] + 1) / 32) - 2) - Math.Pow(10, ((double)e.Data[2] / 32) - 2));
                            }
                        }
                        srvParent.playerClient.SendCmdReady();
                    }
                }
                else if (e.Data[1] == 0x13)
                {
                    if (e.Data[2] == 0x00)
                    {
                        //If speed is 0, then go to STILL state
                        srvParent.playerClient.sendVTRStatus = VTRStatus.vtrSHUTTLE_STILL;
                        srvParent.playerClient.SendCmdReady();
                    }
                    else
                    {
                        srvParent.playerClient.sendVTRStatus = VTRStatus.vtrSHUTTLE_FWD;                        
                        srvParent.playerClient.bSendForward = true;
                        srvParent.playerClient.dSendSpeed = Math.Pow(10, ((double)e.Data[2] / 32) - 2);
                        //Adjust for factor
                        if ((e.Data[0] & 0x0F) == 2)
                        {
                            //Use second byte as weighting factor
                            if (e.Data[3] > 0)
                            {
                                srvParent.playerClient.dSendSpeed += ((e.Data[3] / 265.0)) *
                                    (Math.Pow(10, (((double)e.Data[2] + 1) / 32) - 2) - Math.Pow(10, ((double)e.Data[2] / 32) - 2));
                            }
                        }
                        srvParent.playerClient.SendCmdReady();
                    }
                }
                else if (e.Data[1] == 0x20)
                {
                    srvParent.playerClient.sendVTRStatus = VTRStatus.vtrREWIND;
                    srvParent.playerClient.SendCmdReady();
                }
                else if (e.Data[1] == 0x21)
                {
                    if (e.Data[2] == 0x00)
                    {
                        //If speed is 0, then go to STILL state
                        srvParent.playerClient.sendVTRStatus = VTRStatus.vtrJOG_STILL;
                        srvParent.playerClient.SendCmdReady();
                    }
                    else
                    {
                        // The reverse variants use the same speed mapping as the forward ones and
                        // differ only in clearing bSendForward.
                        srvParent.playerClient.sendVTRStatus = VTRStatus.vtrJOG_REV;                        
                        srvParent.playerClient.bSendForward = false;
                        srvParent.playerClient.dSendSpeed = Math.Pow(10, ((double)e.Data[2] / 32) - 2);
                        //Adjust for factor
                        if ((e.Data[0] & 0x0F) == 2)
                        {
                            //Use second byte as weighting factor
                            if (e.Data[3] > 0)
                            {
                                srvParent.playerClient.dSendSpeed += ((e.Data[3] / 265.0)) *
                                    (Math.Pow(10, (((double)e.Data[2] + 1) / 32) - 2) - Math.Pow(10, ((double)e.Data[2] / 32) - 2));
                            }
                        }
                        srvParent.playerClient.SendCmdReady();
                    }
                }
                else if (e.Data[1] == 0x22)
                {
                    if (e.Data[2] == 0x00)
                    {
                        //If speed is 0, then go to STILL state
                        srvParent.playerClient.sendVTRStatus = VTRStatus.vtrVAR_STILL;
                        srvParent.playerClient.SendCmdReady();
                    }
                    else
                    {
                        srvParent.playerClient.sendVTRStatus = VTRStatus.vtrVAR_REV;                        
                        srvParent.playerClient.bSendForward = false;
                        srvParent.playerClient.dSendSpeed = Math.Pow(10, ((double)e.Data[2] / 32) - 2);
                        //Adjust for factor
                        if ((e.Data[0] & 0x0F) == 2)
                        {
                            //Use second byte as weighting factor
                            if (e.Data[3] > 0)
                            {
                                srvParent.playerClient.dSendSpeed += ((e.Data[3] / 265.0)) *
                                    (Math.Pow(10, (((double)e.Data[2] + 1) / 32) - 2) - Math.Pow(10, ((double)e.Data[2] / 32) - 2));
                            }
                        }
                        srvParent.playerClient.SendCmdReady();
                    }
                }
                else if (e.Data[1] == 0x23)
                {
                    if (e.Data[2] == 0x00)
                    {
                        //If speed is 0, then go to STILL state
                        srvParent.playerClient.sendVTRStatus = VTRStatus.vtrSHUTTLE_STILL;
                        srvParent.playerClient.SendCmdReady();
                    }
                    else
                    {
                        srvParent.playerClient.sendVTRStatus = VTRStatus.vtrSHUTTLE_REV;                        
                        srvParent.playerClient.bSendForward = false;
                        srvParent.playerClient.dSendSpeed = Math.Pow(10, ((double)e.Data[2] / 32) - 2);
                        //Adjust for factor
                        if ((e.Data[0] & 0x0F) == 2)
                        {
                            //Use second byte as weighting factor
                            if (e.Data[3] > 0)
                            {
                                srvParent.playerClient.dSendSpeed += ((e.Data[3] / 265.0)) *
                                    (Math.Pow(10, (((double)e.Data[2] + 1) / 32) - 2) - Math.Pow(10, ((double)e.Data[2] / 32) - 2));
                            }
                        }
                        srvParent.playerClient.SendCmdReady();
                    }
                }
                else if (e.Data[1] == 0x30)
                {
                    // This sets the parent's status directly instead of passing a command through
                    // the player client.
                    srvParent.nVTRStatus = VTRStatus.vtrERROR;
                }
                else if (e.Data[1] == 0x31 && e.Data.Length >= 7)
                {
                    // Cue needs four timecode bytes after the command pair plus the checksum, so
                    // at least 7 bytes. A shorter frame skips the cue but is still acknowledged.
                    srvParent.playerClient.sendVTRStatus = VTRStatus.vtrCUE;
                    srvParent.playerClient.sendTimecode = new byte[4];
                    // Frame bytes 2 to 5 are copied into a new four-byte array held by the player
                    // client.
                    Buffer.BlockCopy(e.Data, 2, srvParent.playerClient.sendTimecode, 0, 4);
                    srvParent.playerClient.SendCmdReady();
                }
                // Every branch of this category ends here, including second bytes that match no
                // branch.
                SendACK();
                return;
            }
            else if ((e.Data[0] & 0xF0) == (int)commandTypes.deviceEditing)
            {
                //Editing Category
                //Check Data Recognition
                if (e.Data[1] == 0x30)
                {
                    //Editing SDU
                    SendACK();
                }
                else if (e.Data[1] == 0x36)
                {
                    //Timer mode set SDU
                    if (e.Data[2] == 0x00)
                    {
                        //Timecode mode
                        srvParent.nTimerMode = 0;
                    }
                    else if (e.Data[2] == 0x01)
                    {
                        //Tape mode
                        srvParent.nTimerMode = 1;
                    }
                    else if (e.Data[2] == 0xFF)
                    {
                        //Min setting
                        srvParent.nTimerMode = 2;
                    }
                    // Mode bytes other than 0x00, 0x01 and 0xFF leave nTimerMode unchanged but are
                    // still acknowledged.
                    SendACK();
                }
                else
                {
                    SendACK();
                }
            }
            else
            {
                //Not Recognized Category
                SendNAK(ErrorType.ERR_UNDEF);
            }
        }

        /// <summary>
        /// Writes each raised reply under sendDataLock so concurrent replies stay whole. Nothing is
        /// written while the port is closed, so those replies are only logged.
        /// </summary>
        private void ioPort_SerialDataReply(object sender, SerialDataEventArgs e)
        {
            if(ioPort.IsOpen)
                lock (sendDataLock)
                {
                    ioPort.Write(e.Data, 0, e.Data.Length);
                }
        }
    }
}
