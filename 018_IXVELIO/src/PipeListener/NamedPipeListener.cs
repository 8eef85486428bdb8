using System.Security.AccessControl;
using System.Security.Permissions;
using System.IO.Pipes;
using System.Security.Principal;
using IXVELIO.ProgramPattern;
using IXVELIO.Pipes;
using IXVELIO.Serialization;

namespace PipeListener
{
    /// <summary>
    /// The numbers are explicit and start at 1, so a default value of 0 matches no named error
    /// type.
    /// </summary>
    public enum NamedPipeListenerErrorType : byte
    {
        BeginWaitForConnection = 1,
        EndWaitForConnection = 2,
        DeserializeMessage = 3,
        CloseAndDisposePipe = 4,
        NotifyMessageReceived = 5,
    }

    /// <summary>
    /// The same delegate names are declared in IXVELIO.Pipes; a file importing both namespaces
    /// must qualify them.
    /// </summary>
    public delegate void NamedPipeMessageReceivedHandler<TMessage>(object sender, NamedPipeListenerMessageReceivedEventArgs<TMessage> e);
    public delegate void NamedPipeMessageErrorHandler(object sender, NamedPipeListenerErrorEventArgs e);
}
