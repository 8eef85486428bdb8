/*
 * Event arguments with a settable Cancel flag for handlers to set.
 */
using System;

namespace IXVELIO.ProgramPattern {
    public class CancellableEventArgs : EventArgs {
        public bool Cancel { get; set; }
    }
}
