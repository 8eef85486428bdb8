/*
 * Connects .NET handlers to the _DVideoPlayerEvents events of a COM object. The constructor's
 * argument is held as a connection point container, and the first add_ call looks up one
 * connection point from it. Each add_ call wraps its single delegate in a new
 * _DVideoPlayerEvents_SinkHelper, advises that helper on the connection point, and keeps the
 * helper with its returned cookie in m_aEventSinkHelpers. Each remove_ call finds the first helper
 * whose matching delegate slot equals the argument and unadvises it by cookie. When that helper
 * was the last one, it releases the connection point and drops the list, so a later add_ looks the
 * point up again. All add_ and remove_ calls lock this instance's monitor because they share the
 * connection point and the helper list.
 */
namespace IrisVideoPlayerLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections;
    using System.Runtime.InteropServices.ComTypes;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using IrisVideoPlayerLib;

    internal sealed partial class _DVideoPlayerEvents_EventProvider : IDisposable
    {
        // Methods
        public _DVideoPlayerEvents_EventProvider(object objICPC)
        {
            // The cast throws InvalidCastException when the object does not implement
            // IConnectionPointContainer. No connection point is looked up here; that waits for the
            // first add_ call, which runs Init under the lock.
            this.m_ConnectionPointContainer = (IConnectionPointContainer) objICPC;
        }



        /// <summary>
        /// Looks up the connection point for the interface identified by the GUID below and starts
        /// an empty helper list. Callers run it only under the lock and only while
        /// m_ConnectionPoint is null. That holds before the first add_ and again after a remove_
        /// drops the last helper. At those times the list is either never assigned or already set
        /// to null, so replacing it loses no registered helper.
        /// </summary>
        private void Init()
        {
            IConnectionPoint point;
            // The 16 bytes form the interface ID that FindConnectionPoint matches against the
            // container's outgoing interfaces; they must stay exactly as written for the lookup to
            // find the point.
            Guid gUID = new Guid(new byte[] { 7, 7, 9, 0x3c, 0x4b, 0x5b, 70, 70, 130, 0x13, 5, 0xc2, 110, 0x54, 0x2a, 0x6f });
            // The ComTypes declaration turns a failed lookup HRESULT into an exception. When that
            // happens m_ConnectionPoint stays null, so the next add_ call tries Init again instead
            // of using a half-built state.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref gUID, out point);
            this.m_ConnectionPoint = (IConnectionPoint) point;
            // A non-generic ArrayList holds the helpers in the order they were advised. The
            // remove_ methods cast each entry back to _DVideoPlayerEvents_SinkHelper and scan from
            // index 0.
            this.m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Subscribes one handler by giving it its own sink object and its own advise cookie. Two
        /// calls with the same delegate therefore yield two helpers and two cookies, and each needs
        /// its own remove_TimecodeUpdateEvent call to be undone.
        /// </summary>
        public void add_TimecodeUpdateEvent(_DVideoPlayerEvents_TimecodeUpdateEventEventHandler eventDelegate)
        {
            _DVideoPlayerEvents_SinkHelper helper;
            int cookie;
            // lockTaken lets the finally block call Monitor.Exit only when Monitor.Enter really
            // acquired the lock, even if an exception interrupts Enter itself.
            bool lockTaken = false;
            try
            {
                // Locking this instance serializes lazy initialization, advising and list changes
                // against every other add_ and remove_ call on the same provider.
                Monitor.Enter(this, ref lockTaken);
                // A null connection point means either no handler has been added yet or the last
                // remove_ released it, so the lookup has to run before Advise can be called.
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                // Only the m_TimecodeUpdateEventDelegate slot of this helper is filled. Its other
                // delegate slots stay null, which is what lets each remove_ method skip helpers
                // that were registered for other events.
                helper = new _DVideoPlayerEvents_SinkHelper();
                cookie = 0;
                // Advise hands the helper to the COM source and returns the cookie that Unadvise
                // needs later. If Advise throws, the helper never reaches the list, and the
                // finally block still releases the lock.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                // The cookie is kept on the helper itself because the remove_ methods find helpers
                // by delegate and then read the cookie from them.
                helper.m_dwCookie = cookie;
                helper.m_TimecodeUpdateEventDelegate = eventDelegate;
                // The helper is listed only after Advise succeeded, so every entry in the list
                // holds a cookie that the connection point issued.
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Uses the same steps as add_TimecodeUpdateEvent, with the handler kept in
        /// m_CueCompleteEventDelegate. The helper goes on the end of the shared list, so helpers
        /// for all event kinds are mixed in one list in the order they were added.
        /// </summary>
        public void add_CueCompleteEvent(_DVideoPlayerEvents_CueCompleteEventEventHandler eventDelegate)
        {
            _DVideoPlayerEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                helper = new _DVideoPlayerEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_CueCompleteEventDelegate = eventDelegate;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Registers a handler through its own helper and cookie in the
        /// m_StatusChangedEventDelegate slot. Example: after one add_TimecodeUpdateEvent and one
        /// add_CueCompleteEvent call, this call makes the list three entries long, with this helper
        /// at index 2.
        /// </summary>
        public void add_StatusChangedEvent(_DVideoPlayerEvents_StatusChangedEventEventHandler eventDelegate)
        {
            _DVideoPlayerEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                helper = new _DVideoPlayerEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_StatusChangedEventDelegate = eventDelegate;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Uses the same pattern for the m_NameDropperChangedEventDelegate slot. If an earlier
        /// remove_ released the connection point, the null check below runs Init again, and this
        /// helper becomes the only entry of a new list.
        /// </summary>
        public void add_NameDropperChangedEvent(_DVideoPlayerEvents_NameDropperChangedEventEventHandler eventDelegate)
        {
            _DVideoPlayerEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                helper = new _DVideoPlayerEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_NameDropperChangedEventDelegate = eventDelegate;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Registers a handler in the m_SubtitleReceivedEventDelegate slot. If the lookup in Init
        /// or the Advise call fails, the exception reaches the caller with the lock released and no
        /// helper added.
        /// </summary>
        public void add_SubtitleReceivedEvent(_DVideoPlayerEvents_SubtitleReceivedEventEventHandler eventDelegate)
        {
            _DVideoPlayerEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                helper = new _DVideoPlayerEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_SubtitleReceivedEventDelegate = eventDelegate;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Adds the handler under the m_PreProcessedSubtitleProgressEventDelegate slot. The cookie
        /// read back from Advise is the only handle this provider keeps for the later Unadvise.
        /// </summary>
        public void add_PreProcessedSubtitleProgressEvent(_DVideoPlayerEvents_PreProcessedSubtitleProgressEventEventHandler eventDelegate)
        {
            _DVideoPlayerEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                helper = new _DVideoPlayerEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_PreProcessedSubtitleProgressEventDelegate = eventDelegate;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Adds a handler in the m_AddLogEventDelegate slot. The add_ methods differ only in which
        /// helper slot receives the delegate, so any change to the subscription steps has to be
        /// made in each of them.
        /// </summary>
        public void add_AddLogEvent(_DVideoPlayerEvents_AddLogEventEventHandler eventDelegate)
        {
            _DVideoPlayerEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                helper = new _DVideoPlayerEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_AddLogEventDelegate = eventDelegate;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Subscribes through a new helper whose m_AddTimelineEventDelegate slot holds the handler.
        /// The connection point is shared with every other event kind, so this call reuses it when
        /// it already exists.
        /// </summary>
        public void add_AddTimelineEvent(_DVideoPlayerEvents_AddTimelineEventEventHandler eventDelegate)
        {
            _DVideoPlayerEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                helper = new _DVideoPlayerEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_AddTimelineEventDelegate = eventDelegate;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Adds a helper for the m_LineRangeMarkerChangedEventDelegate slot. Like every add_
        /// method, it never checks whether the delegate is already listed.
        /// </summary>
        public void add_LineRangeMarkerChangedEvent(_DVideoPlayerEvents_LineRangeMarkerChangedEventEventHandler eventDelegate)
        {
            _DVideoPlayerEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                helper = new _DVideoPlayerEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_LineRangeMarkerChangedEventDelegate = eventDelegate;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Fills m_LoudnessStatusChangedEventDelegate, which is a separate slot from the one
        /// add_LoudnessStatusChangedEventEx fills. A handler added here is found only by
        /// remove_LoudnessStatusChangedEvent.
        /// </summary>
        public void add_LoudnessStatusChangedEvent(_DVideoPlayerEvents_LoudnessStatusChangedEventEventHandler eventDelegate)
        {
            _DVideoPlayerEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                helper = new _DVideoPlayerEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_LoudnessStatusChangedEventDelegate = eventDelegate;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Subscribes a handler through the m_LanguageDetectChangedEventDelegate slot, using one
        /// Advise call and one cookie per handler.
        /// </summary>
        public void add_LanguageDetectChangedEvent(_DVideoPlayerEvents_LanguageDetectChangedEventEventHandler eventDelegate)
        {
            _DVideoPlayerEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                helper = new _DVideoPlayerEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_LanguageDetectChangedEventDelegate = eventDelegate;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Adds a helper carrying the handler in m_MediaMatchEventDelegate, appended after all
        /// helpers already in the list.
        /// </summary>
        public void add_MediaMatchEvent(_DVideoPlayerEvents_MediaMatchEventEventHandler eventDelegate)
        {
            _DVideoPlayerEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                helper = new _DVideoPlayerEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_MediaMatchEventDelegate = eventDelegate;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Fills the m_LoudnessStatusChangedEventExDelegate slot, kept apart from the non-Ex slot.
        /// A handler added here is found only by remove_LoudnessStatusChangedEventEx.
        /// </summary>
        public void add_LoudnessStatusChangedEventEx(_DVideoPlayerEvents_LoudnessStatusChangedEventExEventHandler eventDelegate)
        {
            _DVideoPlayerEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                helper = new _DVideoPlayerEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_LoudnessStatusChangedEventExDelegate = eventDelegate;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Subscribes a handler in the m_FileDurationChangedEventDelegate slot. Like the others, it
        /// initializes the connection point first when none is held.
        /// </summary>
        public void add_FileDurationChangedEvent(_DVideoPlayerEvents_FileDurationChangedEventEventHandler eventDelegate)
        {
            _DVideoPlayerEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                helper = new _DVideoPlayerEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_FileDurationChangedEventDelegate = eventDelegate;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Unsubscribes one handler. It scans the shared list from the front, and at the first
        /// helper whose m_TimecodeUpdateEventDelegate equals the argument, it unlists and unadvises
        /// that helper and stops. Delegate.Equals compares target and method, so a newly built
        /// delegate for the same method and target matches. If the same delegate was added twice,
        /// each call removes only the earlier of its remaining helpers.
        /// </summary>
        public void remove_TimecodeUpdateEvent(_DVideoPlayerEvents_TimecodeUpdateEventEventHandler eventDelegate)
        {
            int count;
            int index;
            _DVideoPlayerEvents_SinkHelper helper;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                // A null list means no add_ has run yet or the last handler was already removed;
                // in that case the call does nothing.
                if (this.m_aEventSinkHelpers != null)
                {
                    // count is taken before any removal. The loop breaks right after RemoveAt, so
                    // the shifted indices are never read.
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    // The do-while body would index an empty list, so a zero count skips it. The
                    // list can be empty when Init succeeded but the first Advise threw.
                    if (0 < count)
                    {
                        do
                        {
                            helper = (_DVideoPlayerEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            // The null test skips helpers registered through other add_ methods,
                            // whose m_TimecodeUpdateEventDelegate slot is null.
                            if ((helper.m_TimecodeUpdateEventDelegate != null) && helper.m_TimecodeUpdateEventDelegate.Equals(eventDelegate))
                            {
                                // The helper leaves the list before Unadvise runs. If Unadvise
                                // throws, the entry is already gone, and the exception reaches the
                                // caller with the lock released.
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                // count still holds the size before removal, so count > 1 means
                                // other helpers remain and the connection point must stay.
                                if (count > 1)
                                {
                                    break;
                                }
                                // Reached only when the removed helper was the sole entry. The
                                // runtime wrapper of the connection point is released and both
                                // fields are cleared, so the next add_ call runs Init. Example:
                                // with helpers [A, B], removing B sees count 2 and stops after
                                // Unadvise; removing A afterwards sees count 1 and reaches this
                                // release.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            // No match at this index. A delegate that is found nowhere leaves the
                            // list and the connection point untouched.
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes the first helper whose m_CueCompleteEventDelegate equals the argument, using the
        /// same scan, unadvise and last-helper release as remove_TimecodeUpdateEvent.
        /// </summary>
        public void remove_CueCompleteEvent(_DVideoPlayerEvents_CueCompleteEventEventHandler eventDelegate)
        {
            int count;
            int index;
            _DVideoPlayerEvents_SinkHelper helper;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            helper = (_DVideoPlayerEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_CueCompleteEventDelegate != null) && helper.m_CueCompleteEventDelegate.Equals(eventDelegate))
                            {
                                // Example: in the list [Timecode A, CueComplete B, CueComplete B],
                                // removing B matches index 1 and unadvises that cookie. The helper
                                // that was at index 2 stays advised until a second call.
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count > 1)
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes one handler matched in m_StatusChangedEventDelegate. Matching uses only this
        /// slot, so a delegate registered through a different add_ method is not found here and the
        /// call returns without effect.
        /// </summary>
        public void remove_StatusChangedEvent(_DVideoPlayerEvents_StatusChangedEventEventHandler eventDelegate)
        {
            int count;
            int index;
            _DVideoPlayerEvents_SinkHelper helper;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            helper = (_DVideoPlayerEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_StatusChangedEventDelegate != null) && helper.m_StatusChangedEventDelegate.Equals(eventDelegate))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                // Example: with three helpers and a match at index 0, count is 3,
                                // so the break keeps the connection point for the other two.
                                if (count > 1)
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes the earliest helper whose m_NameDropperChangedEventDelegate equals the argument,
        /// and releases the connection point when that helper was the only one listed.
        /// </summary>
        public void remove_NameDropperChangedEvent(_DVideoPlayerEvents_NameDropperChangedEventEventHandler eventDelegate)
        {
            int count;
            int index;
            _DVideoPlayerEvents_SinkHelper helper;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            helper = (_DVideoPlayerEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_NameDropperChangedEventDelegate != null) && helper.m_NameDropperChangedEventDelegate.Equals(eventDelegate))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count > 1)
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes one handler matched in m_SubtitleReceivedEventDelegate, using the same scan as
        /// remove_TimecodeUpdateEvent.
        /// </summary>
        public void remove_SubtitleReceivedEvent(_DVideoPlayerEvents_SubtitleReceivedEventEventHandler eventDelegate)
        {
            int count;
            int index;
            _DVideoPlayerEvents_SinkHelper helper;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            helper = (_DVideoPlayerEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_SubtitleReceivedEventDelegate != null) && helper.m_SubtitleReceivedEventDelegate.Equals(eventDelegate))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count > 1)
                                {
                                    break;
                                }
                                // Marshal.ReleaseComObject decrements the reference count of the
                                // runtime wrapper. The field is nulled right after, so no later
                                // call uses the released wrapper.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes one helper matched in m_PreProcessedSubtitleProgressEventDelegate. Helpers for
        /// other events stay advised even when they sit before or after the match.
        /// </summary>
        public void remove_PreProcessedSubtitleProgressEvent(_DVideoPlayerEvents_PreProcessedSubtitleProgressEventEventHandler eventDelegate)
        {
            int count;
            int index;
            _DVideoPlayerEvents_SinkHelper helper;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            helper = (_DVideoPlayerEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_PreProcessedSubtitleProgressEventDelegate != null) && helper.m_PreProcessedSubtitleProgressEventDelegate.Equals(eventDelegate))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count > 1)
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes the first match in m_AddLogEventDelegate. Once the list is cleared, a further
        /// call with the same delegate finds a null list and returns.
        /// </summary>
        public void remove_AddLogEvent(_DVideoPlayerEvents_AddLogEventEventHandler eventDelegate)
        {
            int count;
            int index;
            _DVideoPlayerEvents_SinkHelper helper;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            helper = (_DVideoPlayerEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_AddLogEventDelegate != null) && helper.m_AddLogEventDelegate.Equals(eventDelegate))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count > 1)
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes one handler matched in m_AddTimelineEventDelegate, unadvising its cookie and
        /// releasing the connection point only when no helper of any kind remains.
        /// </summary>
        public void remove_AddTimelineEvent(_DVideoPlayerEvents_AddTimelineEventEventHandler eventDelegate)
        {
            int count;
            int index;
            _DVideoPlayerEvents_SinkHelper helper;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            helper = (_DVideoPlayerEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_AddTimelineEventDelegate != null) && helper.m_AddTimelineEventDelegate.Equals(eventDelegate))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count > 1)
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes one helper matched in m_LineRangeMarkerChangedEventDelegate. At most one helper
        /// is removed per call.
        /// </summary>
        public void remove_LineRangeMarkerChangedEvent(_DVideoPlayerEvents_LineRangeMarkerChangedEventEventHandler eventDelegate)
        {
            int count;
            int index;
            _DVideoPlayerEvents_SinkHelper helper;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            helper = (_DVideoPlayerEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_LineRangeMarkerChangedEventDelegate != null) && helper.m_LineRangeMarkerChangedEventDelegate.Equals(eventDelegate))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count > 1)
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Matches only m_LoudnessStatusChangedEventDelegate, so handlers added through
        /// add_LoudnessStatusChangedEventEx are skipped even when they hold the same delegate.
        /// </summary>
        public void remove_LoudnessStatusChangedEvent(_DVideoPlayerEvents_LoudnessStatusChangedEventEventHandler eventDelegate)
        {
            int count;
            int index;
            _DVideoPlayerEvents_SinkHelper helper;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            helper = (_DVideoPlayerEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_LoudnessStatusChangedEventDelegate != null) && helper.m_LoudnessStatusChangedEventDelegate.Equals(eventDelegate))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count > 1)
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes one handler matched in m_LanguageDetectChangedEventDelegate, using the same
        /// first-match-then-stop scan as the other remove_ methods.
        /// </summary>
        public void remove_LanguageDetectChangedEvent(_DVideoPlayerEvents_LanguageDetectChangedEventEventHandler eventDelegate)
        {
            int count;
            int index;
            _DVideoPlayerEvents_SinkHelper helper;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            helper = (_DVideoPlayerEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_LanguageDetectChangedEventDelegate != null) && helper.m_LanguageDetectChangedEventDelegate.Equals(eventDelegate))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count > 1)
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes the earliest helper with an equal m_MediaMatchEventDelegate and unadvises it by
        /// the cookie stored when it was added.
        /// </summary>
        public void remove_MediaMatchEvent(_DVideoPlayerEvents_MediaMatchEventEventHandler eventDelegate)
        {
            int count;
            int index;
            _DVideoPlayerEvents_SinkHelper helper;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            helper = (_DVideoPlayerEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_MediaMatchEventDelegate != null) && helper.m_MediaMatchEventDelegate.Equals(eventDelegate))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count > 1)
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Matches only m_LoudnessStatusChangedEventExDelegate, the counterpart of
        /// remove_LoudnessStatusChangedEvent for handlers added through the Ex method.
        /// </summary>
        public void remove_LoudnessStatusChangedEventEx(_DVideoPlayerEvents_LoudnessStatusChangedEventExEventHandler eventDelegate)
        {
            int count;
            int index;
            _DVideoPlayerEvents_SinkHelper helper;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            helper = (_DVideoPlayerEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_LoudnessStatusChangedEventExDelegate != null) && helper.m_LoudnessStatusChangedEventExDelegate.Equals(eventDelegate))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count > 1)
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Removes one handler matched in m_FileDurationChangedEventDelegate. When it is the last
        /// helper, this also releases the connection point, so the next add_ starts a fresh lookup.
        /// </summary>
        public void remove_FileDurationChangedEvent(_DVideoPlayerEvents_FileDurationChangedEventEventHandler eventDelegate)
        {
            int count;
            int index;
            _DVideoPlayerEvents_SinkHelper helper;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (this.m_aEventSinkHelpers != null)
                {
                    count = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            helper = (_DVideoPlayerEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_FileDurationChangedEventDelegate != null) && helper.m_FileDurationChangedEventDelegate.Equals(eventDelegate))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count > 1)
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Calls Finalize on this instance, then tells the garbage collector not to run this
        /// object's finalizer later.
        /// </summary>
        public void Dispose()
        {
            this.Finalize();
            // SuppressFinalize comes after the Finalize call, so if Finalize throws, the object
            // stays registered for finalization.
            GC.SuppressFinalize(this);
        }
    }



}
