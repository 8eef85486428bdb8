/*
 * Exposes the video player ActiveX control to Windows Forms code. Each public method first checks
 * that the control's COM interface in ocx has been obtained, then forwards its arguments unchanged
 * to the same-named member of that interface and returns the control's result as is.
 * AttachInterfaces fills ocx from the hosted control, CreateSink hooks the control's event
 * interface to a multicaster, and DetachSink undoes that hookup. Until ocx is set, every
 * forwarding method throws InvalidActiveXStateException. None of them checks, retries or
 * translates the control's return codes.
 */
namespace AxIrisVideoPlayerLib
{
    public partial class AxVideoPlayer : System.Windows.Forms.AxHost
    {
        /// <summary>
        /// Virtual, like every forwarding method here, so a subclass can act before or after a call
        /// reaches the control. pRetTrimString is passed by ref, so it goes in with the caller's
        /// string and the caller's variable holds the control's string afterwards.
        /// retTrimStringSize is passed alongside it untouched.
        /// </summary>
        public virtual int AddDolbyVisionParamsString(long frameIndex, long duration, double imageChar0, double imageChar1, double imageChar2, string trimStrings, ref string pRetTrimString, int retTrimStringSize)
        {
            // ocx stays null until AttachInterfaces has cast the hosted control. It also stays
            // null if that cast failed, because AttachInterfaces swallows the exception. This
            // check turns either case into a descriptive exception rather than a
            // NullReferenceException on the next line.
            if ((this.ocx == null))
            {
                // The exception carries the member name and MethodInvoke, so its message names the
                // failing call as a method invocation rather than a property get or set. The same
                // pattern, each with its own literal name string, opens every method below, so
                // that string has to be changed along with any rename.
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddDolbyVisionParamsString", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // All eight arguments go through in declaration order with no range check. frameIndex
            // and duration are long, so values beyond int range reach the control intact.
            // Exceptions thrown by the control reach the caller, because nothing here catches
            // them.
            int retVal = this.ocx.AddDolbyVisionParamsString(frameIndex, duration, imageChar0, imageChar1, imageChar2, trimStrings, ref pRetTrimString, retTrimStringSize);
            return retVal;
        }

        /// <summary>
        /// listenPort is an int forwarded unchecked, so this wrapper does not ensure it lies in the
        /// 0 to 65535 port range. The int result is returned without interpretation.
        /// </summary>
        public virtual int EnableSocketData(int listenPort)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("EnableSocketData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.EnableSocketData(listenPort);
            return retVal;
        }

        /// <summary>
        /// Takes no arguments, so only the null check stands between the caller and the control.
        /// This class keeps no record of whether EnableSocketData was called first.
        /// </summary>
        public virtual int DisableSocketData()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DisableSocketData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.DisableSocketData();
            return retVal;
        }

        /// <summary>
        /// channels is a ulong, so no negative value can be passed, and all 64 bits are forwarded
        /// unchanged.
        /// </summary>
        public virtual int ResetAudioMeterPeaks(ulong channels)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ResetAudioMeterPeaks", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.ResetAudioMeterPeaks(channels);
            return retVal;
        }

        /// <summary>
        /// start and channels are forwarded without any check on sign or size.
        /// </summary>
        public virtual int SetAudioMeterDisplayCount(int start, int channels)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioMeterDisplayCount", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetAudioMeterDisplayCount(start, channels);
            return retVal;
        }

        /// <summary>
        /// Forwards a position as well as a size, in x, y, width, height order. The
        /// SetSocket...WindowSize methods further down take only width and height.
        /// </summary>
        public virtual int SetAudioMeterWindowSize(int x, int y, int width, int height)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioMeterWindowSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetAudioMeterWindowSize(x, y, width, height);
            return retVal;
        }

        /// <summary>
        /// pBuffer is ref: the caller's string goes in and the control's string comes back in the
        /// same variable. bufSize is only forwarded, and nothing here compares it with pBuffer's
        /// length. For example, a caller passing a 256-character pBuffer with bufSize 256 gets back
        /// whatever string the control supplies, plus the control's int result.
        /// </summary>
        public virtual int GetDDPEvolutionStatus(int trackIndex, ref string pBuffer, int bufSize)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetDDPEvolutionStatus", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetDDPEvolutionStatus(trackIndex, ref pBuffer, bufSize);
            return retVal;
        }

        /// <summary>
        /// Same shape as GetDDPEvolutionStatus: track index in, string back through ref pBuffer,
        /// bufSize forwarded unchecked. Only the control member reached differs.
        /// </summary>
        public virtual int GetDDPMetadata(int trackIndex, ref string pBuffer, int bufSize)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetDDPMetadata", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetDDPMetadata(trackIndex, ref pBuffer, bufSize);
            return retVal;
        }

        /// <summary>
        /// Follows the same ref-buffer pattern as the getters above. The result string replaces the
        /// caller's pBuffer only after the control returns.
        /// </summary>
        public virtual int GetAtmosMetadata(int trackIndex, ref string pBuffer, int bufSize)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetAtmosMetadata", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetAtmosMetadata(trackIndex, ref pBuffer, bufSize);
            return retVal;
        }

        /// <summary>
        /// Another ref-buffer getter keyed by an int track index. A negative trackIndex is not
        /// rejected here.
        /// </summary>
        public virtual int GetDolbyEMetadata(int trackIndex, ref string pBuffer, int bufSize)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetDolbyEMetadata", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetDolbyEMetadata(trackIndex, ref pBuffer, bufSize);
            return retVal;
        }

        /// <summary>
        /// Takes width and height only, with no position. The five SetSocket...WindowSize methods
        /// that follow share this shape and differ only in the control member they reach.
        /// </summary>
        public virtual int SetSocketAudioMeterWindowSize(int width, int height)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetSocketAudioMeterWindowSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetSocketAudioMeterWindowSize(width, height);
            return retVal;
        }

        public virtual int SetSocketAudioWaveformWindowSize(int width, int height)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetSocketAudioWaveformWindowSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetSocketAudioWaveformWindowSize(width, height);
            return retVal;
        }

        public virtual int SetSocketAudioPhaseWindowSize(int width, int height)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetSocketAudioPhaseWindowSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetSocketAudioPhaseWindowSize(width, height);
            return retVal;
        }

        public virtual int SetSocketVectorScopeWindowSize(int width, int height)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetSocketVectorScopeWindowSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetSocketVectorScopeWindowSize(width, height);
            return retVal;
        }

        public virtual int SetSocketWaveformWindowSize(int width, int height)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetSocketWaveformWindowSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetSocketWaveformWindowSize(width, height);
            return retVal;
        }

        public virtual int SetSocketSpectrascopeWindowSize(int width, int height)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetSocketSpectrascopeWindowSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetSocketSpectrascopeWindowSize(width, height);
            return retVal;
        }

        /// <summary>
        /// All four values are ints forwarded in order. None is checked or converted here, so the
        /// names matter only for keeping call sites in the right order.
        /// </summary>
        public virtual int SetDolbyVisionStreamParams(int outputMode, int bHDMI, int bFullRange, int dMVersion)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetDolbyVisionStreamParams", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetDolbyVisionStreamParams(outputMode, bHDMI, bFullRange, dMVersion);
            return retVal;
        }

        /// <summary>
        /// Uses the same ref pBuffer and bufSize pattern as GetAtmosMetadata, reaching a separate
        /// control member.
        /// </summary>
        public virtual int GetAtmosMasterMetadata(int trackIndex, ref string pBuffer, int bufSize)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetAtmosMasterMetadata", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetAtmosMasterMetadata(trackIndex, ref pBuffer, bufSize);
            return retVal;
        }

        /// <summary>
        /// Forwards noUI and mediaMatchMode. Nothing in this class records whether this has run,
        /// and no other method waits for it.
        /// </summary>
        public virtual int InitialiseControl(int noUI, int mediaMatchMode)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("InitialiseControl", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.InitialiseControl(noUI, mediaMatchMode);
            return retVal;
        }

        /// <summary>
        /// Identifies the track by a ulong uniqueID rather than an index. GetAudioTrackIDFromIndex
        /// further down returns a ulong of this type from a track index. The string result comes
        /// back through ref pBuffer.
        /// </summary>
        public virtual int GetAudioWaveformLoudnessLevels(ulong uniqueID, ref string pBuffer, int bufSize, int bOutput)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetAudioWaveformLoudnessLevels", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetAudioWaveformLoudnessLevels(uniqueID, ref pBuffer, bufSize, bOutput);
            return retVal;
        }

        /// <summary>
        /// pLayout is passed by value, so unlike the buffer getters nothing comes back through it.
        /// Only the int result reports the outcome.
        /// </summary>
        public virtual int SetAudioTrackSpeakerLayout(ulong uniqueID, string pLayout)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioTrackSpeakerLayout", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetAudioTrackSpeakerLayout(uniqueID, pLayout);
            return retVal;
        }

        /// <summary>
        /// uniqueIDorIndex is a single ulong forwarded unchanged. This wrapper does nothing to tell
        /// apart the forms the name mentions.
        /// </summary>
        public virtual int SetAudioLoudnessMonitorTrack(ulong uniqueIDorIndex, int bOutput)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioLoudnessMonitorTrack", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetAudioLoudnessMonitorTrack(uniqueIDorIndex, bOutput);
            return retVal;
        }

        /// <summary>
        /// speakerConfig and pProfileName go straight through. This class does not check the
        /// profile name for null or against any list.
        /// </summary>
        public virtual int SetAudioLoudnessParamsForSpeakerConfig(int speakerConfig, string pProfileName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioLoudnessParamsForSpeakerConfig", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetAudioLoudnessParamsForSpeakerConfig(speakerConfig, pProfileName);
            return retVal;
        }

        /// <summary>
        /// pJson is ref, with bufSize forwarded next to it, in the same in-and-out string pattern
        /// as the other getters. bOutput and bLogical follow as plain ints in declaration order.
        /// </summary>
        public virtual int GetAudioTrackLoudnessParams(ulong uniqueID, ref string pJson, int bufSize, int bOutput, int bLogical)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetAudioTrackLoudnessParams", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetAudioTrackLoudnessParams(uniqueID, ref pJson, bufSize, bOutput, bLogical);
            return retVal;
        }

        /// <summary>
        /// Seven arguments in one call: three strings by value and pBuffer by ref, which returns
        /// the control's string in the caller's variable. GetExportStatus and CancelExport are
        /// separate calls, and this class keeps no state linking them to an export.
        /// </summary>
        public virtual int ExportAs(int width, int height, string pPath, string pProfileName, string pOutputFilename, ref string pBuffer, int bufSize)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ExportAs", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.ExportAs(width, height, pPath, pProfileName, pOutputFilename, ref pBuffer, bufSize);
            return retVal;
        }

        /// <summary>
        /// Takes no arguments and returns the control's int as is. Nothing here caches it, so each
        /// call asks the control again.
        /// </summary>
        public virtual int GetExportStatus()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetExportStatus", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetExportStatus();
            return retVal;
        }

        /// <summary>
        /// Forwards straight to the control, whether or not ExportAs was called. This class tracks
        /// no export in progress.
        /// </summary>
        public virtual int CancelExport()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CancelExport", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.CancelExport();
            return retVal;
        }

        /// <summary>
        /// action is an int whose values this wrapper neither defines nor checks.
        /// </summary>
        public virtual int SetAudioWaveformZoom(int action)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioWaveformZoom", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetAudioWaveformZoom(action);
            return retVal;
        }

        /// <summary>
        /// Three values come back through ref ints. minRange, maxRange and pageSize are each sent
        /// with the caller's value and read back after the call, so callers must pass variables,
        /// not constants. The int return is separate from them.
        /// </summary>
        public virtual int GetAudioWaveformScrollInfo(int bar, ref int minRange, ref int maxRange, ref int pageSize)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetAudioWaveformScrollInfo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetAudioWaveformScrollInfo(bar, ref minRange, ref maxRange, ref pageSize);
            return retVal;
        }

        /// <summary>
        /// This is an outgoing method call into the control, not an event raised by it. The caller
        /// supplies action, x and y, and gets the control's int back.
        /// </summary>
        public virtual int OnAudioWaveformClicked(int action, int x, int y)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("OnAudioWaveformClicked", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.OnAudioWaveformClicked(action, x, y);
            return retVal;
        }

        /// <summary>
        /// Six settings in one call. confidenceThreshold is the only double and goes through at
        /// full precision. The percent and count values are ints with no range check here, so a
        /// startOffsetPercent of 150 reaches the control unchanged.
        /// </summary>
        public virtual int SetLanguageDetectParams(int startOffsetPercent, string pModelName, double confidenceThreshold, int maxInstances, int maxDurationSec, int cpuThreadPercent)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetLanguageDetectParams", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetLanguageDetectParams(startOffsetPercent, pModelName, confidenceThreshold, maxInstances, maxDurationSec, cpuThreadPercent);
            return retVal;
        }

        /// <summary>
        /// Forwards index, speakerConfig and startChannel in that order.
        /// SetAudioLoudnessInputSpeakerConfig below has the same three ints and the same order, and
        /// both compile with swapped arguments, so call sites must keep the order.
        /// </summary>
        public virtual int SetAudioLoudnessOutputSpeakerConfig(int index, int speakerConfig, int startChannel)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioLoudnessOutputSpeakerConfig", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetAudioLoudnessOutputSpeakerConfig(index, speakerConfig, startChannel);
            return retVal;
        }

        /// <summary>
        /// Returns ulong rather than the int most methods here return, so the control's value
        /// passes through without narrowing. bLogical is an int that goes in after the index.
        /// </summary>
        public virtual ulong GetAudioTrackIDFromIndex(int trackIndex, int bLogical)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetAudioTrackIDFromIndex", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ulong retVal = this.ocx.GetAudioTrackIDFromIndex(trackIndex, bLogical);
            return retVal;
        }

        /// <summary>
        /// Keyed by a ulong uniqueID like GetAudioWaveformLoudnessLevels, with the text coming back
        /// through ref pBuffer.
        /// </summary>
        public virtual int GetAudioTrackLoudnessLevels(ulong uniqueID, ref string pBuffer, int bufSize)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetAudioTrackLoudnessLevels", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetAudioTrackLoudnessLevels(uniqueID, ref pBuffer, bufSize);
            return retVal;
        }

        /// <summary>
        /// cx and cy are forwarded as ints with no check that they are positive.
        /// </summary>
        public virtual int SetMediaMatchGridSize(int cx, int cy)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetMediaMatchGridSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetMediaMatchGridSize(cx, cy);
            return retVal;
        }

        /// <summary>
        /// Both output file names are passed by value. This wrapper does not open, create or
        /// validate them.
        /// </summary>
        public virtual int StartMediaMatchAnalysis(int bRealTime, string pOutFileName1, string pOutFileName2)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("StartMediaMatchAnalysis", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.StartMediaMatchAnalysis(bRealTime, pOutFileName1, pOutFileName2);
            return retVal;
        }

        /// <summary>
        /// Takes no arguments and is forwarded even if no analysis was started. This class keeps no
        /// record of one.
        /// </summary>
        public virtual int CancelMediaMatchAnalysis()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CancelMediaMatchAnalysis", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.CancelMediaMatchAnalysis();
            return retVal;
        }

        /// <summary>
        /// Goes the other way from GetAudioTrackIDFromIndex: it takes a ulong ID and returns the
        /// control's int.
        /// </summary>
        public virtual int GetSelectedAudioTrackIndexFromID(ulong uniqueID)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetSelectedAudioTrackIndexFromID", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetSelectedAudioTrackIndexFromID(uniqueID);
            return retVal;
        }

        public virtual int SetAudioLoudnessInputSpeakerConfig(int index, int speakerConfig, int startChannel)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioLoudnessInputSpeakerConfig", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetAudioLoudnessInputSpeakerConfig(index, speakerConfig, startChannel);
            return retVal;
        }

        /// <summary>
        /// Returns uint, passed through unchanged. CancelLoadStreamAsync is the companion call, and
        /// this class tracks no pending load between them.
        /// </summary>
        public virtual uint LoadStreamAsync(string pURL, string pAppName, string pParams)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LoadStreamAsync", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.LoadStreamAsync(pURL, pAppName, pParams);
            return retVal;
        }

        /// <summary>
        /// Forwarded regardless of whether LoadStreamAsync was called. The int result comes
        /// straight from the control.
        /// </summary>
        public virtual int CancelLoadStreamAsync()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CancelLoadStreamAsync", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.CancelLoadStreamAsync();
            return retVal;
        }

        /// <summary>
        /// The only void forwarder in this class, so no status value reaches the caller. A problem
        /// surfaces only if an exception is thrown.
        /// </summary>
        public virtual void AboutBox()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AboutBox", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.AboutBox();
        }

        /// <summary>
        /// Play, Pause and Stop return uint rather than int, so a caller comparing against a signed
        /// code must cast. None checks the current playback state before forwarding.
        /// </summary>
        public virtual uint Play()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Play", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.Play();
            return retVal;
        }

        public virtual uint Pause()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Pause", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.Pause();
            return retVal;
        }

        public virtual uint Stop()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Stop", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.Stop();
            return retVal;
        }

        /// <summary>
        /// Four strings passed by value. This wrapper checks none of them for null or for existence
        /// on disk.
        /// </summary>
        public virtual uint SetFileName(string videoFileName, string audioFileName, string subtitleFileName, string paramList)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetFileName", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.SetFileName(videoFileName, audioFileName, subtitleFileName, paramList);
            return retVal;
        }

        /// <summary>
        /// channel goes in as an int, and the explicit cast converts the control's result to double
        /// before it is returned.
        /// </summary>
        public virtual double GetAudioLevelDB(int channel)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetAudioLevelDB", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            double retVal = ((double)(this.ocx.GetAudioLevelDB(channel)));
            return retVal;
        }

        /// <summary>
        /// Timecode parts are shorts: 01:02:03:04 is sent as nHH 1, nMM 2, nSS 3, nFF 4. No check
        /// limits minutes or seconds to 0-59, so 75 for nMM goes through as is. The long result is
        /// passed back without narrowing.
        /// </summary>
        public virtual long SearchTC(short nHH, short nMM, short nSS, short nFF, short nMode, int bExtendedFrameCount)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SearchTC", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            long retVal = this.ocx.SearchTC(nHH, nMM, nSS, nFF, nMode, bExtendedFrameCount);
            return retVal;
        }

        /// <summary>
        /// Forwarded even if no SearchTC is running, and the uint result is returned unchanged.
        /// </summary>
        public virtual uint SearchTCAbort()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SearchTCAbort", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.SearchTCAbort();
            return retVal;
        }

        /// <summary>
        /// frames is a signed int, so negative counts reach the control unchanged.
        /// </summary>
        public virtual int JogFrames(int frames)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("JogFrames", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.JogFrames(frames);
            return retVal;
        }

        /// <summary>
        /// Takes the same four short timecode parts as SearchTC, but the mode argument here is an
        /// int dropFrameMode rather than a short.
        /// </summary>
        public virtual uint SetControlTC(short nHH, short nMM, short nSS, short nFF, int dropFrameMode, int bExtendedFrameCount)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetControlTC", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.SetControlTC(nHH, nMM, nSS, nFF, dropFrameMode, bExtendedFrameCount);
            return retVal;
        }

        /// <summary>
        /// pBuffer is a ref object, so the caller's object goes in and the object the control
        /// supplies replaces it. buflen is forwarded separately and not compared with the buffer.
        /// frameIndex is long.
        /// </summary>
        public virtual uint GetThumbnail(int fileIndex, long frameIndex, int width, int height, ref object pBuffer, int buflen)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetThumbnail", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.GetThumbnail(fileIndex, frameIndex, width, height, ref pBuffer, buflen);
            return retVal;
        }

        /// <summary>
        /// pBuffer here is a ref IrisVideoPlayerLib.tagSAFEARRAY struct, passed by reference so
        /// changes made by the control are visible to the caller. buflen goes alongside it
        /// unchecked.
        /// </summary>
        public virtual uint GetAudioData(int fileIndex, long frameIndex, int channel, ref IrisVideoPlayerLib.tagSAFEARRAY pBuffer, int buflen)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetAudioData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.GetAudioData(fileIndex, frameIndex, channel, ref pBuffer, buflen);
            return retVal;
        }

        /// <summary>
        /// Output channel comes first, then input. Both are int, so swapped arguments still compile
        /// and call sites must keep this order.
        /// </summary>
        public virtual uint SetAudioRouting(int outputChannel, int inputChannel)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioRouting", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.SetAudioRouting(outputChannel, inputChannel);
            return retVal;
        }

        /// <summary>
        /// track and frameIndex go in first. The control's text then comes back through ref
        /// pBuffer, with bufSize and bExtendedFrameCount forwarded unchanged.
        /// </summary>
        public virtual uint GetTimeCodeString(int track, long frameIndex, ref string pBuffer, int bufSize, int bExtendedFrameCount)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetTimeCodeString", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.GetTimeCodeString(track, frameIndex, ref pBuffer, bufSize, bExtendedFrameCount);
            return retVal;
        }

        /// <summary>
        /// The three key strings go straight to the control. This class neither stores nor inspects
        /// them.
        /// </summary>
        public virtual uint SetDCPDecryptionKey(string videoKey, string audioKey, string subtitleKey)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetDCPDecryptionKey", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.SetDCPDecryptionKey(videoKey, audioKey, subtitleKey);
            return retVal;
        }

        /// <summary>
        /// All four values come back through ref ints in x, y, width, height order, and the uint
        /// result is separate from them.
        /// </summary>
        public virtual uint GetActivePicturePosition(ref int x, ref int y, ref int width, ref int height)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetActivePicturePosition", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.GetActivePicturePosition(ref x, ref y, ref width, ref height);
            return retVal;
        }

        /// <summary>
        /// Like SetAudioMeterWindowSize, this passes a position and a size, reaching a different
        /// control member.
        /// </summary>
        public virtual int SetWaveformWindowSize(int x, int y, int width, int height)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetWaveformWindowSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetWaveformWindowSize(x, y, width, height);
            return retVal;
        }

        /// <summary>
        /// Same four-int position-and-size shape. No check that width or height is positive.
        /// </summary>
        public virtual int SetVectorScopeWindowSize(int x, int y, int width, int height)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetVectorScopeWindowSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetVectorScopeWindowSize(x, y, width, height);
            return retVal;
        }

        /// <summary>
        /// track and type are ints forwarded in order. The result text comes back through ref
        /// pBuffer.
        /// </summary>
        public virtual int GetTimeCodeTrackInfo(int track, int type, ref string pBuffer, int bufSize)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetTimeCodeTrackInfo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetTimeCodeTrackInfo(track, type, ref pBuffer, bufSize);
            return retVal;
        }

        /// <summary>
        /// SelectSubtitleTrack and DeleteSubtitleTrack take a track name, and AddSubtitleTrack
        /// takes a file name. This class keeps no list of tracks between these calls.
        /// </summary>
        public virtual int SelectSubtitleTrack(string trackName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SelectSubtitleTrack", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SelectSubtitleTrack(trackName);
            return retVal;
        }

        public virtual int AddSubtitleTrack(string aSTFileName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddSubtitleTrack", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.AddSubtitleTrack(aSTFileName);
            return retVal;
        }

        public virtual int DeleteSubtitleTrack(string trackName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DeleteSubtitleTrack", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.DeleteSubtitleTrack(trackName);
            return retVal;
        }

        /// <summary>
        /// Position and size in x, y, width, height order, forwarded unchanged.
        /// </summary>
        public virtual int SetAudioPhaseWindowSize(int x, int y, int width, int height)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioPhaseWindowSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetAudioPhaseWindowSize(x, y, width, height);
            return retVal;
        }

        /// <summary>
        /// index, left and right are three ints forwarded in order. Nothing checks that left
        /// differs from right.
        /// </summary>
        public virtual int SetAudioPhasePair(int index, int left, int right)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioPhasePair", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetAudioPhasePair(index, left, right);
            return retVal;
        }

        /// <summary>
        /// The colour parts are bytes, so the type limits each to 0-255. An int literal such as 300
        /// is rejected at compile time rather than here.
        /// </summary>
        public virtual int SetAudioPhaseColor(int index, byte red, byte green, byte blue)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioPhaseColor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetAudioPhaseColor(index, red, green, blue);
            return retVal;
        }

        /// <summary>
        /// Another position-and-size forwarder with the same unchecked four ints.
        /// </summary>
        public virtual int SetAudioWaveformWindowSize(int x, int y, int width, int height)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioWaveformWindowSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetAudioWaveformWindowSize(x, y, width, height);
            return retVal;
        }

        /// <summary>
        /// pPath is ref, so the control's string replaces the caller's. bufSize and mode are
        /// forwarded unchanged.
        /// </summary>
        public virtual uint GetScreenBitmap(ref string pPath, int bufSize, int mode)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetScreenBitmap", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.GetScreenBitmap(ref pPath, bufSize, mode);
            return retVal;
        }

        /// <summary>
        /// wait and loadMode are ints forwarded unchanged, so whether the call blocks depends on
        /// the control. CancelLoadAudioWaveformData is the paired call.
        /// </summary>
        public virtual uint LoadAudioWaveformData(int wait, int loadMode)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LoadAudioWaveformData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.LoadAudioWaveformData(wait, loadMode);
            return retVal;
        }

        /// <summary>
        /// Forwarded whether or not a load is in progress. This class tracks none.
        /// </summary>
        public virtual uint CancelLoadAudioWaveformData()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CancelLoadAudioWaveformData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            uint retVal = this.ocx.CancelLoadAudioWaveformData();
            return retVal;
        }

        /// <summary>
        /// type and pNameBuf are both ref, so one call returns a number and a string. nameBufSize
        /// is forwarded next to the string.
        /// </summary>
        public virtual int GetSubtitleTrackInfo(int track, ref int type, ref string pNameBuf, int nameBufSize)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetSubtitleTrackInfo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetSubtitleTrackInfo(track, ref type, ref pNameBuf, nameBufSize);
            return retVal;
        }

        /// <summary>
        /// This class holds no segment state of its own. ClearSegments and AddVideoSegment each go
        /// straight to the control.
        /// </summary>
        public virtual int ClearSegments()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ClearSegments", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.ClearSegments();
            return retVal;
        }

        /// <summary>
        /// startTime and endTime are doubles and are not checked for order, so an endTime below
        /// startTime reaches the control unchanged.
        /// </summary>
        public virtual int AddVideoSegment(int fileIndex, double startTime, double endTime, int segmentIndex, int sequenceIndex)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddVideoSegment", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.AddVideoSegment(fileIndex, startTime, endTime, segmentIndex, sequenceIndex);
            return retVal;
        }

        /// <summary>
        /// The cookie below connects to this.ocx, so this depends on AttachInterfaces having set
        /// ocx first.
        /// </summary>
        protected override void CreateSink()
        {
            // Any failure here is swallowed. The control stays usable for method calls but
            // delivers no events, and cookie is not assigned by this call.
            try
            {
                // The multicaster is created first and handed this instance, which gives it access
                // to internal members such as RaiseOnTimecodeUpdateEvent.
                this.eventMulticaster = new AxVideoPlayerEventMulticaster(this);
                // ConnectionPointCookie subscribes the multicaster to the control's
                // _DVideoPlayerEvents connection point. Keeping it in a field lets DetachSink
                // disconnect it later.
                this.cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(IrisVideoPlayerLib._DVideoPlayerEvents));
            }
            catch (System.Exception )
            {
            }
        }

        /// <summary>
        /// Disconnect releases the connection that CreateSink made through the stored cookie.
        /// </summary>
        protected override void DetachSink()
        {
            // If CreateSink failed, cookie may be null. The resulting exception is swallowed like
            // any other, so this method does not throw during teardown.
            try
            {
                this.cookie.Disconnect();
            }
            catch (System.Exception )
            {
            }
        }

        /// <summary>
        /// Gets the control's COM object from GetOcx and casts it to the _DVideoPlayer interface,
        /// which every forwarding method above calls through.
        /// </summary>
        protected override void AttachInterfaces()
        {
            // A failed GetOcx or cast is swallowed and ocx is left as it was. If it is null, each
            // forwarding method then throws InvalidActiveXStateException.
            try
            {
                this.ocx = ((IrisVideoPlayerLib._DVideoPlayer)(this.GetOcx()));
            }
            catch (System.Exception )
            {
            }
        }

        /// <summary>
        /// Invokes timecodeUpdateEventHandler with the given sender and arguments unchanged.
        /// Because the method is internal, code outside this assembly cannot raise the event
        /// through it.
        /// </summary>
        internal void RaiseOnTimecodeUpdateEvent(object sender, _DVideoPlayerEvents_TimecodeUpdateEventEvent e)
        {
            // Skips the call when no handler is subscribed, so raising the event with no listeners
            // does nothing.
            if ((this.timecodeUpdateEventHandler != null))
            {
                this.timecodeUpdateEventHandler(sender, e);
            }
        }
    }
}
