/*
 * Receives events from a COM video player control and hands each one to a .NET delegate. The
 * _DVideoPlayerEvents dispatch interface names each event and its DISPID, from 300 to 313.
 * _DVideoPlayerEvents_SinkHelper implements that interface. When the player raises an event, the
 * matching sink method checks its delegate field and, if one is set, passes along the same
 * arguments in the same order. The two tagSAFEARRAY structs copy the layout of the native
 * SAFEARRAY header and its per-dimension bounds.
 */
namespace IrisVideoPlayerLib {
   using System;
   using System.Diagnostics.CodeAnalysis;
   using System.Runtime.InteropServices;
   
   
   /// <summary>
   /// Because the interface is IDispatch-based, the source reaches each method through its DispId,
   /// not through vtable order. Each DispId must match the value the player fires, or that event
   /// never reaches the sink.
   /// </summary>
   [System.Runtime.InteropServices.ComImportAttribute()]
   [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
   [System.Runtime.InteropServices.GuidAttribute("3C090707-5B4B-4646-8213-05C26E542A6F")]
   [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
   public interface _DVideoPlayerEvents {
      
      /// <summary>
      /// DISPID 300 carries eleven values: positions, two BStr timecode strings, drop counters,
      /// queue depths and an extra field. The sink receives them by position as a through k, so the
      /// order here and in the sink's delegate call must stay the same.
      /// </summary>
      [System.Runtime.InteropServices.DispIdAttribute(300)]
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      void TimecodeUpdateEvent(
                  long CurrentPos, 
                  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] 
                  string szTCR, 
                  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] 
                  string szCTC, int Field, uint SDIFramesDropped, uint VideoFramesDropped, uint AudioFramesDropped, int VideoBuffersQueued, int AudioBuffersQueued, int ExtraInfo, 
                  long TrackFrameIndex);
      
      /// <summary>
      /// DISPID 301 carries only the position as a 64-bit value.
      /// </summary>
      [System.Runtime.InteropServices.DispIdAttribute(301)]
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      void CueCompleteEvent(long CurrentPos);
      
      /// <summary>
      /// DISPID 302 passes the new status as a plain int. This interface gives no meaning to its
      /// values.
      /// </summary>
      [System.Runtime.InteropServices.DispIdAttribute(302)]
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      void StatusChangedEvent(int Status);
      
      /// <summary>
      /// DISPID 303 carries a frame index, a timecode string, a mode int and a data string. Both
      /// strings are marshalled as BStr.
      /// </summary>
      [System.Runtime.InteropServices.DispIdAttribute(303)]
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      void NameDropperChangedEvent(long FrameIndex, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string szTimecode, int EventMode, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string szData);
      
      /// <summary>
      /// DISPID 304 hands over the received subtitle payload as one BStr string.
      /// </summary>
      [System.Runtime.InteropServices.DispIdAttribute(304)]
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      void SubtitleReceivedEvent([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sSubtitleReceivedData);
      
      /// <summary>
      /// DISPID 305 reports progress as a string, not as a number.
      /// </summary>
      [System.Runtime.InteropServices.DispIdAttribute(305)]
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      void PreProcessedSubtitleProgressEvent([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sProgress);
      
      /// <summary>
      /// DISPID 306 pairs a log message with an int state. The sink forwards both unchanged as a
      /// and b.
      /// </summary>
      [System.Runtime.InteropServices.DispIdAttribute(306)]
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      void AddLogEvent([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sLogMessage, int logState);
      
      /// <summary>
      /// DISPID 307 passes its payload as a single BStr whose parameter name marks it as JSON.
      /// Nothing here parses it.
      /// </summary>
      [System.Runtime.InteropServices.DispIdAttribute(307)]
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      void AddTimelineEvent([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sJson);

      /// <summary>
      /// DISPID 308 passes two ints, a line and an end marker, in that order.
      /// </summary>
      [System.Runtime.InteropServices.DispIdAttribute(308)]
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      void LineRangeMarkerChangedEvent(int line, int endmarker);
      
      /// <summary>
      /// DISPID 309 takes TrackID as int. A listener that handles only this one will not see events
      /// raised through 312.
      /// </summary>
      [System.Runtime.InteropServices.DispIdAttribute(309)]
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      void LoudnessStatusChangedEvent(int TrackID, int Status, int Percentage);
      
      /// <summary>
      /// DISPID 310 pairs a track id and language string with a double confidence value.
      /// </summary>
      [System.Runtime.InteropServices.DispIdAttribute(310)]
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      void LanguageDetectChangedEvent(int TrackID, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Language, double Confidence);
      
      /// <summary>
      /// DISPID 311 sends Percentage as long, unlike the int percentages in 309 and 312.
      /// </summary>
      [System.Runtime.InteropServices.DispIdAttribute(311)]
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      void MediaMatchEvent(int Status, long Percentage);

      /// <summary>
      /// DISPID 312 is a separate event from 309 with TrackID widened to ulong. Each has its own
      /// delegate field in the sink.
      /// </summary>
      [System.Runtime.InteropServices.DispIdAttribute(312)]
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      void LoudnessStatusChangedEventEx(ulong TrackID, int Status, int Percentage);
      
      /// <summary>
      /// DISPID 313 delivers a property list as one BStr string.
      /// </summary>
      [System.Runtime.InteropServices.DispIdAttribute(313)]
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      void FileDurationChangedEvent([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string PropertyListXML);
   }
   
   /// <summary>
   /// Sequential layout with Pack=4 places the fields in declared order. ComConversionLoss marks
   /// that rgsabound is only a raw pointer here, so the bounds array has to be read through that
   /// pointer.
   /// </summary>
   [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=4)]
   [System.Runtime.InteropServices.ComConversionLossAttribute()]
   public struct tagSAFEARRAY {
      
      /// <summary>
      /// The dimension count. It is also the number of tagSAFEARRAYBOUND entries that rgsabound
      /// points to.
      /// </summary>
      public ushort cDims;
      
      /// <summary>
      /// Feature flags as one 16-bit value. No code here reads them.
      /// </summary>
      public ushort fFeatures;
      
      /// <summary>
      /// The size in bytes of a single element. Element i of a one-dimensional array lies i times
      /// this many bytes past pvData.
      /// </summary>
      public uint cbElements;
      
      /// <summary>
      /// The lock count, copied straight from the native header.
      /// </summary>
      public uint cLocks;
      
      /// <summary>
      /// Points to the first element of the data block.
      /// </summary>
      public System.IntPtr pvData;
      
      /// <summary>
      /// Points to an array of cDims bounds structs. With two dimensions, it is two consecutive
      /// tagSAFEARRAYBOUND values.
      /// </summary>
      [System.Runtime.InteropServices.ComConversionLossAttribute()]
      public System.IntPtr rgsabound;
   }
   
   /// <summary>
   /// Pack=4 on two 4-byte fields gives an 8-byte struct with no padding.
   /// </summary>
   [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=4)]
   public struct tagSAFEARRAYBOUND {
      
      /// <summary>
      /// The number of elements in this dimension.
      /// </summary>
      public uint cElements;
      
      /// <summary>
      /// The lowest valid index. With cElements 5 and lLbound 1, the valid indices run from 1 to 5.
      /// </summary>
      public int lLbound;
   }
   
   [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
   [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
   public sealed partial class _DVideoPlayerEvents_SinkHelper : _DVideoPlayerEvents {
      
      /// <summary>
      /// Every sink method follows the same pattern. If its delegate field is null, the event is
      /// dropped without error. Otherwise the delegate runs on the calling thread with the
      /// arguments unchanged.
      /// </summary>
      public void TimecodeUpdateEvent(long a, string b, string c, int d, uint e, uint f, uint g, int h, int i, int j, long k) {
         if ((this.m_TimecodeUpdateEventDelegate != null)) {
            this.m_TimecodeUpdateEventDelegate(a, b, c, d, e, f, g, h, i, j, k);
         }
      }
      
      /// <summary>
      /// Forwards only the position.
      /// </summary>
      public void CueCompleteEvent(long a) {
         if ((this.m_CueCompleteEventDelegate != null)) {
            this.m_CueCompleteEventDelegate(a);
         }
      }
      
      /// <summary>
      /// Passes the status int through untouched.
      /// </summary>
      public void StatusChangedEvent(int a) {
         if ((this.m_StatusChangedEventDelegate != null)) {
            this.m_StatusChangedEventDelegate(a);
         }
      }
      
      /// <summary>
      /// Keeps the order frame index, timecode, mode, data.
      /// </summary>
      public void NameDropperChangedEvent(long a, string b, int c, string d) {
         if ((this.m_NameDropperChangedEventDelegate != null)) {
            this.m_NameDropperChangedEventDelegate(a, b, c, d);
         }
      }
      
      /// <summary>
      /// The subtitle string goes to the delegate as received.
      /// </summary>
      public void SubtitleReceivedEvent(string a) {
         if ((this.m_SubtitleReceivedEventDelegate != null)) {
            this.m_SubtitleReceivedEventDelegate(a);
         }
      }
      
      /// <summary>
      /// Forwards the progress string.
      /// </summary>
      public void PreProcessedSubtitleProgressEvent(string a) {
         if ((this.m_PreProcessedSubtitleProgressEventDelegate != null)) {
            this.m_PreProcessedSubtitleProgressEventDelegate(a);
         }
      }
      
      /// <summary>
      /// Message first, then state.
      /// </summary>
      public void AddLogEvent(string a, int b) {
         if ((this.m_AddLogEventDelegate != null)) {
            this.m_AddLogEventDelegate(a, b);
         }
      }
      
      /// <summary>
      /// The JSON string goes through without parsing.
      /// </summary>
      public void AddTimelineEvent(string a) {
         if ((this.m_AddTimelineEventDelegate != null)) {
            this.m_AddTimelineEventDelegate(a);
         }
      }
      
      /// <summary>
      /// a is the line, b the end marker.
      /// </summary>
      public void LineRangeMarkerChangedEvent(int a, int b) {
         if ((this.m_LineRangeMarkerChangedEventDelegate != null)) {
            this.m_LineRangeMarkerChangedEventDelegate(a, b);
         }
      }
      
      /// <summary>
      /// This int TrackID version and the ulong version at 179 call different delegate fields.
      /// </summary>
      public void LoudnessStatusChangedEvent(int a, int b, int c) {
         if ((this.m_LoudnessStatusChangedEventDelegate != null)) {
            this.m_LoudnessStatusChangedEventDelegate(a, b, c);
         }
      }
      
      /// <summary>
      /// The double confidence is passed through without scaling.
      /// </summary>
      public void LanguageDetectChangedEvent(int a, string b, double c) {
         if ((this.m_LanguageDetectChangedEventDelegate != null)) {
            this.m_LanguageDetectChangedEventDelegate(a, b, c);
         }
      }

      /// <summary>
      /// b is the long percentage.
      /// </summary>
      public void MediaMatchEvent(int a, long b) {
         if ((this.m_MediaMatchEventDelegate != null)) {
            this.m_MediaMatchEventDelegate(a, b);
         }
      }

      /// <summary>
      /// Forwards the ulong TrackID.
      /// </summary>
      public void LoudnessStatusChangedEventEx(ulong a, int b, int c) {
         if ((this.m_LoudnessStatusChangedEventExDelegate != null)) {
            this.m_LoudnessStatusChangedEventExDelegate(a, b, c);
         }
      }
      
      /// <summary>
      /// The XML string is forwarded as received.
      /// </summary>
      public void FileDurationChangedEvent(string a) {
         if ((this.m_FileDurationChangedEventDelegate != null)) {
            this.m_FileDurationChangedEventDelegate(a);
         }
      }
      
      /// <summary>
      /// Being internal, only code in this assembly can create the sink. The cookie starts at 0,
      /// and every delegate field starts null, so each incoming event is ignored until its delegate
      /// is assigned.
      /// </summary>
      internal _DVideoPlayerEvents_SinkHelper() {
         this.m_dwCookie = 0;
         this.m_TimecodeUpdateEventDelegate = null;
         this.m_CueCompleteEventDelegate = null;
         this.m_StatusChangedEventDelegate = null;
         this.m_NameDropperChangedEventDelegate = null;
         this.m_SubtitleReceivedEventDelegate = null;
         this.m_PreProcessedSubtitleProgressEventDelegate = null;
         this.m_AddLogEventDelegate = null;
         this.m_AddTimelineEventDelegate = null;
         this.m_LineRangeMarkerChangedEventDelegate = null;
         this.m_LoudnessStatusChangedEventDelegate = null;
         this.m_LanguageDetectChangedEventDelegate = null;
         this.m_MediaMatchEventDelegate = null;
         this.m_LoudnessStatusChangedEventExDelegate = null;
         this.m_FileDurationChangedEventDelegate = null;
      }
   }
}
