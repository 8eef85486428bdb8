/*
 * Re-subscribes a weak event handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace IXVELIO.Events {
    public class ExWeakEventManagerHelper {
        public static void RemoveAndAddHandler<TEventSource, TEventArgs>(TEventSource source, string eventName, EventHandler<TEventArgs> handler) where TEventArgs : EventArgs {
            // Removing the handler before adding it leaves a single subscription, so repeated
            // calls do not stack duplicate handlers.
            WeakEventManager<TEventSource, TEventArgs>.RemoveHandler(source, eventName, handler);
            WeakEventManager<TEventSource, TEventArgs>.AddHandler(source, eventName, handler);
        }
    }
}
