namespace IrisVideoPlayerLib
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;

    internal sealed partial class _DVideoPlayerEvents_EventProvider
    {
        // Fields
        /// <summary>
        /// The player object, seen as the container it is; set once by the constructor.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Every sink helper advised on m_ConnectionPoint, of all event kinds. Null while nothing
        /// is subscribed.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// The connection point for _DVideoPlayerEvents, looked up by Init on the first add.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Detaches every helper still advised and releases the connection point. Dispose calls
        /// it; a failure on the way is dropped, since the player may already be gone.
        /// </summary>
        public void Finalize()
        {
            int count;
            int index;
            _DVideoPlayerEvents_SinkHelper helper;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint != null)
                {
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            helper = (_DVideoPlayerEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            index++;
                        }
                        while (index < count);
                    }
                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }
    }
}
