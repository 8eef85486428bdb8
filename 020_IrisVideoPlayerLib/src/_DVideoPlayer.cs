/*
 * Declares the late-bound dispatch interface that managed code uses to drive a COM video player
 * control. It covers loading media, transport and timecode search, audio routing and loudness,
 * subtitle and timecode tracks, HDR metadata, overlays, export and analysis. Every call goes
 * through IDispatch by the DispId on each member, so the ids, not the member names or their order,
 * must match the control's type library. PreserveSig is set on every member, and callers see the
 * declared return types as results. Strings cross as BSTRs, and a ref string comes back as
 * whatever BSTR the control leaves, with its size passed as a separate argument.
 */
using System.Runtime.InteropServices;

namespace IrisVideoPlayerLib
{
    [ComImport, 
    TypeLibType(TypeLibTypeFlags.FDispatchable), 
    Guid("3C090707-30E0-4440-BD1F-BE22C836EDDD"), 
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public partial interface _DVideoPlayer
    {
        /// <summary>
        /// -552 is the standard OLE about-box dispatch id. The void return means any value the
        /// control hands back is dropped.
        /// </summary>
        [DispId(-552), PreserveSig]
        void AboutBox();

        /// <summary>
        /// Play, Pause and Stop (ids 1–3) take no arguments and each returns a uint. The
        /// declaration gives that value no meaning of its own.
        /// </summary>
        [DispId(1), PreserveSig]
        uint Play();

        [DispId(2), PreserveSig]
        uint Pause();

        [DispId(3), PreserveSig]
        uint Stop();

        /// <summary>
        /// Passes the four names as separate BSTRs in one call, and a null string marshals as a
        /// null BSTR. SetFileNameAsync at id 36 has the same argument list, so keep the two in step
        /// when editing either.
        /// </summary>
        [DispId(4), PreserveSig]
        uint SetFileName([In, MarshalAs(UnmanagedType.BStr)] string VideoFileName, [In, MarshalAs(UnmanagedType.BStr)] string AudioFileName, [In, MarshalAs(UnmanagedType.BStr)] string SubtitleFileName, [In, MarshalAs(UnmanagedType.BStr)] string ParamList);

        /// <summary>
        /// Channel goes as a 32-bit int. The control's dispatch result is converted to double on
        /// return.
        /// </summary>
        [DispId(5), PreserveSig]
        double GetAudioLevelDB([In] int Channel);

        /// <summary>
        /// The timecode is split into four 16-bit shorts, followed by nMode and an int flag. For
        /// example, 01:00:10:05 is sent as 1, 0, 10, 5. The 64-bit long comes back as the call's
        /// value.
        /// </summary>
        [DispId(6), PreserveSig]
        long SearchTC([In] short nHH, [In] short nMM, [In] short nSS, [In] short nFF, [In] short nMode, [In] int bExtendedFrameCount);

        /// <summary>
        /// A separate dispatch call with no arguments; nothing in the interface ties it to SearchTC
        /// beyond the name.
        /// </summary>
        [DispId(7), PreserveSig]
        uint SearchTCAbort();

        /// <summary>
        /// Frames is a signed int, so the declaration accepts negative counts as well as positive
        /// ones.
        /// </summary>
        [DispId(8), PreserveSig]
        int JogFrames([In] int Frames);

        /// <summary>
        /// Uses the same hour, minute, second and frame shorts as SearchTC, but its fifth argument
        /// is an int rather than a short, so the two argument lists are not interchangeable.
        /// </summary>
        [DispId(9), PreserveSig]
        uint SetControlTC([In] short nHH, [In] short nMM, [In] short nSS, [In] short nFF, [In] int DropFrameMode, [In] int bExtendedFrameCount);

        /// <summary>
        /// pBuffer is marshaled as a VARIANT because it is an object with UnmanagedType.Struct. The
        /// caller's object goes in and the control's value is copied back. Buflen travels
        /// separately and is not checked against the buffer here.
        /// </summary>
        [DispId(10), PreserveSig]
        uint GetThumbnail([In] int FileIndex, [In] long FrameIndex, [In] int Width, [In] int Height, [In, Out, MarshalAs(UnmanagedType.Struct)] ref object pBuffer, [In] int Buflen);

        /// <summary>
        /// tagSAFEARRAY is passed by reference as its declared type, not as a managed array, so the
        /// caller builds it and reads it. Buflen is again a separate int.
        /// </summary>
        [DispId(11), PreserveSig]
        uint GetAudioData([In] int FileIndex, [In] long FrameIndex, [In] int Channel, [In, Out] ref tagSAFEARRAY pBuffer, [In] int Buflen);

        /// <summary>
        /// Arguments go by position, so swapping OutputChannel and InputChannel still compiles but
        /// sends each value in the other's role.
        /// </summary>
        [DispId(12), PreserveSig]
        uint SetAudioRouting([In] int OutputChannel, [In] int InputChannel);

        /// <summary>
        /// The marshaler does not size the string from BufSize. The string goes in as a BSTR, and
        /// whatever BSTR the control returns replaces it. Every later ref string with a size
        /// argument follows this same rule.
        /// </summary>
        [DispId(13), PreserveSig]
        uint GetTimeCodeString([In] int Track, [In] long FrameIndex, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pBuffer, [In] int BufSize, [In] int bExtendedFrameCount);

        /// <summary>
        /// The three keys go as BSTR strings in one call, and nothing in this declaration checks
        /// their format.
        /// </summary>
        [DispId(14), PreserveSig]
        uint SetDCPDecryptionKey([In, MarshalAs(UnmanagedType.BStr)] string VideoKey, [In, MarshalAs(UnmanagedType.BStr)] string AudioKey, [In, MarshalAs(UnmanagedType.BStr)] string SubtitleKey);

        /// <summary>
        /// All four ints are copied in and back out. C# requires each to be assigned before the
        /// call, and the caller reads the results afterwards.
        /// </summary>
        [DispId(15), PreserveSig]
        uint GetActivePicturePosition([In, Out] ref int x, [In, Out] ref int y, [In, Out] ref int Width, [In, Out] ref int Height);

        /// <summary>
        /// This is one of the setters taking x, y, Width and Height (ids 16, 17, 22, 25, 34 and
        /// 81). Each is its own dispatch call, and none returns the rectangle.
        /// </summary>
        [DispId(16), PreserveSig]
        int SetWaveformWindowSize([In] int x, [In] int y, [In] int Width, [In] int Height);

        [DispId(17), PreserveSig]
        int SetVectorScopeWindowSize([In] int x, [In] int y, [In] int Width, [In] int Height);

        /// <summary>
        /// Track and Type are inputs, and the text comes back through the ref BSTR under the
        /// BufSize rule.
        /// </summary>
        [DispId(18), PreserveSig]
        int GetTimeCodeTrackInfo([In] int Track, [In] int Type, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pBuffer, [In] int BufSize);

        /// <summary>
        /// Select and Delete address subtitle tracks by a TrackName string, while Add takes a file
        /// name. GetSubtitleTrackInfo at id 29 addresses them by int index.
        /// </summary>
        [DispId(19), PreserveSig]
        int SelectSubtitleTrack([In, MarshalAs(UnmanagedType.BStr)] string TrackName);

        [DispId(20), PreserveSig]
        int AddSubtitleTrack([In, MarshalAs(UnmanagedType.BStr)] string ASTFileName);

        [DispId(21), PreserveSig]
        int DeleteSubtitleTrack([In, MarshalAs(UnmanagedType.BStr)] string TrackName);

        [DispId(22), PreserveSig]
        int SetAudioPhaseWindowSize([In] int x, [In] int y, [In] int Width, [In] int Height);

        /// <summary>
        /// Index picks the pair, and Left and Right are int channel numbers. SetAudioPhaseColor
        /// uses the same Index with byte components, each limited to 0–255 by the type.
        /// </summary>
        [DispId(23), PreserveSig]
        int SetAudioPhasePair([In] int Index, [In] int Left, [In] int Right);

        [DispId(24), PreserveSig]
        int SetAudioPhaseColor([In] int Index, [In] byte Red, [In] byte Green, [In] byte Blue);

        [DispId(25), PreserveSig]
        int SetAudioWaveformWindowSize([In] int x, [In] int y, [In] int Width, [In] int Height);

        /// <summary>
        /// pPath is in and out: the caller's string goes in, and the control may return a different
        /// one. Mode is a plain int.
        /// </summary>
        [DispId(26), PreserveSig]
        uint GetScreenBitmap([In, Out, MarshalAs(UnmanagedType.BStr)] ref string pPath, [In] int BufSize, [In] int Mode);

        /// <summary>
        /// Wait and LoadMode are ints. CancelLoadAudioWaveformData at id 28 is a separate call with
        /// no arguments.
        /// </summary>
        [DispId(27), PreserveSig]
        uint LoadAudioWaveformData([In] int Wait, [In] int LoadMode);

        [DispId(28), PreserveSig]
        uint CancelLoadAudioWaveformData();

        /// <summary>
        /// Here Type is returned through a ref int beside the name. In the timecode, video and
        /// audio info getters, Type is an input instead.
        /// </summary>
        [DispId(29), PreserveSig]
        int GetSubtitleTrackInfo([In] int Track, [In, Out] ref int Type, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pNameBuf, [In] int NameBufSize);

        /// <summary>
        /// Takes no arguments. The three Add*Segment methods after it share one shape: file index,
        /// start and end times as doubles, then segment and sequence indices.
        /// </summary>
        [DispId(30), PreserveSig]
        int ClearSegments();

        [DispId(31), PreserveSig]
        int AddVideoSegment([In] int FileIndex, [In] double StartTime, [In] double EndTime, [In] int SegmentIndex, [In] int SequenceIndex);

        [DispId(32), PreserveSig]
        int AddAudioSegment([In] int FileIndex, [In] double StartTime, [In] double EndTime, [In] int SegmentIndex, [In] int SequenceIndex);

        /// <summary>
        /// SegmentIndex has no [In] attribute, but a by-value int is marshaled in only by default,
        /// so this call matches the video and audio versions.
        /// </summary>
        [DispId(33), PreserveSig]
        int AddSubtitleSegment([In] int FileIndex, [In] double StartTime, [In] double EndTime, int SegmentIndex, [In] int SequenceIndex);

        [DispId(34), PreserveSig]
        int SetSpectrascopeWindowSize([In] int x, [In] int y, [In] int Width, [In] int Height);

        [DispId(35), PreserveSig]
        int UnloadFiles();

        /// <summary>
        /// Takes the same four BSTRs as SetFileName at id 4 under a different DispId.
        /// CancelSetFileNameAsync takes a Wait int.
        /// </summary>
        [DispId(36), PreserveSig]
        uint SetFileNameAsync([In, MarshalAs(UnmanagedType.BStr)] string VideoFileName, [In, MarshalAs(UnmanagedType.BStr)] string AudioFileName, [In, MarshalAs(UnmanagedType.BStr)] string SubtitleFileName, [In, MarshalAs(UnmanagedType.BStr)] string ParamList);

        [DispId(37), PreserveSig]
        uint CancelSetFileNameAsync([In] int Wait);

        [DispId(38), PreserveSig]
        int InitialiseHardware([In] int bSuspend);

        [DispId(39), PreserveSig]
        int GetVideoTrackInfo([In] int Track, [In] int Type, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pBuffer, [In] int BufSize);

        [DispId(40), PreserveSig]
        int GetAudioTrackInfo([In] int Track, [In] int Type, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pBuffer, [In] int BufSize);

        [DispId(41), PreserveSig]
        int SelectVideoTrack([In] int Track);

        [DispId(42), PreserveSig]
        int SelectAudioTrack([In] int Track, [In] int Enable);

        /// <summary>
        /// No parameter is ref, so the int result is the only value returned.
        /// </summary>
        [DispId(43), PreserveSig]
        int ExtractMxfEssence([In, MarshalAs(UnmanagedType.BStr)] string pFilename, [In] int Type, [In, MarshalAs(UnmanagedType.BStr)] string pEncryptedKey, [In, MarshalAs(UnmanagedType.BStr)] string pOutputFile);

        /// <summary>
        /// The start timecode is passed as one string here, whereas SetControlTC splits it into
        /// shorts.
        /// </summary>
        [DispId(44), PreserveSig]
        int AddTimecodeTrack([In, MarshalAs(UnmanagedType.BStr)] string pTrackName, [In, MarshalAs(UnmanagedType.BStr)] string pStartTimecode, [In] int RoundedTimebase, [In] int bDropFrame);

        [DispId(45), PreserveSig]
        int SetAudioChannelInfo([In] int ChannelIndex, [In, MarshalAs(UnmanagedType.BStr)] string pName, [In, MarshalAs(UnmanagedType.BStr)] string pDescription, [In, MarshalAs(UnmanagedType.BStr)] string pLanguage);

        [DispId(46), PreserveSig]
        int GetCurrentAFD([In, Out] ref int Count, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pBuffer, [In] int BufSize);

        /// <summary>
        /// Type is the only input. All nine doubles are ref, so each must be assigned before the
        /// call, and each is copied back after it.
        /// </summary>
        [DispId(47), PreserveSig]
        int GetLoudnessLevels([In] int Type, [In, Out] ref double pGlobal, [In, Out] ref double pMomentary, [In, Out] ref double pMaxMomentary, [In, Out] ref double pShortTerm, [In, Out] ref double pMaxShortTerm, [In, Out] ref double pRange, [In, Out] ref double pTruePeak, [In, Out] ref double pSamplePeak, [In, Out] ref double pIntegratedSpeechGating);

        [DispId(48), PreserveSig]
        int GetLoudnessPeaks([In] int OutputChannelIndex, [In, Out] ref double pTruePeaks, [In, Out] ref double pSamplePeaks);

        /// <summary>
        /// There are fifteen positional parameters. iProfileNumber and the three buffer-size ints
        /// go in, and the other eleven are ref and come back, three of them BSTR strings.
        /// </summary>
        [DispId(49), PreserveSig]
        int GetLoudnessProfileInfo([In] int iProfileNumber, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pProfileName, [In] int lProfileNameBufSize, [In, Out] ref int pShortTermWindow, [In, Out] ref int pMomentaryWindow, [In, Out] ref double pTargetLoudness, [In, Out] ref double pGating, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pLoudnessUnits, [In] int lLoudnessUnitsBufSize, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pLoudnessRangeUnits, [In] int lLoudnessRangeUnitsBufSize, [In, Out] ref int pbs17703FIR, [In, Out] ref double pTargetMax, [In, Out] ref double pTargetMin, [In, Out] ref double pTruePeakThreshold);

        [DispId(50), PreserveSig]
        int ApplyLoudnessProfile([In] int newVal);

        [DispId(51), PreserveSig]
        int GetRatingAndCGMS([In, Out, MarshalAs(UnmanagedType.BStr)] ref string pRatingBuffer, [In] int RatingBufSize, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pCGMSBuffer, [In] int CGMSBufSize);

        /// <summary>
        /// Returns a 64-bit ulong, the type every UniqueID parameter takes. Storing it in a 32-bit
        /// type would drop its upper half.
        /// </summary>
        [DispId(52), PreserveSig]
        ulong AddAudioTrack([In, MarshalAs(UnmanagedType.BStr)] string pTrackName, [In] int Channels);

        [DispId(53), PreserveSig]
        int SetAudioMix([In] ulong UniqueID, [In] int Channel, [In] int InputChannel, [In] double Gain);

        [DispId(54), PreserveSig]
        int SetAudioGain([In] int OutputChannel, [In] double Gain);

        [DispId(55), PreserveSig]
        int DeleteAudioTrack([In] ulong UniqueID);

        /// <summary>
        /// pTrackName and Channels lack [In], but as by-value arguments they are marshaled in only,
        /// matching AddAudioTrack.
        /// </summary>
        [DispId(56), PreserveSig]
        int ModifyAudioTrack([In] ulong UniqueID, [MarshalAs(UnmanagedType.BStr)] string pTrackName, int Channels);

        [DispId(57), PreserveSig]
        int SetAudioNormalize([In] ulong UniqueID, [In] int Channel, [In] int Normalize);

        [DispId(58), PreserveSig]
        int SetOverlayBitmap([In, MarshalAs(UnmanagedType.BStr)] string pFilename, [In] int LeftPercent, [In] int TopPercent, [In] int WidthPercent, [In] int HeightPercent, [In] int OpacityPercent);

        /// <summary>
        /// Both colours are uint, so all four RGBA bytes fit in one unsigned value. The thirteen
        /// arguments are positional, so their order must match the control.
        /// </summary>
        [DispId(59), PreserveSig]
        int SetOverlayText([In, MarshalAs(UnmanagedType.BStr)] string pText, [In] int LeftPercent, [In] int TopPercent, [In] int WidthPercent, [In] int HeightPercent, [In] int Alignment, [In] uint TextColorRGBA, [In, MarshalAs(UnmanagedType.BStr)] string FontFaceName, [In] int FontHeight, [In] int Weight, [In] int Italic, [In] int Underline, [In] uint BackGndColorRGBA);

        /// <summary>
        /// Maps a ulong ID to an int index. GetAudioTrackIDFromIndex at id 1008 maps the other way,
        /// and both take bLogical.
        /// </summary>
        [DispId(60), PreserveSig]
        int GetAudioTrackIndexFromID([In] ulong UniqueID, [In] int bLogical);

        [DispId(61), PreserveSig]
        int PreProcessSubtitles([In, MarshalAs(UnmanagedType.BStr)] string pOutputFilename, [In, MarshalAs(UnmanagedType.BStr)] string pOutputFolder, [In, MarshalAs(UnmanagedType.BStr)] string pCacheFolder);

        /// <summary>
        /// The input and output maps are each set as a string by their own call.
        /// GetLoudnessMonitorChannelMap at id 64 returns one through a ref BSTR.
        /// </summary>
        [DispId(62), PreserveSig]
        int SetLoudnessMonitorChannelMapInput([In, MarshalAs(UnmanagedType.BStr)] string pChannelMap);

        [DispId(63), PreserveSig]
        int SetLoudnessMonitorChannelMapOutput([In, MarshalAs(UnmanagedType.BStr)] string pChannelMap);

        [DispId(64), PreserveSig]
        int GetLoudnessMonitorChannelMap([In, Out, MarshalAs(UnmanagedType.BStr)] ref string pBuffer, [In] int BufSize);

        [DispId(65), PreserveSig]
        int ResetLoudnessMonitor();

        [DispId(66), PreserveSig]
        int SetHDREncodingParams([In, MarshalAs(UnmanagedType.BStr)] string pBuffer);

        /// <summary>
        /// Eight doubles are passed in x, y order for red, green, blue and the white point.
        /// Swapping any two still compiles because dispatch passes them by position.
        /// </summary>
        [DispId(67), PreserveSig]
        int SetHDROptionColorPrimaries([In] double RedX, [In] double RedY, [In] double GreenX, [In] double GreenY, [In] double BlueX, [In] double BlueY, [In] double WhitePointX, [In] double WhitePointY);

        [DispId(68), PreserveSig]
        int SetHDROptionMaxMins([In] double MaxFALL, [In] double MaxCLL, [In] double MaxLuminance, [In] double MinLuminance);

        [DispId(69), PreserveSig]
        int GetAudioWaveformLoudnessChannelMap([In, Out, MarshalAs(UnmanagedType.BStr)] ref string pBuffer, [In] int BufSize);

        [DispId(70), PreserveSig]
        int SetAudioMixMasterGain([In] ulong UniqueID, [In] double Gain);

        /// <summary>
        /// Takes seventeen arguments: two 64-bit frame values and fifteen doubles.
        /// AddDolbyVisionParamsString at id 76 replaces the TDB and trim doubles with one
        /// TrimStrings string, and it returns a string by ref.
        /// </summary>
        [DispId(71), PreserveSig]
        int AddDolbyVisionParams([In] long FrameIndex, [In] long Duration, [In] double ImageChar0, [In] double ImageChar1, [In] double ImageChar2, [In] double TDBMin, [In] double TDBAve, [In] double TDBMax, [In] double Trim0, [In] double Trim1, [In] double Trim2, [In] double Trim3, [In] double Trim4, [In] double Trim5, [In] double Trim6, [In] double Trim7, [In] double Trim8);

        [DispId(72), PreserveSig]
        int ResetDolbyVisionParams();

        [DispId(73), PreserveSig]
        int SetDolbyVisionVideoColorEncoding([In] double BrightnessMin, [In] double BrightnessMax, [In] double RedX, [In] double RedY, [In] double GreenX, [In] double GreenY, [In] double BlueX, [In] double BlueY, [In] double WhiteX, [In] double WhiteY, [In] double MaxFALL, [In] double MaxCLL, [In, MarshalAs(UnmanagedType.BStr)] string Encoding, [In, MarshalAs(UnmanagedType.BStr)] string SignalRange);

        /// <summary>
        /// The mastering and target display setters (ids 74 and 75) have identical
        /// sixteen-parameter signatures, so only the DispId decides which one the control runs.
        /// </summary>
        [DispId(74), PreserveSig]
        int SetDolbyVisionMasteringDisplay([In] double BrightnessMin, [In] double BrightnessMax, [In] double RedX, [In] double RedY, [In] double GreenX, [In] double GreenY, [In] double BlueX, [In] double BlueY, [In] double WhiteX, [In] double WhiteY, [In, MarshalAs(UnmanagedType.BStr)] string Encoding, [In, MarshalAs(UnmanagedType.BStr)] string SignalRange, [In, MarshalAs(UnmanagedType.BStr)] string Name, [In] double DiagonalInches, [In, MarshalAs(UnmanagedType.BStr)] string AppType, [In] int ID);

        [DispId(75), PreserveSig]
        int SetDolbyVisionTargetDisplay([In] double BrightnessMin, [In] double BrightnessMax, [In] double RedX, [In] double RedY, [In] double GreenX, [In] double GreenY, [In] double BlueX, [In] double BlueY, [In] double WhiteX, [In] double WhiteY, [In, MarshalAs(UnmanagedType.BStr)] string Encoding, [In, MarshalAs(UnmanagedType.BStr)] string SignalRange, [In, MarshalAs(UnmanagedType.BStr)] string Name, [In] double DiagonalInches, [In, MarshalAs(UnmanagedType.BStr)] string AppType, [In] int ID);

        [DispId(76), PreserveSig]
        int AddDolbyVisionParamsString([In] long FrameIndex, [In] long Duration, [In] double ImageChar0, [In] double ImageChar1, [In] double ImageChar2, [In, MarshalAs(UnmanagedType.BStr)] string TrimStrings, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pRetTrimString, [In] int RetTrimStringSize);

        /// <summary>
        /// ListenPort is a 32-bit int, and the declaration does not limit it to 0–65535, so any
        /// value reaches the control as given.
        /// </summary>
        [DispId(77), PreserveSig]
        int EnableSocketData([In] int ListenPort);

        [DispId(78), PreserveSig]
        int DisableSocketData();

        /// <summary>
        /// Channels here is a 64-bit ulong, not the int used for Channels in
        /// SetAudioMeterDisplayCount.
        /// </summary>
        [DispId(79), PreserveSig]
        int ResetAudioMeterPeaks([In] ulong Channels);

        [DispId(80), PreserveSig]
        int SetAudioMeterDisplayCount([In] int Start, [In] int Channels);

        [DispId(81), PreserveSig]
        int SetAudioMeterWindowSize([In] int x, [In] int y, [In] int Width, [In] int Height);

        /// <summary>
        /// The metadata getters at ids 82–85 and 93 share one shape: a track index goes in and text
        /// comes back through the ref BSTR.
        /// </summary>
        [DispId(82), PreserveSig]
        int GetDDPEvolutionStatus([In] int TrackIndex, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pBuffer, [In] int BufSize);

        [DispId(83), PreserveSig]
        int GetDDPMetadata([In] int TrackIndex, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pBuffer, [In] int BufSize);

        [DispId(84), PreserveSig]
        int GetAtmosMetadata([In] int TrackIndex, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pBuffer, [In] int BufSize);

        [DispId(85), PreserveSig]
        int GetDolbyEMetadata([In] int TrackIndex, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pBuffer, [In] int BufSize);

        /// <summary>
        /// The Socket size setters (ids 86–91) take only Width and Height, unlike the on-screen
        /// setters, which also take x and y.
        /// </summary>
        [DispId(86), PreserveSig]
        int SetSocketAudioMeterWindowSize([In] int Width, [In] int Height);

        [DispId(87), PreserveSig]
        int SetSocketAudioWaveformWindowSize([In] int Width, [In] int Height);

        [DispId(88), PreserveSig]
        int SetSocketAudioPhaseWindowSize([In] int Width, [In] int Height);

        [DispId(89), PreserveSig]
        int SetSocketVectorScopeWindowSize([In] int Width, [In] int Height);

        [DispId(90), PreserveSig]
        int SetSocketWaveformWindowSize([In] int Width, [In] int Height);

        [DispId(91), PreserveSig]
        int SetSocketSpectrascopeWindowSize([In] int Width, [In] int Height);

        [DispId(92), PreserveSig]
        int SetDolbyVisionStreamParams([In] int OutputMode, [In] int bHDMI, [In] int bFullRange, [In] int DMVersion);

        [DispId(93), PreserveSig]
        int GetAtmosMasterMetadata([In] int TrackIndex, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pBuffer, [In] int BufSize);

        /// <summary>
        /// NoUI and MediaMatchMode are ints, and the interface itself enforces no call order
        /// between this method and the others.
        /// </summary>
        [DispId(94), PreserveSig]
        int InitialiseControl([In] int NoUI, [In] int MediaMatchMode);

        [DispId(95), PreserveSig]
        int GetAudioWaveformLoudnessLevels([In] ulong UniqueID, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pBuffer, [In] int BufSize, [In] int bOutput);

        [DispId(96), PreserveSig]
        int SetAudioTrackSpeakerLayout([In] ulong UniqueID, [In, MarshalAs(UnmanagedType.BStr)] string pLayout);

        /// <summary>
        /// C# has no implicit int-to-ulong conversion, so an int index needs an explicit cast. A
        /// negative index would wrap to a very large value in an unchecked context.
        /// </summary>
        [DispId(97), PreserveSig]
        int SetAudioLoudnessMonitorTrack([In] ulong UniqueIDorIndex, [In] int bOutput);

        [DispId(98), PreserveSig]
        int SetAudioLoudnessParamsForSpeakerConfig([In] int SpeakerConfig, [In, MarshalAs(UnmanagedType.BStr)] string pProfileName);

        [DispId(99), PreserveSig]
        int GetAudioTrackLoudnessParams([In] ulong UniqueID, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pJson, [In] int BufSize, [In] int bOutput, [In] int bLogical);

        /// <summary>
        /// The DispIds jump from 99 to 1000 here, and since dispatch uses only the number, the gap
        /// has no effect. ExportAs returns text through pBuffer, while GetExportStatus and
        /// CancelExport take no arguments.
        /// </summary>
        [DispId(1000), PreserveSig]
        int ExportAs([In] int Width, [In] int Height, [In, MarshalAs(UnmanagedType.BStr)] string pPath, [In, MarshalAs(UnmanagedType.BStr)] string pProfileName, [In, MarshalAs(UnmanagedType.BStr)] string pOutputFilename, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pBuffer, [In] int BufSize);

        [DispId(1001), PreserveSig]
        int GetExportStatus();

        [DispId(1002), PreserveSig]
        int CancelExport();

        [DispId(1003), PreserveSig]
        int SetAudioWaveformZoom(int Action);

        /// <summary>
        /// Bar is the only input. MinRange, MaxRange and PageSize are copied in and back out.
        /// </summary>
        [DispId(1004), PreserveSig]
        int GetAudioWaveformScrollInfo(int Bar, [In, Out] ref int MinRange, [In, Out] ref int MaxRange, [In, Out] ref int PageSize);

        [DispId(1005), PreserveSig]
        int OnAudioWaveformClicked(int Action, int x, int y);

        /// <summary>
        /// StartOffsetPercent and CpuThreadPercent are plain ints with no range limit in the
        /// declaration, and ConfidenceThreshold is a double.
        /// </summary>
        [DispId(1006), PreserveSig]
        int SetLanguageDetectParams(int StartOffsetPercent, [In, MarshalAs(UnmanagedType.BStr)] string pModelName, [In] double ConfidenceThreshold, [In] int MaxInstances, [In] int MaxDurationSec, [In] int CpuThreadPercent);

        [DispId(1007), PreserveSig]
        int SetAudioLoudnessOutputSpeakerConfig([In] int Index, [In] int SpeakerConfig, [In] int StartChannel);

        /// <summary>
        /// Returns a ulong like AddAudioTrack, so the result can be passed straight to any UniqueID
        /// parameter.
        /// </summary>
        [DispId(1008), PreserveSig]
        ulong GetAudioTrackIDFromIndex([In] int TrackIndex, [In] int bLogical);

        [DispId(1009), PreserveSig]
        int GetAudioTrackLoudnessLevels([In] ulong UniqueID, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pBuffer, [In] int BufSize);

        [DispId(1010), PreserveSig]
        int SetMediaMatchGridSize([In] int cx, [In] int cy);

        /// <summary>
        /// bRealTime and the two output file names go in. CancelMediaMatchAnalysis at id 1012 takes
        /// no arguments.
        /// </summary>
        [DispId(1011), PreserveSig]
        int StartMediaMatchAnalysis([In] int bRealTime, [In, MarshalAs(UnmanagedType.BStr)] string pOutFileName1, [In, MarshalAs(UnmanagedType.BStr)] string pOutFileName2);

        [DispId(1012), PreserveSig]
        int CancelMediaMatchAnalysis();

        [DispId(1013), PreserveSig]
        int GetSelectedAudioTrackIndexFromID([In] ulong UniqueID);

        /// <summary>
        /// Has the same three int parameters as SetAudioLoudnessOutputSpeakerConfig at id 1007.
        /// </summary>
        [DispId(1014), PreserveSig]
        int SetAudioLoudnessInputSpeakerConfig([In] int Index, [In] int SpeakerConfig, [In] int StartChannel);

        /// <summary>
        /// Takes three BSTRs and returns a uint. CancelLoadStreamAsync at id 1016 takes no
        /// arguments and returns an int, which is a different type from this one.
        /// </summary>
        [DispId(1015), PreserveSig]
        uint LoadStreamAsync([In, MarshalAs(UnmanagedType.BStr)] string pURL, [In, MarshalAs(UnmanagedType.BStr)] string pAppName, [In, MarshalAs(UnmanagedType.BStr)] string pParams);

        [DispId(1016), PreserveSig]
        int CancelLoadStreamAsync();
    }
}
