/*
 * Carries the video control's COM events into .NET code: the control calls a method of
 * AxVideoPlayerEventMulticaster, which packs the arguments into a new instance of the matching
 * argument class and passes it to the AxVideoPlayer it was built with, naming that wrapper as
 * sender. Each event has a sink method, an argument class whose constructor takes the same
 * parameters in the same order, and a handler delegate. A change to an event's parameters must
 * therefore reach all three and the wrapper's RaiseOn method. No state is shared between calls
 * beyond the parent reference.
 */
namespace AxIrisVideoPlayerLib
{
    /// <summary>
    /// Arguments and handlers of the player's events as the wrapper raises them: one class per
    /// event of IrisVideoPlayerLib._DVideoPlayerEvents, its fields named after the event's
    /// parameters with a lower-case first letter, and one handler taking the sender and that
    /// class.
    /// </summary>
    public class _DVideoPlayerEvents_TimecodeUpdateEventEvent
    {
        /// <summary>
        /// Fields are public and writable, but the sink never reads them back after raising, so a
        /// handler that changes one never passes the change back to the control.
        /// </summary>
        public long currentPos;
        public string szTCR;
        public string szCTC;
        public int field;
        /// <summary>
        /// The three dropped-frame counts are unsigned, so they are never negative; in C#
        /// arithmetic with an int operand they widen to long, e.g. sDIFramesDropped -
        /// videoBuffersQueued is a long.
        /// </summary>
        public uint sDIFramesDropped;
        public uint videoFramesDropped;
        public uint audioFramesDropped;
        public int videoBuffersQueued;
        public int audioBuffersQueued;
        public int extraInfo;
        public long trackFrameIndex;

        /// <summary>
        /// Copies each argument into the field of the same name, with no check or conversion: a
        /// null szTCR or szCTC reaches handlers as null, and the parameter order must match the one
        /// TimecodeUpdateEvent passes.
        /// </summary>
        public _DVideoPlayerEvents_TimecodeUpdateEventEvent(long currentPos, string szTCR, string szCTC, int field, uint sDIFramesDropped, uint videoFramesDropped, uint audioFramesDropped, int videoBuffersQueued, int audioBuffersQueued, int extraInfo, long trackFrameIndex)
        {
            this.currentPos = currentPos;
            this.szTCR = szTCR;
            this.szCTC = szCTC;
            this.field = field;
            this.sDIFramesDropped = sDIFramesDropped;
            this.videoFramesDropped = videoFramesDropped;
            this.audioFramesDropped = audioFramesDropped;
            this.videoBuffersQueued = videoBuffersQueued;
            this.audioBuffersQueued = audioBuffersQueued;
            this.extraInfo = extraInfo;
            this.trackFrameIndex = trackFrameIndex;
        }
    }

    /// <summary>
    /// Handlers receive the wrapper as sender, since every sink method passes parent for it, and
    /// the argument object as e; every delegate in this file has the same shape.
    /// </summary>
    public delegate void _DVideoPlayerEvents_TimecodeUpdateEventEventHandler(object sender, _DVideoPlayerEvents_TimecodeUpdateEventEvent e);

    public class _DVideoPlayerEvents_CueCompleteEventEvent
    {
        public long currentPos;

        /// <summary>
        /// A cue completion carries nothing but the position, typed long like TimecodeUpdateEvent's
        /// currentPos.
        /// </summary>
        public _DVideoPlayerEvents_CueCompleteEventEvent(long currentPos)
        {
            this.currentPos = currentPos;
        }
    }

    public delegate void _DVideoPlayerEvents_CueCompleteEventEventHandler(object sender, _DVideoPlayerEvents_CueCompleteEventEvent e);

    public class _DVideoPlayerEvents_StatusChangedEventEvent
    {
        /// <summary>
        /// The control's status code stays a plain int; no mapping to named values happens on this
        /// path.
        /// </summary>
        public int status;

        public _DVideoPlayerEvents_StatusChangedEventEvent(int status)
        {
            this.status = status;
        }
    }

    public delegate void _DVideoPlayerEvents_StatusChangedEventEventHandler(object sender, _DVideoPlayerEvents_StatusChangedEventEvent e);

    public class _DVideoPlayerEvents_NameDropperChangedEventEvent
    {
        public long frameIndex;
        public string szTimecode;
        /// <summary>
        /// eventMode is passed on as the control's raw int, and szData as unparsed text.
        /// </summary>
        public int eventMode;
        public string szData;

        public _DVideoPlayerEvents_NameDropperChangedEventEvent(long frameIndex, string szTimecode, int eventMode, string szData)
        {
            this.frameIndex = frameIndex;
            this.szTimecode = szTimecode;
            this.eventMode = eventMode;
            this.szData = szData;
        }
    }

    public delegate void _DVideoPlayerEvents_NameDropperChangedEventEventHandler(object sender, _DVideoPlayerEvents_NameDropperChangedEventEvent e);

    public class _DVideoPlayerEvents_SubtitleReceivedEventEvent
    {
        public string sSubtitleReceivedData;

        public _DVideoPlayerEvents_SubtitleReceivedEventEvent(string sSubtitleReceivedData)
        {
            this.sSubtitleReceivedData = sSubtitleReceivedData;
        }
    }

    public delegate void _DVideoPlayerEvents_SubtitleReceivedEventEventHandler(object sender, _DVideoPlayerEvents_SubtitleReceivedEventEvent e);

    public class _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEvent
    {
        /// <summary>
        /// Progress arrives as text, not a number, so a handler needing a value must parse
        /// sProgress itself.
        /// </summary>
        public string sProgress;

        public _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEvent(string sProgress)
        {
            this.sProgress = sProgress;
        }
    }

    public delegate void _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEventHandler(object sender, _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEvent e);

    public class _DVideoPlayerEvents_AddLogEventEvent
    {
        public string sLogMessage;
        /// <summary>
        /// logState is kept as the raw int the control sent alongside the message.
        /// </summary>
        public int logState;

        public _DVideoPlayerEvents_AddLogEventEvent(string sLogMessage, int logState)
        {
            this.sLogMessage = sLogMessage;
            this.logState = logState;
        }
    }

    public delegate void _DVideoPlayerEvents_AddLogEventEventHandler(object sender, _DVideoPlayerEvents_AddLogEventEvent e);

    public class _DVideoPlayerEvents_AddTimelineEventEvent
    {
        /// <summary>
        /// The JSON text is carried unparsed; reading it is left to handlers, and a malformed
        /// string passes through unchanged.
        /// </summary>
        public string sJson;

        public _DVideoPlayerEvents_AddTimelineEventEvent(string sJson)
        {
            this.sJson = sJson;
        }
    }

    public delegate void _DVideoPlayerEvents_AddTimelineEventEventHandler(object sender, _DVideoPlayerEvents_AddTimelineEventEvent e);

    public class _DVideoPlayerEvents_LineRangeMarkerChangedEventEvent
    {
        public int line;
        /// <summary>
        /// line and endmarker are plain ints stored as given; nothing here checks their range or
        /// relation.
        /// </summary>
        public int endmarker;

        public _DVideoPlayerEvents_LineRangeMarkerChangedEventEvent(int line, int endmarker)
        {
            this.line = line;
            this.endmarker = endmarker;
        }
    }

    public delegate void _DVideoPlayerEvents_LineRangeMarkerChangedEventEventHandler(object sender, _DVideoPlayerEvents_LineRangeMarkerChangedEventEvent e);

    public class _DVideoPlayerEvents_LoudnessStatusChangedEventEvent
    {
        /// <summary>
        /// trackID is an int here; the Ex variant below carries the same three values with a ulong
        /// trackID, so ids beyond int range can only arrive through that event.
        /// </summary>
        public int trackID;
        public int status;
        public int percentage;

        public _DVideoPlayerEvents_LoudnessStatusChangedEventEvent(int trackID, int status, int percentage)
        {
            this.trackID = trackID;
            this.status = status;
            this.percentage = percentage;
        }
    }

    public delegate void _DVideoPlayerEvents_LoudnessStatusChangedEventEventHandler(object sender, _DVideoPlayerEvents_LoudnessStatusChangedEventEvent e);

    public class _DVideoPlayerEvents_LanguageDetectChangedEventEvent
    {
        public int trackID;
        public string language;
        /// <summary>
        /// confidence is a double passed through unscaled; no range is enforced on it.
        /// </summary>
        public double confidence;

        public _DVideoPlayerEvents_LanguageDetectChangedEventEvent(int trackID, string language, double confidence)
        {
            this.trackID = trackID;
            this.language = language;
            this.confidence = confidence;
        }
    }

    public delegate void _DVideoPlayerEvents_LanguageDetectChangedEventEventHandler(object sender, _DVideoPlayerEvents_LanguageDetectChangedEventEvent e);

    public class _DVideoPlayerEvents_MediaMatchEventEvent
    {
        public int status;
        /// <summary>
        /// percentage is a long here, while the loudness events carry theirs as int.
        /// </summary>
        public long percentage;

        public _DVideoPlayerEvents_MediaMatchEventEvent(int status, long percentage)
        {
            this.status = status;
            this.percentage = percentage;
        }
    }

    public delegate void _DVideoPlayerEvents_MediaMatchEventEventHandler(object sender, _DVideoPlayerEvents_MediaMatchEventEvent e);

    public class _DVideoPlayerEvents_LoudnessStatusChangedEventExEvent
    {
        public ulong trackID;
        public int status;
        public int percentage;

        public _DVideoPlayerEvents_LoudnessStatusChangedEventExEvent(ulong trackID, int status, int percentage)
        {
            this.trackID = trackID;
            this.status = status;
            this.percentage = percentage;
        }
    }

    public delegate void _DVideoPlayerEvents_LoudnessStatusChangedEventExEventHandler(object sender, _DVideoPlayerEvents_LoudnessStatusChangedEventExEvent e);

    public class _DVideoPlayerEvents_FileDurationChangedEventEvent
    {
        /// <summary>
        /// The property list arrives as one XML string and is not parsed on this path.
        /// </summary>
        public string propertyListXML;

        public _DVideoPlayerEvents_FileDurationChangedEventEvent(string propertyListXML)
        {
            this.propertyListXML = propertyListXML;
        }
    }

    public delegate void _DVideoPlayerEvents_FileDurationChangedEventEventHandler(object sender, _DVideoPlayerEvents_FileDurationChangedEventEvent e);

    /// <summary>
    /// The event sink AxHost connects to the control. Each call of the control turns into one
    /// argument object, raised on the wrapper as the wrapper's own event with the wrapper as
    /// sender.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class AxVideoPlayerEventMulticaster : IrisVideoPlayerLib._DVideoPlayerEvents
    {
        /// <summary>
        /// The wrapper every event is raised on; it is set once by the constructor and never
        /// reassigned, so a null parent makes the first event throw NullReferenceException inside
        /// the sink.
        /// </summary>
        private AxVideoPlayer parent;

        /// <summary>
        /// Binds the sink to one wrapper for its whole life; every event below goes to that
        /// wrapper.
        /// </summary>
        public AxVideoPlayerEventMulticaster(AxVideoPlayer parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Each call allocates a fresh argument object, so a handler that keeps e sees values that
        /// later calls never overwrite.
        /// </summary>
        public virtual void TimecodeUpdateEvent(long currentPos, string szTCR, string szCTC, int field, uint sDIFramesDropped, uint videoFramesDropped, uint audioFramesDropped, int videoBuffersQueued, int audioBuffersQueued, int extraInfo, long trackFrameIndex)
        {
            _DVideoPlayerEvents_TimecodeUpdateEventEvent timecodeUpdateEventEvent = new _DVideoPlayerEvents_TimecodeUpdateEventEvent(currentPos, szTCR, szCTC, field, sDIFramesDropped, videoFramesDropped, audioFramesDropped, videoBuffersQueued, audioBuffersQueued, extraInfo, trackFrameIndex);
            // parent appears twice, once as the object whose event fires and once as the sender,
            // so handlers see the wrapper rather than this sink.
            this.parent.RaiseOnTimecodeUpdateEvent(this.parent, timecodeUpdateEventEvent);
        }

        public virtual void CueCompleteEvent(long currentPos)
        {
            _DVideoPlayerEvents_CueCompleteEventEvent cueCompleteEventEvent = new _DVideoPlayerEvents_CueCompleteEventEvent(currentPos);
            this.parent.RaiseOnCueCompleteEvent(this.parent, cueCompleteEventEvent);
        }

        public virtual void StatusChangedEvent(int status)
        {
            _DVideoPlayerEvents_StatusChangedEventEvent statusChangedEventEvent = new _DVideoPlayerEvents_StatusChangedEventEvent(status);
            this.parent.RaiseOnStatusChangedEvent(this.parent, statusChangedEventEvent);
        }

        public virtual void NameDropperChangedEvent(long frameIndex, string szTimecode, int eventMode, string szData)
        {
            _DVideoPlayerEvents_NameDropperChangedEventEvent nameDropperChangedEventEvent = new _DVideoPlayerEvents_NameDropperChangedEventEvent(frameIndex, szTimecode, eventMode, szData);
            // The four values are forwarded in the constructor's order; swapping szTimecode and
            // szData would still compile, since both are strings.
            this.parent.RaiseOnNameDropperChangedEvent(this.parent, nameDropperChangedEventEvent);
        }

        public virtual void SubtitleReceivedEvent(string sSubtitleReceivedData)
        {
            _DVideoPlayerEvents_SubtitleReceivedEventEvent subtitleReceivedEventEvent = new _DVideoPlayerEvents_SubtitleReceivedEventEvent(sSubtitleReceivedData);
            this.parent.RaiseOnSubtitleReceivedEvent(this.parent, subtitleReceivedEventEvent);
        }

        public virtual void PreProcessedSubtitleProgressEvent(string sProgress)
        {
            _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEvent preProcessedSubtitleProgressEventEvent = new _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEvent(sProgress);
            this.parent.RaiseOnPreProcessedSubtitleProgressEvent(this.parent, preProcessedSubtitleProgressEventEvent);
        }

        public virtual void AddLogEvent(string sLogMessage, int logState)
        {
            _DVideoPlayerEvents_AddLogEventEvent addLogEventEvent = new _DVideoPlayerEvents_AddLogEventEvent(sLogMessage, logState);
            this.parent.RaiseOnAddLogEvent(this.parent, addLogEventEvent);
        }

        public virtual void AddTimelineEvent(string sJson)
        {
            _DVideoPlayerEvents_AddTimelineEventEvent addTimelineEventEvent = new _DVideoPlayerEvents_AddTimelineEventEvent(sJson);
            this.parent.RaiseOnAddTimelineEvent(this.parent, addTimelineEventEvent);
        }

        public virtual void LineRangeMarkerChangedEvent(int line, int endmarker)
        {
            _DVideoPlayerEvents_LineRangeMarkerChangedEventEvent lineRangeMarkerChangedEventEvent = new _DVideoPlayerEvents_LineRangeMarkerChangedEventEvent(line, endmarker);
            // Both arguments are ints, so an order mistake here would compile silently; keep line
            // first and endmarker second.
            this.parent.RaiseOnLineRangeMarkerChangedEvent(this.parent, lineRangeMarkerChangedEventEvent);
        }

        public virtual void LoudnessStatusChangedEvent(int trackID, int status, int percentage)
        {
            _DVideoPlayerEvents_LoudnessStatusChangedEventEvent loudnessStatusChangedEventEvent = new _DVideoPlayerEvents_LoudnessStatusChangedEventEvent(trackID, status, percentage);
            this.parent.RaiseOnLoudnessStatusChangedEvent(this.parent, loudnessStatusChangedEventEvent);
        }

        public virtual void LanguageDetectChangedEvent(int trackID, string language, double confidence)
        {
            _DVideoPlayerEvents_LanguageDetectChangedEventEvent languageDetectChangedEventEvent = new _DVideoPlayerEvents_LanguageDetectChangedEventEvent(trackID, language, confidence);
            this.parent.RaiseOnLanguageDetectChangedEvent(this.parent, languageDetectChangedEventEvent);
        }

        public virtual void MediaMatchEvent(int status, long percentage)
        {
            _DVideoPlayerEvents_MediaMatchEventEvent mediaMatchEventEvent = new _DVideoPlayerEvents_MediaMatchEventEvent(status, percentage);
            this.parent.RaiseOnMediaMatchEvent(this.parent, mediaMatchEventEvent);
        }

        public virtual void LoudnessStatusChangedEventEx(ulong trackID, int status, int percentage)
        {
            // Goes through its own RaiseOn method rather than LoudnessStatusChangedEvent's,
            // keeping the ulong trackID intact instead of narrowing it to int.
            _DVideoPlayerEvents_LoudnessStatusChangedEventExEvent loudnessStatusChangedEventExEvent = new _DVideoPlayerEvents_LoudnessStatusChangedEventExEvent(trackID, status, percentage);
            this.parent.RaiseOnLoudnessStatusChangedEventEx(this.parent, loudnessStatusChangedEventExEvent);
        }

        public virtual void FileDurationChangedEvent(string propertyListXML)
        {
            _DVideoPlayerEvents_FileDurationChangedEventEvent fileDurationChangedEventEvent = new _DVideoPlayerEvents_FileDurationChangedEventEvent(propertyListXML);
            // Like every sink method this one is virtual, so a subclass can override any event to
            // filter or alter it before the wrapper raises it.
            this.parent.RaiseOnFileDurationChangedEvent(this.parent, fileDurationChangedEventEvent);
        }
    }
}
