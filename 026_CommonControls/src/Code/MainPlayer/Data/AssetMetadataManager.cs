/*
 * Turns the player's file-property XML into an AssetMetadata object, and adds details that only
 * the running player knows. The static ParseAssetMetadata reads the General section and the track
 * lists from the XML, using the reflection-based DeserializeXElementToObject for each element. The
 * instance overload picks the XML, calls that parser, and then runs the Get* helpers in a fixed
 * order. Those helpers read state from the AXPlayerController singleton, such as the current asset
 * package, audio track info and subtitles, and write into the same AssetMetadata.
 * DeserializeAS11Metadata uses the same element-to-object mapping for AS-11 framework XML.
 */
using IXVELIO.Attributes;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Static and instance members are mixed here. Instance members are reached through Singleton's
    /// Instance, as Test does, while the parsing core stays static so it can run without the
    /// singleton.
    /// </summary>
    public class AssetMetadataManager : Singleton<AssetMetadataManager>
    {
        /// <summary>
        /// Always returns a non-null AssetMetadata. Sections are filled in document order: general,
        /// then videos, audios, subtitles and timecodes. When a fileCacheManager is given, each
        /// track's filename is replaced by the value that getOriginalLocationOfFileIfExists returns
        /// for it.
        /// </summary>
        public static AssetMetadata ParseAssetMetadata(string xmlStr, FileCache.FileCacheManager fileCacheManager = null)
        {
            var rs = new AssetMetadata();

            try
            {
                // The root element must be named fileproperty. Otherwise root is null, the next
                // call throws, and the catch below returns rs with nothing filled in.
                var root = XDocument.Parse(xmlStr).Element("fileproperty");
                var gRoot = root.XPathSelectElement("General");

                {
                    #region ╔═════════ general ═════════╗
                    // General is a single element, so it is mapped once. Child elements whose
                    // names match the General properties fill those properties, and unknown
                    // elements are ignored.
                    var general = DeserializeXElementToObject<AssetMetadata.General>(gRoot);
                    rs.general = general;
                    #endregion
                }


                {
                    #region ╔═════════ videos ═════════╗
                    // Selects every child of Video whose name starts with Track_, in document
                    // order. The list index therefore follows the XML order, not the number in the
                    // element name. With Track_0 and Track_1 present, videos[0] comes from
                    // Track_0.
                    var vRoot = root.XPathSelectElements("Video/*[starts-with(name(.), \"Track_\")]");
                    foreach (var item in vRoot)
                    {
                        var o = DeserializeXElementToObject<AssetMetadata.Video>(item);

                        if (fileCacheManager != null)
                        {
                            // Runs only when a cache manager was passed. The call from
                            // ParseAssetMetadata_NotForCurrentAssetPackage always passes one,
                            // taken from the player.
                            o.filename = fileCacheManager.getOriginalLocationOfFileIfExists(o.filename);
                        }

                        rs.videos.Add(o);
                    }
                    #endregion
                }

                {
                    #region ╔═════════ audios ═════════╗
                    // Audio tracks use the same Track_ selection. Later,
                    // GetAudioTracksExtraMetadata looks up this list by the player's track
                    // numbers, so the position in this list is what links the two.
                    var aRoot = root.XPathSelectElements("Audio/*[starts-with(name(.), \"Track_\")]");
                    foreach (var item in aRoot)
                    {
                        var o = DeserializeXElementToObject<AssetMetadata.Audio>(item);

                        // An empty detected_language, as IsNullOrEmpty judges it with the true
                        // flag, is stored as null. Consumers can then test for absence with a
                        // single null check.
                        if (o.detected_language.IsNullOrEmpty(true))
                        {
                            o.detected_language = null;
                        }

                        if (fileCacheManager != null)
                        {
                            o.filename = fileCacheManager.getOriginalLocationOfFileIfExists(o.filename);
                        }
                        rs.audios.Add(o);
                    }
                    #endregion
                }

                {
                    #region ╔═════════ subtitles ═════════╗
                    // The XML section is named Subtitles, plural, unlike the Video, Audio and
                    // Timecode sections. An empty Subtitles element yields an empty list, not an
                    // error.
                    var sRoot = root.XPathSelectElements("Subtitles/*[starts-with(name(.), \"Track_\")]");
                    foreach (var item in sRoot)
                    {
                        var o = DeserializeXElementToObject<AssetMetadata.Subtitle>(item);
                        if (fileCacheManager != null)
                        {
                            o.filename = fileCacheManager.getOriginalLocationOfFileIfExists(o.filename);
                        }
                        rs.subtitles.Add(o);
                    }
                    #endregion
                }

                {
                    #region ╔═════════ timecodes ═════════╗
                    // Each Timecode track becomes one entry. For example, the sample XML has
                    // Track_0 and Track_1 under Timecode, so timecodes ends with two entries.
                    var tRoot = root.XPathSelectElements("Timecode/*[starts-with(name(.), \"Track_\")]");
                    foreach (var item in tRoot)
                    {
                        var o = DeserializeXElementToObject<AssetMetadata.Timecode>(item);
                        if (fileCacheManager != null)
                        {
                            o.filename = fileCacheManager.getOriginalLocationOfFileIfExists(o.filename);
                        }
                        rs.timecodes.Add(o);
                    }
                    #endregion
                }
            }
            catch (Exception) { }

            // Any exception ends parsing where it happened, and the sections already added are
            // kept. For example, a failure while reading audio still returns the general data and
            // the videos.
            return rs;
        }

        /// <summary>
        /// Parses XML that may belong to some other asset. It only borrows the player's file cache
        /// manager for filename mapping and skips all enrichment from the current package.
        /// </summary>
        public AssetMetadata ParseAssetMetadata_NotForCurrentAssetPackage(string xmlStr)
        {
            var axPlayerController = AXPlayerController.Instance();
            var fileCacheManager = axPlayerController.fileCacheManager;
            return ParseAssetMetadata(
                xmlStr: xmlStr,
                fileCacheManager: fileCacheManager
            );
        }

        /// <summary>
        /// Instance entry point with enrichment. With no arguments, it parses the current package's
        /// filePropertyList and then attaches JALLETOR, audio, video-line, caption and
        /// external-subtitle data. Setting getUpdatesOnlyFromFileDurationChanged to true returns
        /// only what the XML holds.
        /// </summary>
        public AssetMetadata ParseAssetMetadata(
            string inXmlStr = null,
            AXPlayerWrapper axPlayerController = null,
            bool getUpdatesOnlyFromFileDurationChanged = false
        )
        {
            var xmlStr = inXmlStr;
            // The file cache manager always comes from the singleton controller, even when the
            // caller passes its own AXPlayerWrapper. The passed wrapper is only used for the XML
            // source and the asset package.
            var axPlayerController_ = AXPlayerController.Instance();
            var fileCacheManager = axPlayerController_.fileCacheManager;

            if (axPlayerController == null)
                axPlayerController = axPlayerController_;

            // Caller-supplied XML takes priority. The wrapper's filePropertyList is used only when
            // no XML was passed and a package is loaded.
            if (inXmlStr == null && axPlayerController.currentAssetPackage != null)
                xmlStr = axPlayerController.filePropertyList;

            // An empty XML string makes this overload return null. The static overload never does,
            // so callers of this one must check for null.
            if (xmlStr.IsNullOrEmpty())
                return null;

            var parsedResult = ParseAssetMetadata(
                xmlStr: xmlStr,
                fileCacheManager: fileCacheManager
            );

            // The enrichment steps read the controller's live state, which is why they are skipped
            // when only a duration-change update is wanted.
            if (!getUpdatesOnlyFromFileDurationChanged)
            {
                var currentAssetPackage = axPlayerController.currentAssetPackage;
                if (currentAssetPackage != null)
                {
                    // The JALLETOR metadata XML is taken only for IMF packages, from the CPL whose Id
                    // equals the package's selected cplID.
                    if (currentAssetPackage.extData is CommonControls.Code.IMF.Datas.Data extData_)
                    {
                        if (currentAssetPackage.type_extData is AssetPackage.ExtData_IMF extDataOfAssetPackage_)
                        {
                            // When no CPL matches the selected cplID, the JALLETOR XML is left as
                            // the parser left it, and no error is raised.
                            var cpl = extData_.cplList.FirstOrDefault(c => c.Id == extDataOfAssetPackage_.cplID);
                            if (cpl != null)
                            {
                                parsedResult.jalletorMeta.JALLETORMetaXml = cpl.JALLETORMetaXml;
                            }
                        }
                    }
                }

                // All four helpers change parsedResult in place. Each one checks its own
                // preconditions and returns early, so a missing package or missing track info
                // leaves only its part unfilled.
                GetAudioTracksExtraMetadata(parsedResult);

                GetVideoActiveLineNumbersMetadata(parsedResult);

                GetCaptionsMetadata(parsedResult);

                GetExternalSubtitleMetadata(parsedResult);
            }
            return parsedResult;
        }

        /// <summary>
        /// Uses the list index i as the caption track number when asking the current package for
        /// sequence properties. Subtitle entries with no matching properties keep their
        /// userDefinedMetadata unchanged.
        /// </summary>
        public void GetCaptionsMetadata(AssetMetadata assetMetadata)
        {
            if (assetMetadata == null)
            {
                return;
            }
            var subtitles = assetMetadata.subtitles;
            if (subtitles.IsNullOrEmpty())
            {
                return;
            }
            var axPlayerController = AXPlayerController.Instance();
            for (int i = 0; i < subtitles.Count; i++)
            {
                var subt = subtitles[i];

                // The null-conditional chain means a missing controller or package gives null
                // here. The entry is then skipped rather than throwing.
                var axPlayerController_subtitleLogicalTrackBase = axPlayerController?.currentAssetPackage?.getSubtitleTrackFileSequencePropertiesByCaptionTrackNo(axPlayerController, i);
                if (axPlayerController_subtitleLogicalTrackBase != null)
                {
                    subt.userDefinedMetadata = axPlayerController_subtitleLogicalTrackBase.userDefinedMetadata;
                }
            }
        }

        /// <summary>
        /// Without a loaded package, externalSubtitles is left as it was. With a package, it is
        /// always replaced, and becomes an empty list when the subtitle source reports nothing.
        /// </summary>
        public void GetExternalSubtitleMetadata(AssetMetadata assetMetadata)
        {
            if (assetMetadata == null)
            {
                return;
            }

            var axPlayerController = AXPlayerController.Instance();
            if (axPlayerController.currentAssetPackage == null)
            {
                return;
            }

            var subtitles = axPlayerController.subtitles?.GetSubtitleMetadata();
            if (subtitles == null)
            {
                subtitles = new List<AssetMetadata.ExternalSubtitle>();
            }
            else
            {
                if (subtitles.Count > 0)
                {
                    for (int i = 0; i < subtitles.Count; i++)
                    {
                        // Language detection is read per track by position. Entry i of the
                        // metadata list is matched with track i of the subtitle source, and the
                        // raw result is turned into a display string by the controller.
                        var df_raw = axPlayerController.subtitles.GetTextLangDetectionRawResultFromTrack(i);
                        subtitles[i].detectedLanguage = axPlayerController.GetLinguaLangDetectionResultDisplayString(df_raw);
                    }
                }
            }

            assetMetadata.externalSubtitles = subtitles;
        }

        /// <summary>
        /// Copies the start and end active line numbers from the package's video track properties
        /// onto the parsed videos. It matches them by position, so videos[i] receives the values
        /// for track i.
        /// </summary>
        public void GetVideoActiveLineNumbersMetadata(AssetMetadata assetMetadata)
        {
            if (assetMetadata == null)
            {
                return;
            }
            var axPlayerController = AXPlayerController.Instance();
            var currentAssetPackage = axPlayerController.currentAssetPackage;
            if (currentAssetPackage == null)
            {
                return;
            }

            if (assetMetadata.videos == null)
            {
                return;
            }

            for (int i = 0; i < assetMetadata.videos.Count; i++)
            {
                // A null result for an index leaves that video's line numbers at whatever the XML
                // gave.
                var axPlayerController_videoTrack = currentAssetPackage.getVideoTrackFileSequenceProperties(i);
                if (axPlayerController_videoTrack != null)
                {
                    var v = assetMetadata.videos[i];
                    v.start_active_line_number = axPlayerController_videoTrack.startActiveLineNumber;
                    v.end_active_line_number = axPlayerController_videoTrack.endActiveLineNumber;
                }
            }

        }

        /// <summary>
        /// Merges per-track extras from the controller into the parsed audio list. Only tracks
        /// whose trackNo is a valid index into audios are used. For example, with two parsed audio
        /// tracks and reported track numbers 0, 1 and 2, only audios[0] and audios[1] are updated.
        /// </summary>
        private void GetAudioTracksExtraMetadata(AssetMetadata assetMetadata)
        {
            var axPlayerController = AXPlayerController.Instance();
            if (assetMetadata == null)
            {
                return;
            }

            var audios = assetMetadata.audios;
            if (audios.IsNullOrEmpty())
            {
                return;
            }

            if (axPlayerController.currentAudioTracksInfo == null)
            {
                return;
            }

            var tracks = axPlayerController.currentAudioTracksInfo.tracks;
            if (tracks == null)
            {
                return;
            }

            foreach (var track in tracks)
            {
                // The range check guards the indexer, because the controller's track list can be
                // longer than the audio tracks found in the XML.
                if (track.trackNo >= 0 && track.trackNo < audios.Count)
                {
                    var outputAudioTrackMetadata = audios[track.trackNo];

                    if (outputAudioTrackMetadata.extraMetadata == null)
                    {
                        // extraMetadata is created lazily, so its fields can be assigned without a
                        // null check below.
                        outputAudioTrackMetadata.extraMetadata = new AssetMetadata.Audio.ExtraMetadata();
                    }
                    var outputAudioTrackMetadataExtra = outputAudioTrackMetadata.extraMetadata;

                    var dolbyAtmosMasterMetadata = axPlayerController.GetDolbyAtmosMasterMetadata(track.trackNo);
                    // When either side is null, the new value replaces the old one outright, which
                    // can also clear it to null. When both exist, the else branch copies the
                    // property values into the existing object, so the same instance stays
                    // referenced.
                    if (outputAudioTrackMetadataExtra.dolbyAtmosMasterMetadata == null || dolbyAtmosMasterMetadata == null)
                    {
                        outputAudioTrackMetadataExtra.dolbyAtmosMasterMetadata = dolbyAtmosMasterMetadata;
                    }
                    else
                    {
                        var sourceVar = outputAudioTrackMetadataExtra.dolbyAtmosMasterMetadata;

                        sourceVar.CopyAndSetPropertyValue(dolbyAtmosMasterMetadata);
                    }

                    // Track number is first turned into the controller's index data, and the
                    // package then looks up the audio track properties from that. When either part
                    // is unavailable, userDefinedMetadata is not touched.
                    var axPlayerController_audioTrack = axPlayerController?.currentAssetPackage?.getAudioTrackFileSequencePropertiesByAudioTrackIdxData(axPlayerController.GetAudioTrackIdxDataByAudioTrackNo(track.trackNo));
                    if (axPlayerController_audioTrack != null)
                    {
                        outputAudioTrackMetadata.userDefinedMetadata = axPlayerController_audioTrack.userDefinedMetadata;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the three AS-11 framework elements under the document root into one AS_11 object. A
        /// parse failure makes the method return null instead of throwing.
        /// </summary>
        public static AssetMetadata.AS_11 DeserializeAS11Metadata(string xmlStr)
        {
            try
            {
                // Unlike ParseAssetMetadata, this uses the document root whatever its name, and
                // reads the framework elements as its direct children.
                var root = XDocument.Parse(xmlStr).Root;
                var core_Framework = DeserializeXElementToObject<AssetMetadata.AS_11.CoreFramework>(root.Element("AS_11_Core_Framework"));
                var segmentation_Framework = DeserializeXElementToObject<AssetMetadata.AS_11.SegmentationFramework>(root.Element("AS_11_Segmentation_Framework"));
                var ukdpp_Framework = DeserializeXElementToObject<AssetMetadata.AS_11.UKDPPFramework>(root.Element("AS_11_UKDPP_Framework"));

                if (core_Framework == null && segmentation_Framework == null && ukdpp_Framework == null)
                {
                    return null;
                }

                return new AssetMetadata.AS_11()
                {
                    Core_Framework = core_Framework,
                    Segmentation_Framework = segmentation_Framework,
                    UKDPP_Framework = ukdpp_Framework,
                };
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Builds a T by matching each public property to a child element. The name is taken from
        /// XmlElementAttribute.ElementName, or from the property name when there is no such
        /// attribute. Each property is wrapped in its own try, so one unreadable value leaves that
        /// property at its default and the rest still load. A null or empty element gives a T with
        /// only default values, never null.
        /// </summary>
        public static T DeserializeXElementToObject<T>(XElement xElement) where T : class, new()
        {
            var rs = new T();
            foreach (var prop in typeof(T).GetProperties())
            {
                try
                {
                    var memberName = prop.Name;
                    var xmlElementAttribute = prop.GetCustomAttributes(typeof(XmlElementAttribute)).OfType<XmlElementAttribute>().FirstOrDefault();
                    if (xmlElementAttribute != null)
                    {
                        memberName = xmlElementAttribute.ElementName;
                    }
                    var xElement_child = xElement.XPathSelectElement(memberName);

                    // The list types are checked before the single-child lookup, because they read
                    // repeated elements. Here that means every direct Program child becomes one
                    // ProgramData, built by recursion.
                    if (prop.PropertyType == typeof(List<AXPlayerWrapper.DolbyEMetadata.ProgramData>))
                    {
                        var xElements_child = xElement.Elements("Program");
                        if (xElements_child.IsNullOrEmpty())
                        {
                            continue;
                        }
                        prop.SetValue(rs, xElements_child.Select(xti => DeserializeXElementToObject<AXPlayerWrapper.DolbyEMetadata.ProgramData>(xti)).ToList());
                        continue;
                    }

                    if (prop.PropertyType == typeof(List<AXPlayerWrapper.DolbyAtmosMasterMetadata.ChannelInformation>))
                    {
                        // Channel information lives two levels down, as Channel_Information/Item.
                        // Each Item becomes one ChannelInformation, built by recursion.
                        var xElements_child = xElement.XPathSelectElements("Channel_Information/Item");
                        if (xElements_child.IsNullOrEmpty())
                        {
                            continue;
                        }
                        prop.SetValue(rs, xElements_child.Select(xti =>
                                DeserializeXElementToObject<AXPlayerWrapper.DolbyAtmosMasterMetadata.ChannelInformation>(xti))
                            .ToList()
                        );
                        continue;
                    }

                    if (prop.PropertyType == typeof(AssetMetadata.Audio.MCAGroupLabel))
                    {
                        if (xElement_child == null)
                        {
                            continue;
                        }

                        // Calls this same generic method through reflection for the property's
                        // type. GetMethod by name finds it because only one method here has that
                        // name. A label that comes back empty is dropped, so the property stays at
                        // its default.
                        var mca_channel_label = (typeof(AssetMetadataManager).GetMethod("DeserializeXElementToObject").MakeGenericMethod(prop.PropertyType)).Invoke(null, new object[] { xElement_child });
                        if (!(mca_channel_label is AssetMetadata.Audio.MCAGroupLabel obj))
                        {
                            continue;
                        }
                        if (obj.IsEmpty())
                        {
                            continue;
                        }
                        prop.SetValue(rs, mca_channel_label);
                        continue;
                    }

                    // Matched by property name rather than type. Every mca_channel_label child is
                    // mapped, empty labels are skipped, and the list is assigned only when at
                    // least one label remains.
                    if (prop.Name == "mca_channel_labels")
                    {
                        var xElements_child = xElement.XPathSelectElements("mca_channel_label");
                        if (xElements_child.IsNullOrEmpty())
                        {
                            continue;
                        }
                        var x = typeof(AssetMetadataManager).GetMethod("DeserializeXElementToObject").MakeGenericMethod(typeof(AssetMetadata.Audio.MCAChannelLabel));
                        var outLst = new List<AssetMetadata.Audio.MCAChannelLabel>();
                        foreach (var xele in xElements_child)
                        {
                            if (!(x.Invoke(null, new object[] { xele }) is AssetMetadata.Audio.MCAChannelLabel mcaChannelLabel))
                                continue;
                            if (mcaChannelLabel.IsEmpty())
                                continue;
                            outLst.Add(mcaChannelLabel);
                        }
                        if (!outLst.IsNullOrEmpty())
                        {
                            prop.SetValue(rs, outLst);
                        }
                        continue;
                    }

                    // Below this point, only simple values are handled. A property with no
                    // matching child element keeps the value new T() gave it.
                    if (xElement_child == null)
                    {
                        continue;
                    }

                    var val = xElement_child.Value;

                    #region ╔═════════ prop.PropertyType.IsEnum ═════════╗
                    var type = prop.PropertyType;
                    var is_setEnum_process_complete_identifier = false;
                    // Enum values are first matched against XmlEnumAttribute names, with exact,
                    // case-sensitive equality. If none matches on a field, that field's
                    // XmlEnumExAttribute PossibleNames are checked using the comparison the
                    // attribute names. The first field that matches wins.
                    if (type.IsEnum)
                    {
                        foreach (var fieldInfo in type.GetFields())
                        {
                            var xmlEnumAttributes = fieldInfo.GetCustomAttributes(typeof(XmlEnumAttribute), true).OfType<XmlEnumAttribute>();
                            if (xmlEnumAttributes.Count() != 0)
                            {
                                foreach (var o in xmlEnumAttributes)
                                {
                                    if (string.Equals(o.Name, val))
                                    {
                                        prop.SetValue(rs, fieldInfo.GetValue(null));
                                        is_setEnum_process_complete_identifier = true;
                                    }
                                    // These breaks stop both the attribute loop and the field loop
                                    // as soon as a value is set. Later fields with the same name
                                    // can therefore not overwrite the first match.
                                    if (is_setEnum_process_complete_identifier) break;
                                }
                                if (is_setEnum_process_complete_identifier) break;
                                var xmlEnumExAttribute = fieldInfo.GetCustomAttributes(typeof(XmlEnumExAttribute), true).OfType<XmlEnumExAttribute>();
                                if (xmlEnumExAttribute.Count() != 0)
                                {
                                    foreach (var o in xmlEnumExAttribute)
                                    {
                                        if (o.PossibleNames.ContainsWithStringComparision(val, o.NameStringComparision))
                                        {
                                            prop.SetValue(rs, fieldInfo.GetValue(null));
                                            is_setEnum_process_complete_identifier = true;
                                        }

                                        if (is_setEnum_process_complete_identifier) break;
                                    }

                                    if (is_setEnum_process_complete_identifier) break;
                                }
                            }
                        }

                        // When no attribute matched, the code falls through to the type converter
                        // below. That converter may still parse the text as an enum member name.
                        if (is_setEnum_process_complete_identifier)
                        {
                            continue;
                        }
                    }
                    #endregion

                    try
                    {
                        // The value is converted with the invariant culture, so the result does
                        // not depend on the machine's locale. For example, if a property is a
                        // double, the text 29.97 becomes 29.97 on every machine. A value that
                        // cannot be converted leaves the property at its default.
                        var propValue = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(val);
                        prop.SetValue(rs, propValue);
                    }
                    catch (Exception) { }
                }
                catch (Exception) { }
            }
            return rs;
        }

        /// <summary>
        /// Parses the built-in TestXMLString through ParseAssetMetadata_NotForCurrentAssetPackage.
        /// This needs the player controller singleton to be available for its file cache manager.
        /// </summary>
        public static void Test(string xmlStr)
        {
            Instance.ParseAssetMetadata_NotForCurrentAssetPackage(TestXMLString);
        }

        /// <summary>
        /// Sample file-property document with one video track, one audio track, two timecode tracks
        /// and an empty Subtitles section. Parsed, it yields lists of 1, 1, 2 and 0 entries.
        /// </summary>
        public static string TestXMLString =
@"<fileproperty>
	<General>
		<ocx_version displayname=""OCX Version"">3.8.1.1240</ocx_version>
		<date displayname=""Date"">11/28/2016</date>
		<time displayname=""Time"">3:08:15 PM</time>
		<computer_name displayname=""Computer Name"">WORKSTATION01</computer_name>
		<current_user displayname=""Current User"">WORKSTATION01\SampleUser</current_user>
		<processor_architecture displayname=""Processor Architecture"">AMD/Intel x64</processor_architecture>
		<number_of_processors displayname=""Number Of Processors"">24</number_of_processors>
		<processor_name displayname=""Processor Name"">Intel(R) Xeon(R) CPU           X5650  @ 2.67GHz</processor_name>
		<processor_identifier displayname=""Processor Identifier"">Intel64 Family 6 Model 44 Stepping 2</processor_identifier>
		<memory_size_kb displayname=""Memory Size KB"">6291456</memory_size_kb>
		<os_version displayname=""OS Version"">6.1 (Build 7601)</os_version>
		<video_track_count displayname=""Video Track Count"">1</video_track_count>
		<audio_track_count displayname=""Audio Track Count"">1</audio_track_count>
		<timecode_track_count displayname=""Timecode Track Count"">2</timecode_track_count>
		<subtitle_track_count displayname=""Subtitle Track Count"">0</subtitle_track_count>
	</General>
	<Video>
		<Track_0>
			<filename displayname=""Filename"">K:\Workstation01_Windows7\Desktop\Videos Samples\Getting Started with Atlas In 17 Minutes.mp4</filename>
			<stored_width displayname=""Stored Width"">1280</stored_width>
			<stored_height displayname=""Stored Height"">720</stored_height>
			<display_width displayname=""Display Width"">1280</display_width>
			<display_height displayname=""Display Height"">720</display_height>
			<display_x_offset displayname=""Display X Offset"">0</display_x_offset>
			<display_y_offset displayname=""Display Y Offset"">0</display_y_offset>
			<display_aspect displayname=""Display Aspect Ratio"">1.78</display_aspect>
			<frame_rate displayname=""Frame Rate"">29.97</frame_rate>
			<total_frames displayname=""Total Frames"">31183</total_frames>
			<total_time displayname=""Total Time"">00:17:20.472</total_time>
			<scan_mode displayname=""Scan Mode"">Progressive</scan_mode>
			<scan_order displayname=""Scan Order"">Progressive</scan_order>
			<video_codec displayname=""Video Codec"">H.264 / AVC / MPEG-4 AVC / MPEG-4 part 10</video_codec>
			<color_matrix displayname=""Color Matrix"">unknown</color_matrix>
			<color_primaries displayname=""Color Primaries"">unknown</color_primaries>
			<transfer_characteristics displayname=""Transfer Characteristics""></transfer_characteristics>
			<color_space displayname=""Color Space"">YCbCr</color_space>
			<chroma_sampling displayname=""Chroma Sampling"">4:2:0</chroma_sampling>
			<color_depth displayname=""Color Bit Depth"">8</color_depth>
			<frame_layout displayname=""Frame Layout"">0</frame_layout>
			<field_dominance displayname=""Field Dominance"">1</field_dominance>
			<average_bitrate displayname=""Average Bitrate"">660713</average_bitrate>
			<compression_mode displayname=""Compression Mode"">Lossy</compression_mode>
		</Track_0>
	</Video>
	<Audio>
		<Track_0>
			<filename displayname=""Filename"">K:\Workstation01_Windows7\Desktop\Videos Samples\Getting Started with Atlas In 17 Minutes.mp4</filename>
			<channels displayname=""Audio Channels"">2</channels>
			<codec displayname=""Audio Codec"">AAC (Advanced Audio Coding)</codec>
			<sampling displayname=""Audio Sampling Rate"">44100</sampling>
			<bitrate displayname=""Audio Bit Rate"">191999</bitrate>
			<quantization displayname=""Quantization Depth"">16</quantization>
			<output_sampling displayname=""Output Sampling Rate"">48000</output_sampling>
			<output_quantization displayname=""Output Quantization Depth"">32</output_quantization>
			<total_frames displayname=""Total Frames"">31183</total_frames>
			<total_time displayname=""Total Time"">00:17:20.472</total_time>
			<channel_layout displayname=""Channel Layout"">FL,FR</channel_layout>
		</Track_0>
	</Audio>
	<Timecode>
		<Track_0>
			<filename displayname=""Filename""></filename>
			<type displayname=""Type"">Control Timecode Track (CTC)</type>
			<start displayname=""Start"">00:00:00:00</start>
			<end displayname=""End"">00:17:19:12</end>
			<drop_frame displayname=""Drop Frame"">0</drop_frame>
			<mode displayname=""Mode"">Striped</mode>
		</Track_0>
		<Track_1>
			<filename displayname=""Filename"">K:\Workstation01_Windows7\Desktop\Videos Samples\Getting Started with Atlas In 17 Minutes.mp4</filename>
			<type displayname=""Type"">Auto Timecode Track (Striped) [00:00:00:00]</type>
			<start displayname=""Start"">00:00:00:00</start>
			<end displayname=""End"">00:17:19:12</end>
			<drop_frame displayname=""Drop Frame"">0</drop_frame>
			<mode displayname=""Mode"">Striped</mode>
		</Track_1>
	</Timecode>
	<Subtitles>
	</Subtitles>
</fileproperty>";
    }
}
