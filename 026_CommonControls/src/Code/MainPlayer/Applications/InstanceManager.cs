using System;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Windows;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.ProgramPattern;
using Newtonsoft.Json;

namespace CommonControls.Code.MainPlayer.Applications
{
    /// <summary>
    /// One running player per SDI card and channel. The player owns a named pipe called after its
    /// card and channel (pipeID); a second start for the same card and channel hands its parsed
    /// command line to the running player through that pipe and quits, and the running player
    /// raises PipeMessageReceived with it.
    /// </summary>
    public class InstanceManager : Singleton<InstanceManager>
    {
        private const string PIPE_PREFIX = "IrisPlayer";
        private const int PIPE_CONNECT_TIMEOUT_MS = 500;

        public class PipeMessage
        {
            public CommandLineArgs args;
        }

        public class PipeMessageReceivedArgs : EventArgs
        {
            public PipeMessage pipeMessage;
        }

        public event EventHandler<PipeMessageReceivedArgs> PipeMessageReceived;

        /// <summary>the options of this start</summary>
        public CommandLineArgs args = new CommandLineArgs();
        /// <summary>the options last handed in: those of this start, then those of each later start</summary>
        public CommandLineArgs currentReceivedArgs;
        /// <summary>the culture the system had before the player set its own</summary>
        public CultureInfo currentCulture = CultureInfo.CurrentCulture;
        /// <summary>set by programs that use the player without being one (no pipe is started or talked to)</summary>
        public bool DisablePipe;

        public int sdiCardNo;
        public int sdiChannel;
        /// <summary>the card and channel were given on the command line (/i= /c=) and are not taken from the settings</summary>
        public bool sdiFromCommandLine;
        public string pipeID;

        private NamedPipeServerStream pipeServer;
        private Thread pipeThread;
        private SynchronizationContext syncContext;

        // held as object so that the type loads without WPF (the window is made on first use)
        private object _hiddenParentWindow;
        /// <summary>owner of the main window that stands for the player in the taskbar</summary>
        public Window hiddenParentWindow
        {
            get
            {
                if (_hiddenParentWindow == null)
                {
                    _hiddenParentWindow = new Initialization.TaskbarWinHiddenWindow()
                    {
                        Width = 0,
                        Height = 0,
                        WindowStyle = WindowStyle.None,
                        ShowInTaskbar = false,
                        ShowActivated = false,
                    };
                }
                return (Window)_hiddenParentWindow;
            }
        }

        /// <summary>
        /// Reads this start's command line and takes the SDI card and channel from it, or else
        /// from the settings, then starts the pipe. Returns false when a player already runs on
        /// that card and channel: it has been handed this command line.
        /// </summary>
        public bool InitStartPipe()
        {
            args = CommandLineArgumentsHelper.ParseCommandLineArgs();
            return InitStartPipe(args);
        }

        public bool InitStartPipe(CommandLineArgs startArgs)
        {
            args = startArgs;
            currentReceivedArgs = startArgs;

            sdiFromCommandLine = args.sdiCardNo.HasValue || args.sdiChannel.HasValue;
            int cardNo;
            int channel;
            if (sdiFromCommandLine)
            {
                cardNo = args.sdiCardNo ?? 1;
                channel = args.sdiChannel ?? 0;
            }
            else
            {
                var sdi_output = AppSettingsManager.Instance.data.sdi_output;
                cardNo = sdi_output.defaultCardNo;
                channel = sdi_output.defaultChannel;
            }

            if (DisablePipe)
            {
                sdiCardNo = cardNo;
                sdiChannel = channel;
                pipeID = GetPipeName(cardNo, channel);
                return true;
            }

            if (IsPipeExists(cardNo, channel))
            {
                SendToPipe(cardNo, channel, args);
                return false;
            }

            return StartPipe(cardNo, channel, false);
        }

        /// <summary>
        /// Moves this player to the given card and channel. Fails, keeping the current ones, when
        /// another player owns them. With applyToPlayer the player output is switched as well.
        /// </summary>
        public bool StartPipe(int cardNo, int channel, bool applyToPlayer)
        {
            if (!DisablePipe)
            {
                bool isCurrentPipe = pipeServer != null && cardNo == sdiCardNo && channel == sdiChannel;
                if (!isCurrentPipe)
                {
                    if (IsPipeExists(cardNo, channel))
                        return false;

                    ClosePipe();
                    syncContext = SynchronizationContext.Current;
                    pipeServer = new NamedPipeServerStream(GetPipeName(cardNo, channel), PipeDirection.In, 1,
                        PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                    var server = pipeServer;
                    pipeThread = new Thread(() => ListenPipe(server)) { IsBackground = true, Name = "InstanceManager pipe" };
                    pipeThread.Start();
                }
            }

            sdiCardNo = cardNo;
            sdiChannel = channel;
            pipeID = GetPipeName(cardNo, channel);

            if (applyToPlayer)
                SetAXPlayerControllerSDI();

            return true;
        }

        public bool IsPipeExists(int cardNo, int channel)
        {
            if (pipeServer != null && cardNo == sdiCardNo && channel == sdiChannel)
                return false;

            try
            {
                using (var client = new NamedPipeClientStream(".", GetPipeName(cardNo, channel), PipeDirection.Out))
                {
                    client.Connect(PIPE_CONNECT_TIMEOUT_MS);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void ClosePipe()
        {
            var server = pipeServer;
            pipeServer = null;
            pipeThread = null;
            if (server != null)
            {
                try { server.Dispose(); }
                catch (Exception) { }
            }
        }

        /// <summary>points the player output at this instance's card and channel</summary>
        public void SetAXPlayerControllerSDI()
        {
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            axPlayerController.bluefishCardID = sdiCardNo;
            axPlayerController.bluefishCardChannel = sdiChannel;
        }

        private static string GetPipeName(int cardNo, int channel)
        {
            return PIPE_PREFIX + "_SDI_" + cardNo + "_" + channel;
        }

        private static void SendToPipe(int cardNo, int channel, CommandLineArgs sendArgs)
        {
            string json = JsonConvert.SerializeObject(new PipeMessage() { args = sendArgs });
            using (var client = new NamedPipeClientStream(".", GetPipeName(cardNo, channel), PipeDirection.Out))
            {
                client.Connect(PIPE_CONNECT_TIMEOUT_MS);
                byte[] data = Encoding.UTF8.GetBytes(json);
                client.Write(data, 0, data.Length);
                client.Flush();
            }
        }

        private void ListenPipe(NamedPipeServerStream server)
        {
            try
            {
                while (pipeServer == server)
                {
                    server.WaitForConnection();
                    string json;
                    using (var ms = new MemoryStream())
                    {
                        server.CopyTo(ms);
                        json = Encoding.UTF8.GetString(ms.ToArray());
                    }
                    server.Disconnect();

                    // a bare connection (IsPipeExists) carries no message
                    if (string.IsNullOrEmpty(json))
                        continue;

                    PipeMessage message;
                    try
                    {
                        message = JsonConvert.DeserializeObject<PipeMessage>(json);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    if (message?.args == null)
                        continue;

                    OnPipeMessageReceived(message);
                }
            }
            catch (Exception)
            {
                // the pipe was closed
            }
        }

        private void OnPipeMessageReceived(PipeMessage message)
        {
            SendOrPostCallback raise = (state) =>
            {
                currentReceivedArgs = message.args;
                PipeMessageReceived?.Invoke(this, new PipeMessageReceivedArgs() { pipeMessage = message });
            };

            if (syncContext != null)
                syncContext.Post(raise, null);
            else
                raise(null);
        }
    }
}
