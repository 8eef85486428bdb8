/*
 * Exposes the hosted video player control's events and methods to .NET code through a Windows
 * Forms ActiveX host. Each event's handlers are kept in a delegate field of this class, and adding
 * or removing one goes through ChangeHandler, which updates that field without a lock. Each method
 * first checks that the `ocx` interface reference is set and throws InvalidActiveXStateException
 * if it is not. Otherwise it makes one call to the matching method on `ocx` and returns that
 * method's result unchanged. The wrapper adds no argument checks, defaults or conversions.
 */
namespace AxIrisVideoPlayerLib {
    
    
    public partial class AxVideoPlayer : System.Windows.Forms.AxHost {

        /// <summary>
        /// Handlers live in addTimelineEventHandler. Subscribing the same delegate twice stores it
        /// twice, and one unsubscribe removes only one copy, as with Delegate.Combine and
        /// Delegate.Remove.
        /// </summary>
        public event _DVideoPlayerEvents_AddTimelineEventEventHandler AddTimelineEvent {
            add { ChangeHandler(ref this.addTimelineEventHandler, value, true); }
            remove { ChangeHandler(ref this.addTimelineEventHandler, value, false); }
        }

        /// <summary>
        /// Same add/remove pattern, backed by lineRangeMarkerChangedEventHandler.
        /// </summary>
        public event _DVideoPlayerEvents_LineRangeMarkerChangedEventEventHandler LineRangeMarkerChangedEvent {
            add { ChangeHandler(ref this.lineRangeMarkerChangedEventHandler, value, true); }
            remove { ChangeHandler(ref this.lineRangeMarkerChangedEventHandler, value, false); }
        }

        /// <summary>
        /// Backed by loudnessStatusChangedEventHandler, which is a separate field from the one
        /// behind LoudnessStatusChangedEventEx. Subscribing to one of the two events does not
        /// subscribe to the other.
        /// </summary>
        public event _DVideoPlayerEvents_LoudnessStatusChangedEventEventHandler LoudnessStatusChangedEvent {
            add { ChangeHandler(ref this.loudnessStatusChangedEventHandler, value, true); }
            remove { ChangeHandler(ref this.loudnessStatusChangedEventHandler, value, false); }
        }

        /// <summary>
        /// Backed by languageDetectChangedEventHandler. Removing a handler that was never added
        /// leaves the list as it was.
        /// </summary>
        public event _DVideoPlayerEvents_LanguageDetectChangedEventEventHandler LanguageDetectChangedEvent {
            add { ChangeHandler(ref this.languageDetectChangedEventHandler, value, true); }
            remove { ChangeHandler(ref this.languageDetectChangedEventHandler, value, false); }
        }

        /// <summary>
        /// Backed by mediaMatchEventHandler.
        /// </summary>
        public event _DVideoPlayerEvents_MediaMatchEventEventHandler MediaMatchEvent {
            add { ChangeHandler(ref this.mediaMatchEventHandler, value, true); }
            remove { ChangeHandler(ref this.mediaMatchEventHandler, value, false); }
        }

        /// <summary>
        /// Uses its own delegate type and field, loudnessStatusChangedExEventHandler, so a handler
        /// written for LoudnessStatusChangedEvent cannot be attached here.
        /// </summary>
        public event _DVideoPlayerEvents_LoudnessStatusChangedEventExEventHandler LoudnessStatusChangedEventEx {
            add { ChangeHandler(ref this.loudnessStatusChangedExEventHandler, value, true); }
            remove { ChangeHandler(ref this.loudnessStatusChangedExEventHandler, value, false); }
        }

        /// <summary>
        /// Backed by fileDurationChangedEventHandler. When the last handler is removed, the field
        /// becomes null again.
        /// </summary>
        public event _DVideoPlayerEvents_FileDurationChangedEventEventHandler FileDurationChangedEvent {
            add { ChangeHandler(ref this.fileDurationChangedEventHandler, value, true); }
            remove { ChangeHandler(ref this.fileDurationChangedEventHandler, value, false); }
        }

        /// <summary>
        /// Adds or removes a delegate without a lock, using a compare-and-swap retry loop. Example:
        /// threads A and B both read null. A stores its delegate first, so B's CompareExchange
        /// returns A's delegate instead of null. B then loops, combines onto A's delegate and
        /// stores both. T is only constrained to class, so each cast goes through object. A T that
        /// is not a delegate type would fail with InvalidCastException at run time.
        /// </summary>
        private static void ChangeHandler<T>(ref T field, T value, bool add) where T : class {
            // Takes one snapshot of the field. Another thread may replace the field before the
            // exchange below, and the loop detects that.
            T current = field;
            T previous;
            do {
                previous = current;
                // Builds a new delegate and never changes the old one. Combine with a null
                // previous returns the value alone. Remove of the only handler returns null.
                // Remove of a delegate that is not in the list returns the list unchanged, and the
                // exchange still runs.
                System.Delegate changed = add
                    ? System.Delegate.Combine((System.Delegate)(object)previous, (System.Delegate)(object)value)
                    : System.Delegate.Remove((System.Delegate)(object)previous, (System.Delegate)(object)value);
                // Writes the new delegate only if the field still holds the snapshot.
                // CompareExchange always returns what the field held just before, and that value
                // becomes the next snapshot.
                current = System.Threading.Interlocked.CompareExchange(ref field, (T)(object)changed, previous);
            } while ((object)current != (object)previous);
        }

        /// <summary>
        /// Every method from here down follows one shape: check `ocx`, make one call, return the
        /// result. Here the two double times and three indices go to the control exactly as given,
        /// and nothing checks that startTime precedes endTime.
        /// </summary>
        public virtual int AddAudioSegment(int fileIndex, double startTime, double endTime, int segmentIndex, int sequenceIndex) {
            // `ocx` being null means no interface to the control is available. The exception
            // carries this method's name and the MethodInvoke kind, so the failure shows which
            // call was made at the wrong time.
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddAudioSegment", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The int result comes straight from the control. The wrapper treats no value as an
            // error, so callers must check it themselves.
            int retVal = this.ocx.AddAudioSegment(fileIndex, startTime, endTime, segmentIndex, sequenceIndex);
            return retVal;
        }
        
        /// <summary>
        /// Same signature and forwarding as AddAudioSegment, but it calls the control's
        /// AddSubtitleSegment entry point.
        /// </summary>
        public virtual int AddSubtitleSegment(int fileIndex, double startTime, double endTime, int segmentIndex, int sequenceIndex) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddSubtitleSegment", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.AddSubtitleSegment(fileIndex, startTime, endTime, segmentIndex, sequenceIndex);
            return retVal;
        }
        
        /// <summary>
        /// Position and size go through without checks. Zero or negative width and height reach the
        /// control unchanged.
        /// </summary>
        public virtual int SetSpectrascopeWindowSize(int x, int y, int width, int height) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetSpectrascopeWindowSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetSpectrascopeWindowSize(x, y, width, height);
            return retVal;
        }
        
        /// <summary>
        /// Takes no arguments. The result is the control's own status value.
        /// </summary>
        public virtual int UnloadFiles() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("UnloadFiles", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.UnloadFiles();
            return retVal;
        }
        
        /// <summary>
        /// Returns a uint rather than the int used by most methods here. This wrapper makes the one
        /// call and returns, and it does nothing further with the result. All four strings,
        /// including paramList, are passed as given, null included.
        /// </summary>
        public virtual uint SetFileNameAsync(string videoFileName, string audioFileName, string subtitleFileName, string paramList) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetFileNameAsync", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.SetFileNameAsync(videoFileName, audioFileName, subtitleFileName, paramList);
            return retVal;
        }
        
        /// <summary>
        /// `wait` is a plain int handed to the control. The wrapper does not turn it into a boolean
        /// or a timeout.
        /// </summary>
        public virtual uint CancelSetFileNameAsync(int wait) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CancelSetFileNameAsync", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.CancelSetFileNameAsync(wait);
            return retVal;
        }
        
        /// <summary>
        /// `bSuspend` is an int, not a bool. The caller supplies the exact integer the control
        /// should receive.
        /// </summary>
        public virtual int InitialiseHardware(int bSuspend) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("InitialiseHardware", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.InitialiseHardware(bSuspend);
            return retVal;
        }
        
        /// <summary>
        /// The string is passed by reference. The caller's string goes in, and whatever the control
        /// assigns comes back into the caller's variable. The wrapper does not compare bufSize with
        /// the string's length.
        /// </summary>
        public virtual int GetVideoTrackInfo(int track, int type, ref string pBuffer, int bufSize) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetVideoTrackInfo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetVideoTrackInfo(track, type, ref pBuffer, bufSize);
            return retVal;
        }
        
        /// <summary>
        /// Same by-reference buffer contract as GetVideoTrackInfo, for audio tracks.
        /// </summary>
        public virtual int GetAudioTrackInfo(int track, int type, ref string pBuffer, int bufSize) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetAudioTrackInfo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetAudioTrackInfo(track, type, ref pBuffer, bufSize);
            return retVal;
        }
        
        /// <summary>
        /// A single track index is forwarded. No range check is made against any track count.
        /// </summary>
        public virtual int SelectVideoTrack(int track) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SelectVideoTrack", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SelectVideoTrack(track);
            return retVal;
        }
        
        /// <summary>
        /// `enable` is an int, passed unchanged, alongside the track index.
        /// </summary>
        public virtual int SelectAudioTrack(int track, int enable) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SelectAudioTrack", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SelectAudioTrack(track, enable);
            return retVal;
        }
        
        /// <summary>
        /// Four arguments, three of them strings, are forwarded in order. Nothing here checks that
        /// the input or output file exists.
        /// </summary>
        public virtual int ExtractMxfEssence(string pFilename, int type, string pEncryptedKey, string pOutputFile) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ExtractMxfEssence", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.ExtractMxfEssence(pFilename, type, pEncryptedKey, pOutputFile);
            return retVal;
        }
        
        /// <summary>
        /// Both timecode strings and the int flag `bDropFrame` go to the control unparsed.
        /// </summary>
        public virtual int AddTimecodeTrack(string pTrackName, string pStartTimecode, int roundedTimebase, int bDropFrame) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddTimecodeTrack", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.AddTimecodeTrack(pTrackName, pStartTimecode, roundedTimebase, bDropFrame);
            return retVal;
        }
        
        /// <summary>
        /// Channel index plus three descriptive strings, forwarded positionally.
        /// </summary>
        public virtual int SetAudioChannelInfo(int channelIndex, string pName, string pDescription, string pLanguage) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioChannelInfo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetAudioChannelInfo(channelIndex, pName, pDescription, pLanguage);
            return retVal;
        }
        
        /// <summary>
        /// `count` and `pBuffer` are both by reference. The control can update the caller's count
        /// and string in one call.
        /// </summary>
        public virtual int GetCurrentAFD(ref int count, ref string pBuffer, int bufSize) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetCurrentAFD", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetCurrentAFD(ref count, ref pBuffer, bufSize);
            return retVal;
        }
        
        /// <summary>
        /// All nine doubles are by reference, so C# requires the caller to assign each variable
        /// before the call. The control's values come back through them. Only `type` and the status
        /// are plain values.
        /// </summary>
        public virtual int GetLoudnessLevels(int type, ref double pGlobal, ref double pMomentary, ref double pMaxMomentary, ref double pShortTerm, ref double pMaxShortTerm, ref double pRange, ref double pTruePeak, ref double pSamplePeak, ref double pIntegratedSpeechGating) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetLoudnessLevels", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetLoudnessLevels(type, ref pGlobal, ref pMomentary, ref pMaxMomentary, ref pShortTerm, ref pMaxShortTerm, ref pRange, ref pTruePeak, ref pSamplePeak, ref pIntegratedSpeechGating);
            return retVal;
        }
        
        /// <summary>
        /// Takes one channel index and returns two doubles through ref parameters.
        /// </summary>
        public virtual int GetLoudnessPeaks(int outputChannelIndex, ref double pTruePeaks, ref double pSamplePeaks) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetLoudnessPeaks", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetLoudnessPeaks(outputChannelIndex, ref pTruePeaks, ref pSamplePeaks);
            return retVal;
        }
        
        /// <summary>
        /// Three string/size pairs appear in the argument list, each size directly after its
        /// string. The call is purely positional, so swapping a size with a neighbouring int or
        /// double still compiles but sends the wrong value. Every ref variable must be assigned
        /// before the call.
        /// </summary>
        public virtual int GetLoudnessProfileInfo(int iProfileNumber, ref string pProfileName, int lProfileNameBufSize, ref int pShortTermWindow, ref int pMomentaryWindow, ref double pTargetLoudness, ref double pGating, ref string pLoudnessUnits, int lLoudnessUnitsBufSize, ref string pLoudnessRangeUnits, int lLoudnessRangeUnitsBufSize, ref int pbs17703FIR, ref double pTargetMax, ref double pTargetMin, ref double pTruePeakThreshold) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetLoudnessProfileInfo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetLoudnessProfileInfo(iProfileNumber, ref pProfileName, lProfileNameBufSize, ref pShortTermWindow, ref pMomentaryWindow, ref pTargetLoudness, ref pGating, ref pLoudnessUnits, lLoudnessUnitsBufSize, ref pLoudnessRangeUnits, lLoudnessRangeUnitsBufSize, ref pbs17703FIR, ref pTargetMax, ref pTargetMin, ref pTruePeakThreshold);
            return retVal;
        }
        
        /// <summary>
        /// The single int, named newVal here, is the only input.
        /// </summary>
        public virtual int ApplyLoudnessProfile(int newVal) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ApplyLoudnessProfile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.ApplyLoudnessProfile(newVal);
            return retVal;
        }
        
        /// <summary>
        /// Two buffer/size pairs. The rating pair comes first, then the CGMS pair, and both strings
        /// are by reference.
        /// </summary>
        public virtual int GetRatingAndCGMS(ref string pRatingBuffer, int ratingBufSize, ref string pCGMSBuffer, int cGMSBufSize) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetRatingAndCGMS", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetRatingAndCGMS(ref pRatingBuffer, ratingBufSize, ref pCGMSBuffer, cGMSBufSize);
            return retVal;
        }

        /// <summary>
        /// Returns a ulong, the same type that SetAudioMix, DeleteAudioTrack, ModifyAudioTrack,
        /// SetAudioNormalize, GetAudioTrackIndexFromID and SetAudioMixMasterGain take as uniqueID.
        /// </summary>
        public virtual ulong AddAudioTrack(string pTrackName, int channels) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddAudioTrack", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ulong retVal = this.ocx.AddAudioTrack(pTrackName, channels);
            return retVal;
        }
        
        /// <summary>
        /// Four values are forwarded: a ulong ID, two channel ints and a double gain. Nothing here
        /// limits the range of gain.
        /// </summary>
        public virtual int SetAudioMix(ulong uniqueID, int channel, int inputChannel, double gain) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioMix", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetAudioMix(uniqueID, channel, inputChannel, gain);
            return retVal;
        }
        
        /// <summary>
        /// Unlike SetAudioMix, this takes an output channel index rather than a ulong ID.
        /// </summary>
        public virtual int SetAudioGain(int outputChannel, double gain) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioGain", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetAudioGain(outputChannel, gain);
            return retVal;
        }
        
        /// <summary>
        /// Only the ulong ID is passed. This wrapper keeps no track list, so nothing here is
        /// updated after a delete.
        /// </summary>
        public virtual int DeleteAudioTrack(ulong uniqueID) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DeleteAudioTrack", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.DeleteAudioTrack(uniqueID);
            return retVal;
        }
        
        /// <summary>
        /// Forwards the ID, a new name and a channel count together in one call.
        /// </summary>
        public virtual int ModifyAudioTrack(ulong uniqueID, string pTrackName, int channels) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ModifyAudioTrack", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.ModifyAudioTrack(uniqueID, pTrackName, channels);
            return retVal;
        }
        
        /// <summary>
        /// `normalize` is an int forwarded as is.
        /// </summary>
        public virtual int SetAudioNormalize(ulong uniqueID, int channel, int normalize) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioNormalize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetAudioNormalize(uniqueID, channel, normalize);
            return retVal;
        }
        
        /// <summary>
        /// The five placement and opacity values are ints that are not clamped. Values outside 0 to
        /// 100 reach the control unchanged.
        /// </summary>
        public virtual int SetOverlayBitmap(string pFilename, int leftPercent, int topPercent, int widthPercent, int heightPercent, int opacityPercent) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetOverlayBitmap", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetOverlayBitmap(pFilename, leftPercent, topPercent, widthPercent, heightPercent, opacityPercent);
            return retVal;
        }
        
        /// <summary>
        /// Thirteen positional arguments. The two colours are uint values passed without reordering
        /// their bytes, and italic and underline are ints rather than bools.
        /// </summary>
        public virtual int SetOverlayText(string pText, int leftPercent, int topPercent, int widthPercent, int heightPercent, int alignment, uint textColorRGBA, string fontFaceName, int fontHeight, int weight, int italic, int underline, uint backGndColorRGBA) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetOverlayText", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetOverlayText(pText, leftPercent, topPercent, widthPercent, heightPercent, alignment, textColorRGBA, fontFaceName, fontHeight, weight, italic, underline, backGndColorRGBA);
            return retVal;
        }
        
        /// <summary>
        /// `bLogical` is an int that selects how the ID is mapped. It is passed through without
        /// interpretation.
        /// </summary>
        public virtual int GetAudioTrackIndexFromID(ulong uniqueID, int bLogical) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetAudioTrackIndexFromID", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetAudioTrackIndexFromID(uniqueID, bLogical);
            return retVal;
        }
        
        /// <summary>
        /// Three path strings are forwarded. No path is created or checked here.
        /// </summary>
        public virtual int PreProcessSubtitles(string pOutputFilename, string pOutputFolder, string pCacheFolder) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PreProcessSubtitles", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.PreProcessSubtitles(pOutputFilename, pOutputFolder, pCacheFolder);
            return retVal;
        }

        /// <summary>
        /// The channel-map string is passed as given, with no parsing.
        /// </summary>
        public virtual int SetLoudnessMonitorChannelMapInput(string pChannelMap) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetLoudnessMonitorChannelMapInput", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetLoudnessMonitorChannelMapInput(pChannelMap);
            return retVal;
        }
        
        /// <summary>
        /// Same as the input setter, but it calls the control's output channel-map method.
        /// </summary>
        public virtual int SetLoudnessMonitorChannelMapOutput(string pChannelMap) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetLoudnessMonitorChannelMapOutput", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetLoudnessMonitorChannelMapOutput(pChannelMap);
            return retVal;
        }
        
        /// <summary>
        /// Reads the map back through a by-reference string with a caller-supplied size.
        /// </summary>
        public virtual int GetLoudnessMonitorChannelMap(ref string pBuffer, int bufSize) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetLoudnessMonitorChannelMap", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetLoudnessMonitorChannelMap(ref pBuffer, bufSize);
            return retVal;
        }
        
        /// <summary>
        /// Takes no arguments and returns only the control's status.
        /// </summary>
        public virtual int ResetLoudnessMonitor() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ResetLoudnessMonitor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.ResetLoudnessMonitor();
            return retVal;
        }
        
        /// <summary>
        /// A single string parameter carries all the data. It is named pBuffer but is passed by
        /// value, unlike the ref buffers elsewhere.
        /// </summary>
        public virtual int SetHDREncodingParams(string pBuffer) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetHDREncodingParams", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetHDREncodingParams(pBuffer);
            return retVal;
        }
        
        /// <summary>
        /// Eight doubles in fixed order: red, green, blue and white point, each as an x then a y. A
        /// swapped pair still compiles.
        /// </summary>
        public virtual int SetHDROptionColorPrimaries(double redX, double redY, double greenX, double greenY, double blueX, double blueY, double whitePointX, double whitePointY) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetHDROptionColorPrimaries", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetHDROptionColorPrimaries(redX, redY, greenX, greenY, blueX, blueY, whitePointX, whitePointY);
            return retVal;
        }
        
        /// <summary>
        /// Four doubles in the order maxFALL, maxCLL, maxLuminance, minLuminance. Nothing checks
        /// that min is below max.
        /// </summary>
        public virtual int SetHDROptionMaxMins(double maxFALL, double maxCLL, double maxLuminance, double minLuminance) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetHDROptionMaxMins", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetHDROptionMaxMins(maxFALL, maxCLL, maxLuminance, minLuminance);
            return retVal;
        }

        /// <summary>
        /// Same by-reference buffer pattern as GetLoudnessMonitorChannelMap, on a different control
        /// method.
        /// </summary>
        public virtual int GetAudioWaveformLoudnessChannelMap(ref string pBuffer, int bufSize) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetAudioWaveformLoudnessChannelMap", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetAudioWaveformLoudnessChannelMap(ref pBuffer, bufSize);
            return retVal;
        }
        
        /// <summary>
        /// Applies one double gain to the ulong ID, with no per-channel argument, unlike
        /// SetAudioMix.
        /// </summary>
        public virtual int SetAudioMixMasterGain(ulong uniqueID, double gain) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioMixMasterGain", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetAudioMixMasterGain(uniqueID, gain);
            return retVal;
        }

        /// <summary>
        /// frameIndex and duration are 64-bit longs. They are followed by fifteen doubles in a
        /// fixed order, so a misplaced argument is not caught at compile time.
        /// </summary>
        public virtual int AddDolbyVisionParams(long frameIndex, long duration, double imageChar0, double imageChar1, double imageChar2, double tDBMin, double tDBAve, double tDBMax, double trim0, double trim1, double trim2, double trim3, double trim4, double trim5, double trim6, double trim7, double trim8) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddDolbyVisionParams", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.AddDolbyVisionParams(frameIndex, duration, imageChar0, imageChar1, imageChar2, tDBMin, tDBAve, tDBMax, trim0, trim1, trim2, trim3, trim4, trim5, trim6, trim7, trim8);
            return retVal;
        }
        
        /// <summary>
        /// Takes no arguments. It is the only method here whose name pairs with
        /// AddDolbyVisionParams.
        /// </summary>
        public virtual int ResetDolbyVisionParams() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ResetDolbyVisionParams", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.ResetDolbyVisionParams();
            return retVal;
        }
        
        /// <summary>
        /// Fourteen arguments: twelve doubles, then two strings. All are forwarded in declaration
        /// order.
        /// </summary>
        public virtual int SetDolbyVisionVideoColorEncoding(double brightnessMin, double brightnessMax, double redX, double redY, double greenX, double greenY, double blueX, double blueY, double whiteX, double whiteY, double maxFALL, double maxCLL, string encoding, string signalRange) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetDolbyVisionVideoColorEncoding", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetDolbyVisionVideoColorEncoding(brightnessMin, brightnessMax, redX, redY, greenX, greenY, blueX, blueY, whiteX, whiteY, maxFALL, maxCLL, encoding, signalRange);
            return retVal;
        }
        
        /// <summary>
        /// This signature matches SetDolbyVisionTargetDisplay exactly, so calling the wrong one of
        /// the two still compiles.
        /// </summary>
        public virtual int SetDolbyVisionMasteringDisplay(double brightnessMin, double brightnessMax, double redX, double redY, double greenX, double greenY, double blueX, double blueY, double whiteX, double whiteY, string encoding, string signalRange, string name, double diagonalInches, string appType, int iD) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetDolbyVisionMasteringDisplay", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetDolbyVisionMasteringDisplay(brightnessMin, brightnessMax, redX, redY, greenX, greenY, blueX, blueY, whiteX, whiteY, encoding, signalRange, name, diagonalInches, appType, iD);
            return retVal;
        }
        
        /// <summary>
        /// Same sixteen-argument layout as SetDolbyVisionMasteringDisplay, but it calls the
        /// control's target-display method.
        /// </summary>
        public virtual int SetDolbyVisionTargetDisplay(double brightnessMin, double brightnessMax, double redX, double redY, double greenX, double greenY, double blueX, double blueY, double whiteX, double whiteY, string encoding, string signalRange, string name, double diagonalInches, string appType, int iD) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetDolbyVisionTargetDisplay", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetDolbyVisionTargetDisplay(brightnessMin, brightnessMax, redX, redY, greenX, greenY, blueX, blueY, whiteX, whiteY, encoding, signalRange, name, diagonalInches, appType, iD);
            return retVal;
        }
    }
}
