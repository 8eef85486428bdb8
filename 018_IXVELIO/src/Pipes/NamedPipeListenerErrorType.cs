/*
 * Byte-sized codes, starting at 1, naming the named pipe listener step that failed.
 */
namespace IXVELIO.Pipes
{
    public enum NamedPipeListenerErrorType : byte
    {
        BeginWaitForConnection = 1,
        EndWaitForConnection = 2,
        DeserializeMessage = 3,
        CloseAndDisposePipe = 4,
        NotifyMessageReceived = 5,
    }
}
