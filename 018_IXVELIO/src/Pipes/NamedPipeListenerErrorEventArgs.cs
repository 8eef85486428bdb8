using System;

namespace IXVELIO.Pipes
{
    /// <summary>
    /// Which step of the listener failed, and the exception it threw.
    /// </summary>
    public class NamedPipeListenerErrorEventArgs : EventArgs
    {
        public NamedPipeListenerErrorType errorType;
        public Exception exception;

        public NamedPipeListenerErrorEventArgs(NamedPipeListenerErrorType inErrorType, Exception inException)
        {
            errorType = inErrorType;
            exception = inException;
        }
    }
}
