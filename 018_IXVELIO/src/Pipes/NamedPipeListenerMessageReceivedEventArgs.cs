/*
 * Event data for a received pipe message. Public fields carry the deserialized message and the
 * pipe stream it arrived on, so handlers can also reach that stream.
 */
using System;
using System.IO.Pipes;

namespace IXVELIO.Pipes
{
    public class NamedPipeListenerMessageReceivedEventArgs<TMessage> : EventArgs
    {
        public TMessage message;
        public PipeStream pipeStream;

        public NamedPipeListenerMessageReceivedEventArgs(PipeStream inPipeStream, TMessage inMessage)
        {
            message = inMessage;
            pipeStream = inPipeStream;
        }
    }
}
