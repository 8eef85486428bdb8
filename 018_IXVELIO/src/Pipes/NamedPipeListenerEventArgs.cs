/*
 * Delegate types for a named pipe listener's message-received and error events.
 */
namespace IXVELIO.Pipes
{
    public delegate void NamedPipeMessageReceivedHandler<TMessage>(object sender, NamedPipeListenerMessageReceivedEventArgs<TMessage> e);
    public delegate void NamedPipeMessageErrorHandler(object sender, NamedPipeListenerErrorEventArgs e);
}
