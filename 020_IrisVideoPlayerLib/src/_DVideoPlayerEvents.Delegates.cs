/*
 * Declares the managed side of the video player's COM event interface. There is one delegate type
 * per event, the _DVideoPlayerEvents_Event interface exposes those delegates as .NET events, and
 * the sink helper class holds the subscription fields. A handler added to one of the events is
 * stored in the matching m_...Delegate slot of a sink helper, and m_dwCookie records that
 * subscription. When the player raises an event, the helper invokes the delegate in its slot with
 * the event's arguments. Every signature here must match the event interface exactly, because the
 * delegates and slots are typed per event and cannot be swapped.
 */
namespace IrisVideoPlayerLib {
   using System;
   using System.Runtime.InteropServices;
   
   
   /// <summary>
   /// One delegate per event of _DVideoPlayerEvents, taking the event's parameters in the order and
   /// types the interface declares. The sink helper calls them; _DVideoPlayerEvents_Event exposes
   /// them as .NET events.
   /// </summary>
   [System.Runtime.InteropServices.ComVisibleAttribute(false)]
   public delegate void _DVideoPlayerEvents_TimecodeUpdateEventEventHandler(long CurrentPos, string szTCR, string szCTC, int Field, uint SDIFramesDropped, uint VideoFramesDropped, uint AudioFramesDropped, int VideoBuffersQueued, int AudioBuffersQueued, int ExtraInfo, long TrackFrameIndex);
   
   /// <summary>
   /// ComVisibleAttribute(false) keeps each of these managed-only types out of COM's view, so only
   /// managed code binds to them.
   /// </summary>
   [System.Runtime.InteropServices.ComVisibleAttribute(false)]
   public delegate void _DVideoPlayerEvents_CueCompleteEventEventHandler(long CurrentPos);
   
   /// <summary>
   /// Status arrives as a bare int, and nothing in this file gives its values a meaning.
   /// </summary>
   [System.Runtime.InteropServices.ComVisibleAttribute(false)]
   public delegate void _DVideoPlayerEvents_StatusChangedEventEventHandler(int Status);
   
   /// <summary>
   /// FrameIndex is a long frame position, and szTimecode and szData are passed through as strings
   /// without parsing.
   /// </summary>
   [System.Runtime.InteropServices.ComVisibleAttribute(false)]
   public delegate void _DVideoPlayerEvents_NameDropperChangedEventEventHandler(long FrameIndex, string szTimecode, int EventMode, string szData);
   
   [System.Runtime.InteropServices.ComVisibleAttribute(false)]
   public delegate void _DVideoPlayerEvents_SubtitleReceivedEventEventHandler(string sSubtitleReceivedData);
   
   [System.Runtime.InteropServices.ComVisibleAttribute(false)]
   public delegate void _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEventHandler(string sProgress);
   
   /// <summary>
   /// logState is an int that travels with the message text, and its values are not interpreted
   /// here.
   /// </summary>
   [System.Runtime.InteropServices.ComVisibleAttribute(false)]
   public delegate void _DVideoPlayerEvents_AddLogEventEventHandler(string sLogMessage, int logState);
   
   /// <summary>
   /// The timeline data arrives as a JSON string, and parsing it is left to the handler.
   /// </summary>
   [System.Runtime.InteropServices.ComVisibleAttribute(false)]
   public delegate void _DVideoPlayerEvents_AddTimelineEventEventHandler(string sJson);
   
   [System.Runtime.InteropServices.ComVisibleAttribute(false)]
   public delegate void _DVideoPlayerEvents_LineRangeMarkerChangedEventEventHandler(int line, int endmarker);
   
   /// <summary>
   /// TrackID is an int here. Compare LoudnessStatusChangedEventEx, which carries the same other
   /// parameters with a ulong TrackID.
   /// </summary>
   [System.Runtime.InteropServices.ComVisibleAttribute(false)]
   public delegate void _DVideoPlayerEvents_LoudnessStatusChangedEventEventHandler(int TrackID, int Status, int Percentage);
   
   [System.Runtime.InteropServices.ComVisibleAttribute(false)]
   public delegate void _DVideoPlayerEvents_LanguageDetectChangedEventEventHandler(int TrackID, string Language, double Confidence);
   
   /// <summary>
   /// Percentage is a long here, unlike the int Percentage of the loudness events, so a handler
   /// written for one signature will not bind to the other.
   /// </summary>
   [System.Runtime.InteropServices.ComVisibleAttribute(false)]
   public delegate void _DVideoPlayerEvents_MediaMatchEventEventHandler(int Status, long Percentage);
   
   /// <summary>
   /// This is a separate event from LoudnessStatusChangedEvent, differing only in its ulong
   /// TrackID. A handler on one never receives the calls of the other, so code that needs both must
   /// subscribe to both.
   /// </summary>
   [System.Runtime.InteropServices.ComVisibleAttribute(false)]
   public delegate void _DVideoPlayerEvents_LoudnessStatusChangedEventExEventHandler(ulong TrackID, int Status, int Percentage);
   
   /// <summary>
   /// The payload is an XML property list in a single string.
   /// </summary>
   [System.Runtime.InteropServices.ComVisibleAttribute(false)]
   public delegate void _DVideoPlayerEvents_FileDurationChangedEventEventHandler(string PropertyListXML);
   
   /// <summary>
   /// The player's events as .NET events. The runtime serves them for the COM object through
   /// _DVideoPlayerEvents_EventProvider, which advises one sink helper per handler on the
   /// player's connection point.
   /// </summary>
   [System.Runtime.InteropServices.ComEventInterfaceAttribute(typeof(_DVideoPlayerEvents), typeof(_DVideoPlayerEvents_EventProvider))]
   [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
   [System.Runtime.InteropServices.ComVisibleAttribute(false)]
   public interface _DVideoPlayerEvents_Event {
      
      /// <summary>
      /// Each event's add and remove go through the event provider named in
      /// ComEventInterfaceAttribute, not through a field on the player object.
      /// </summary>
      event _DVideoPlayerEvents_TimecodeUpdateEventEventHandler TimecodeUpdateEvent;
      
      event _DVideoPlayerEvents_CueCompleteEventEventHandler CueCompleteEvent;
      
      event _DVideoPlayerEvents_StatusChangedEventEventHandler StatusChangedEvent;
      
      event _DVideoPlayerEvents_NameDropperChangedEventEventHandler NameDropperChangedEvent;
      
      event _DVideoPlayerEvents_SubtitleReceivedEventEventHandler SubtitleReceivedEvent;
      
      event _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEventHandler PreProcessedSubtitleProgressEvent;
      
      event _DVideoPlayerEvents_AddLogEventEventHandler AddLogEvent;
      
      event _DVideoPlayerEvents_AddTimelineEventEventHandler AddTimelineEvent;
      
      event _DVideoPlayerEvents_LineRangeMarkerChangedEventEventHandler LineRangeMarkerChangedEvent;
      
      event _DVideoPlayerEvents_LoudnessStatusChangedEventEventHandler LoudnessStatusChangedEvent;
      
      event _DVideoPlayerEvents_LanguageDetectChangedEventEventHandler LanguageDetectChangedEvent;
      
      event _DVideoPlayerEvents_MediaMatchEventEventHandler MediaMatchEvent;
      
      /// <summary>
      /// This is the ulong-track variant of LoudnessStatusChangedEvent and is declared as its own
      /// event.
      /// </summary>
      event _DVideoPlayerEvents_LoudnessStatusChangedEventExEventHandler LoudnessStatusChangedEventEx;
      
      event _DVideoPlayerEvents_FileDurationChangedEventEventHandler FileDurationChangedEvent;
   }
   
   public sealed partial class _DVideoPlayerEvents_SinkHelper {
      
      /// <summary>
      /// The Advise cookie of this helper's subscription; Unadvise takes it back.
      /// </summary>
      public int m_dwCookie;
      
      /// <summary>
      /// Each helper fills exactly one of these slots, the one of the event it was advised for.
      /// </summary>
      public _DVideoPlayerEvents_TimecodeUpdateEventEventHandler m_TimecodeUpdateEventDelegate;
      
      /// <summary>
      /// The slots of the events a helper was not advised for stay null, so only the one filled
      /// slot is ever invoked.
      /// </summary>
      public _DVideoPlayerEvents_CueCompleteEventEventHandler m_CueCompleteEventDelegate;
      
      public _DVideoPlayerEvents_StatusChangedEventEventHandler m_StatusChangedEventDelegate;
      
      public _DVideoPlayerEvents_NameDropperChangedEventEventHandler m_NameDropperChangedEventDelegate;
      
      public _DVideoPlayerEvents_SubtitleReceivedEventEventHandler m_SubtitleReceivedEventDelegate;
      
      public _DVideoPlayerEvents_PreProcessedSubtitleProgressEventEventHandler m_PreProcessedSubtitleProgressEventDelegate;
      
      public _DVideoPlayerEvents_AddLogEventEventHandler m_AddLogEventDelegate;
      
      public _DVideoPlayerEvents_AddTimelineEventEventHandler m_AddTimelineEventDelegate;
      
      public _DVideoPlayerEvents_LineRangeMarkerChangedEventEventHandler m_LineRangeMarkerChangedEventDelegate;
      
      public _DVideoPlayerEvents_LoudnessStatusChangedEventEventHandler m_LoudnessStatusChangedEventDelegate;
      
      public _DVideoPlayerEvents_LanguageDetectChangedEventEventHandler m_LanguageDetectChangedEventDelegate;
      
      public _DVideoPlayerEvents_MediaMatchEventEventHandler m_MediaMatchEventDelegate;
      
      /// <summary>
      /// This slot's type takes a ulong TrackID, unlike m_LoudnessStatusChangedEventDelegate.
      /// </summary>
      public _DVideoPlayerEvents_LoudnessStatusChangedEventExEventHandler m_LoudnessStatusChangedEventExDelegate;
      
      public _DVideoPlayerEvents_FileDurationChangedEventEventHandler m_FileDurationChangedEventDelegate;
   }
}
