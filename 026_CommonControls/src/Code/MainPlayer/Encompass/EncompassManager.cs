/*
 * Loads segment start and end timecodes from an XML file beside a video, turns them into frame
 * markers and paired timeline segments for the player, and writes edited segments back to XML.
 * AutoLoadMetadataXMLFile derives the sidecar path and calls OpenMetadataXMLFile, which reads the
 * som and eom elements under /Metadata/Segmentation, converts each to a frame number through the
 * controller, hands the point markers to the controller and stores the segments in Data.
 * SaveMetadataXML and SaveAsMetadataXML both build the document through GetMetadataXMLToBeSaved,
 * then write it with InternalSaveMetadataXML. Markers and Data are shared state; they are cleared
 * whenever the controller reports a new currentAssetPackage.
 */
using IXVELIO.Object;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Controls.MainPlayer.Markers.Markers;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using CommonControls.Controls.MainPlayer.Timeline;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;

namespace CommonControls.Code.MainPlayer.Encompass
{
    using Marker = CommonControls.Controls.MainPlayer.Markers.Markers.Marker;
    /// <summary>
    /// Keeps the markers and metadata from the last successful parse, tied to one player controller
    /// that supplies load state, frame and timecode conversion, marker replacement and the dialog
    /// owner.
    /// </summary>
    public class EncompassManager : ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// Used in three places: to derive the auto-load file name, for the case-insensitive
        /// extension check when opening, and as the save dialog's default extension and filter.
        /// </summary>
        private const string SUPPORTED_METADATA_XML_EXTENSION = ".xml";

        /// <summary>
        /// The file the segments came from and the segments themselves; FilePath is also the file
        /// that saving re-reads and, for SaveMetadataXML, overwrites.
        /// </summary>
        public class EncompassMetadata : ObjectWithApplyDefaultValue
        {
            private string _FilePath;
            public string FilePath
            {
                get { return _FilePath; }
                set
                {
                    // Each setter here and below raises a change notification only when the value
                    // actually differs.
                    if (string.Equals(_FilePath, value)) return;
                    _FilePath = value;
                    OnPropertyChanged("FilePath");
                }
            }

            /// <summary>
            /// One TimelineMarker per segment pair, with Start taken from its som frame and End
            /// from its eom frame.
            /// </summary>
            private ObservableCollection<TimelineMarker> _TimelineMarkers;
            public ObservableCollection<TimelineMarker> TimelineMarkers
            {
                get { return _TimelineMarkers; }
                set
                {
                    if (object.Equals(_TimelineMarkers, value)) return;
                    _TimelineMarkers = value;
                    OnPropertyChanged("TimelineMarkers");
                }
            }
        }

        /// <summary>
        /// Extension data carried by each point marker; its type is fixed to Encompass so these
        /// markers can be told apart from other kinds.
        /// </summary>
        public class EncompassMetadataMarkerData : ObjectWithApplyDefaultValue, Marker.IMarkerData
        {
            /// <summary>
            /// Named after the XML elements: SOM comes from a som element and sets a segment's
            /// start, EOM comes from an eom element and sets its end.
            /// </summary>
            public enum Type
            {
                SOM,
                EOM
            }
            public Marker.MarkerDataType type
            {
                get { return Marker.MarkerDataType.Encompass; }
            }

            private Type _MarkerType;
            public Type MarkerType
            {
                get { return _MarkerType; }
                set
                {
                    if (_MarkerType == value) return;
                    _MarkerType = value;
                    OnPropertyChanged("MarkerType");
                }
            }

            /// <summary>
            /// The timecode exactly as parsed from the file, without the drop-frame flag that is
            /// forced for the frame calculation.
            /// </summary>
            private IXVELIO.Video.TimecodeData _Timecode;
            public IXVELIO.Video.TimecodeData Timecode
            {
                get { return _Timecode; }
                set
                {
                    if (object.Equals(_Timecode, value)) return;
                    _Timecode = value;
                    OnPropertyChanged("Timecode");
                }
            }

            /// <summary>
            /// Count of som elements accepted so far, starting at 1, so an eom shares the index of
            /// the som before it; an eom that comes before any som gets 0. Example: som, eom, som,
            /// eom gives 1, 1, 2, 2.
            /// </summary>
            private int _SegmentPairIndex;
            public int SegmentPairIndex
            {
                get { return _SegmentPairIndex; }
                set
                {
                    if (_SegmentPairIndex == value) return;
                    _SegmentPairIndex = value;
                    OnPropertyChanged("SegmentPairIndex");
                }
            }
        }
        /// <summary>
        /// Timecodes for both ends of a segment, stored in TimelineMarker.ExtData; it raises its
        /// own PropertyChanged instead of inheriting it.
        /// </summary>
        public class EncompassTimelineMarkerData : INotifyPropertyChanged
        {
            private IXVELIO.Video.TimecodeData _StartTimecode;
            public IXVELIO.Video.TimecodeData StartTimecode
            {
                get { return _StartTimecode; }
                set
                {
                    if (object.Equals(_StartTimecode, value)) return;
                    _StartTimecode = value;
                    OnPropertyChanged("StartTimecode");
                }
            }

            private IXVELIO.Video.TimecodeData _EndTimecode;
            public IXVELIO.Video.TimecodeData EndTimecode
            {
                get { return _EndTimecode; }
                set
                {
                    if (object.Equals(_EndTimecode, value)) return;
                    _EndTimecode = value;
                    OnPropertyChanged("EndTimecode");
                }
            }

            /// <summary>
            /// The field attribute keeps event subscribers out of serialization of the declaring
            /// object.
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// SKIP covers a wrong extension, a file that cannot be read or parsed, and a document
        /// without a /Metadata root; HANDLED_WITH_ERROR carries the messages in ErrMsgs.
        /// </summary>
        public class OpenXMLFileResult : INotifyPropertyChanged
        {
            public enum ReturnStatus
            {
                SKIP,
                HANDLED,
                HANDLED_WITH_ERROR
            }

            /// <summary>
            /// SKIP is the first enum member, so a result whose status is never set reads as SKIP.
            /// </summary>
            private ReturnStatus _Status;
            public ReturnStatus Status
            {
                get { return _Status; }
                set
                {
                    if (_Status == value) return;
                    _Status = value;
                    OnPropertyChanged("Status");
                }
            }

            private List<string> _ErrMsgs;
            public List<string> ErrMsgs
            {
                get { return _ErrMsgs; }
                set
                {
                    if (object.Equals(_ErrMsgs, value)) return;
                    _ErrMsgs = value;
                    OnPropertyChanged("ErrMsgs");
                }
            }

            public OpenXMLFileResult()
            {
                // Created up front so the error path can Add messages without a null check.
                ErrMsgs = new List<string>();
            }

            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        AXPlayerController axPlayerController;

        private ObservableCollection<Marker> _Markers;
        public ObservableCollection<Marker> Markers
        {
            get { return _Markers; }
            set
            {
                if (object.Equals(_Markers, value)) return;
                _Markers = value;
                OnPropertyChanged("Markers");
            }
        }

        private EncompassMetadata _Data;
        public EncompassMetadata Data
        {
            get { return _Data; }
            set
            {
                if (object.Equals(_Data, value)) return;
                _Data = value;
                OnPropertyChanged("Data");
            }
        }

        public EncompassManager(AXPlayerController inAXPlayerController)
        {
            axPlayerController = inAXPlayerController;

            // Removing before adding keeps a second subscription from the same instance from
            // doubling the handler; removing a handler that is not attached does nothing.
            axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
            axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;
        }

        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new asset package drops the previous video's segments and markers so they are not
            // saved or shown against the wrong file; the controller's own marker list is not
            // touched here.
            if (e.PropertyName == "currentAssetPackage")
            {
                Data = null;
                Markers = null;
            }
        }

        /// <summary>
        /// Runs only for a package not opened from a package file that holds exactly one video.
        /// Example: a video at clips/show.mov looks for clips/show.xml. The open result is ignored,
        /// so failures here are silent.
        /// </summary>
        public void AutoLoadMetadataXMLFile(AssetPackage currentAssetPackage)
        {
            if (currentAssetPackage == null) return;
            if (currentAssetPackage.isOpenedFromPackage) return;
            if (currentAssetPackage.videos.IsNullOrEmpty()) return;
            if (currentAssetPackage.videos.Count > 1) return;

            // Safe to take the first entry because the checks above leave exactly one video.
            string filePath = currentAssetPackage.videos.FirstOrDefault().path;
            string metadataXMLPath = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath) + SUPPORTED_METADATA_XML_EXTENSION);
            if (File.Exists(metadataXMLPath))
            {
                OpenMetadataXMLFile(metadataXMLPath);
            }
        }

        public OpenXMLFileResult OpenMetadataXMLFile(string path)
        {
            OpenXMLFileResult returnResult = new OpenXMLFileResult();

            // Trim plus an ordinal case-insensitive compare means ".XML" is accepted as well as
            // ".xml".
            if (Path.GetExtension(path).Trim().Equals(SUPPORTED_METADATA_XML_EXTENSION, StringComparison.OrdinalIgnoreCase) == false)
            {
                returnResult.Status = OpenXMLFileResult.ReturnStatus.SKIP;
                return returnResult;
            }

            // Read and parse failures land in the outer catch and return SKIP with no message.
            try
            {
                //<?xml version="1.0" encoding="UTF-8" standalone="no" ?>
                //< Metadata >

                //< Segmentation >
                //< som > 00:00:00:17 </ som >
                // < eom > 00:00:02:07 </ eom >
                // </ Segmentation >
                //</ Metadata >

                string xml = File.ReadAllText(path);
                // The absolute path requires the document root to be named Metadata; when it is
                // not, nothing below runs and the result keeps its default SKIP status.
                XElement rootNode = XDocument.Parse(xml).XPathSelectElement("/Metadata");
                if (rootNode != null)
                {
                    // Once the root is found, any failure becomes HANDLED_WITH_ERROR with the
                    // exception message, and Markers and Data keep their previous values.
                    try
                    {
                        // Frame conversion and the end-frame check below need a loaded video.
                        if (axPlayerController.isLoaded == false) throw new Exception("Please open video file first.");

                        XElement segmentationNode = rootNode.Element("Segmentation");
                        if (segmentationNode == null) throw new Exception("Could not find xml node for segmentation.");

                        ObservableCollection<Marker> returnMarkers = new ObservableCollection<Marker>();
                        ObservableCollection<TimelineMarker> returnTimelineMarkers = new ObservableCollection<TimelineMarker>();
                        Dictionary<int, TimelineMarker> segmentPairIndex_timelineMarkers = new Dictionary<int, TimelineMarker>();
                        // Current segment pair; it rises only when a som is accepted.
                        int index = 0;

                        // Children whose names are not som or eom, compared without case, leave
                        // type null and are skipped.
                        foreach (var element in segmentationNode.Elements())
                        {
                            EncompassMetadataMarkerData.Type? type = null;

                            string name = element.Name.LocalName;
                            if (string.Equals(name, "som", StringComparison.OrdinalIgnoreCase))
                            {
                                type = EncompassMetadataMarkerData.Type.SOM;
                            }
                            else if (string.Equals(name, "eom", StringComparison.OrdinalIgnoreCase))
                            {
                                type = EncompassMetadataMarkerData.Type.EOM;
                            }

                            if (type != null)
                            {
                                string chapteringData = element.Value;

                                IXVELIO.Video.TimecodeData timecodeData = IXVELIO.Video.TimecodeData.ParseFromString(chapteringData);
                                // A second, separate parse, so the drop-frame flag can be set to
                                // the player's setting for the frame calculation while
                                // timecodeData keeps the flag as read.
                                IXVELIO.Video.TimecodeData timecodeDataAsDropFrame = IXVELIO.Video.TimecodeData.ParseFromString(chapteringData);
                                timecodeDataAsDropFrame.dropFrame = axPlayerController.isDropFrame;

                                long? frameNo = axPlayerController.GetFrameNoFromTimecodeByCalculation(timecodeDataAsDropFrame);
                                // A timecode the controller cannot convert yields null and the
                                // element is dropped without any message.
                                if (frameNo != null)
                                {
                                    // This happens before the index increment, so a som past the
                                    // end of the video does not open a new pair.
                                    if (frameNo > axPlayerController.playEndFrame) continue; // outside of range of video player

                                    if (type == EncompassMetadataMarkerData.Type.SOM)
                                    {
                                        index++;
                                    }

                                    returnMarkers.Add(new Marker() { value = frameNo.Value, extData = new EncompassManager.EncompassMetadataMarkerData() { MarkerType = type.Value, Timecode = timecodeData, SegmentPairIndex = index } });

                                    TimelineMarker toHandleTimelineMarker;
                                    // The dictionary lets the som and eom with the same index fill
                                    // one segment; a second eom for the same index overwrites End
                                    // and EndTimecode.
                                    if (segmentPairIndex_timelineMarkers.ContainsKey(index))
                                    {
                                        toHandleTimelineMarker = segmentPairIndex_timelineMarkers[index];
                                    }
                                    else
                                    {
                                        // Segments are appended in the order their first element
                                        // appears in the file.
                                        toHandleTimelineMarker = new TimelineMarker() { ExtData = new EncompassManager.EncompassTimelineMarkerData() };
                                        returnTimelineMarkers.Add(toHandleTimelineMarker);
                                        segmentPairIndex_timelineMarkers[index] = toHandleTimelineMarker;
                                    }

                                    // ExtData is always set when the segment is created above, so
                                    // the cast result is non-null here.
                                    EncompassManager.EncompassTimelineMarkerData toHandleExtData = toHandleTimelineMarker.ExtData as EncompassManager.EncompassTimelineMarkerData;

                                    if (type == EncompassMetadataMarkerData.Type.SOM)
                                    {
                                        toHandleTimelineMarker.Start = frameNo.Value;
                                        toHandleExtData.StartTimecode = timecodeData;
                                    }
                                    else
                                    {
                                        toHandleTimelineMarker.End = frameNo.Value;
                                        toHandleExtData.EndTimecode = timecodeData;
                                    }
                                }
                            }
                        }

                        // With no accepted markers the controller's markers and the Markers
                        // property are left as they were, while Data below is still replaced,
                        // possibly with an empty segment list.
                        if (returnMarkers.IsNullOrEmpty() == false)
                        {
                            Markers = returnMarkers;
                            axPlayerController.ReplaceMarkers(Markers, typeof(EncompassManager.EncompassMetadataMarkerData));
                        }

                        // Data is replaced even when no segments were found, so FilePath still
                        // points at the opened file for later saves.
                        EncompassManager.EncompassMetadata data = new EncompassManager.EncompassMetadata()
                        {
                            FilePath = path,
                            TimelineMarkers = returnTimelineMarkers
                        };
                        this.Data = data;

                        returnResult.Status = OpenXMLFileResult.ReturnStatus.HANDLED;
                        return returnResult;
                    }
                    catch (Exception err)
                    {
                        returnResult.Status = OpenXMLFileResult.ReturnStatus.HANDLED_WITH_ERROR;
                        returnResult.ErrMsgs.Add(err.Message);
                    }
                }
            }
            catch (Exception)
            {
                returnResult.Status = OpenXMLFileResult.ReturnStatus.SKIP;
            }

            return returnResult;
        }

        /// <summary>
        /// The rewritten document, plus each timeline marker paired with timecodes parsed back from
        /// the text that was written for it.
        /// </summary>
        public class MetadataXMLToBeSaved
        {
            public XDocument xml { get; set; }
            public Dictionary<TimelineMarker, EncompassTimelineMarkerData> TimelineMarker_UpdateExtData { get; set; }
            public MetadataXMLToBeSaved()
            {
                TimelineMarker_UpdateExtData = new Dictionary<TimelineMarker, EncompassTimelineMarkerData>();
            }
        }

        /// <summary>
        /// Re-reads the file at data.FilePath, keeps everything except the children of
        /// /Metadata/Segmentation, and rebuilds those from the segments' current positions. Any
        /// failure, including null data or a missing file, shows an error box in GUI mode and
        /// returns null.
        /// </summary>
        private MetadataXMLToBeSaved GetMetadataXMLToBeSaved(EncompassMetadata data, Window owner)
        {
            try
            {
                MetadataXMLToBeSaved returnResult = new MetadataXMLToBeSaved();

                if (data == null)
                {
                    throw new Exception("Data is null");
                }
                if (File.Exists(data.FilePath) == false)
                {
                    throw new Exception("Metadata file does not exist");
                }

                string xml = File.ReadAllText(data.FilePath);
                XDocument rootDoc = XDocument.Parse(xml);
                // Segmentation must sit directly under a root named Metadata.
                XElement rootNode = rootDoc.XPathSelectElement("/Metadata/Segmentation");
                if (rootNode == null)
                {
                    throw new Exception("Metadata file does not contain a node called \"Segmentation\"");
                }
                // Removes every existing child, not only som and eom, before the new elements are
                // added.
                rootNode.RemoveNodes();

                if (data.TimelineMarkers.IsNullOrEmpty() == false)
                {
                    foreach (TimelineMarker tm in data.TimelineMarkers)
                    {
                        // Uses CurrentStart and CurrentEnd, so segments moved in the timeline are
                        // saved at their new positions, formatted as the controller currently
                        // displays timecodes.
                        string somTimecodeText = axPlayerController.GetCurrentTimecodeString_ForCurrentDisplay_ByCalculation(CommonControls.Controls.MainPlayer.Timeline.Util.GetPlayPosition(tm.CurrentStart));
                        string eomTimecodeText = tm.CurrentEnd.HasValue ? axPlayerController.GetCurrentTimecodeString_ForCurrentDisplay_ByCalculation(CommonControls.Controls.MainPlayer.Timeline.Util.GetPlayPosition(tm.CurrentEnd.Value)) : null;

                        // Writing som and then eom for each segment keeps the order
                        // OpenMetadataXMLFile relies on to pair them back up.
                        XElement somNode = new XElement("som") { Value = somTimecodeText };
                        rootNode.Add(somNode);

                        // A segment without an end writes only a som, and its EndTimecode is left
                        // at the type's default.
                        if (eomTimecodeText != null)
                        {
                            XElement eomNode = new XElement("eom") { Value = eomTimecodeText };
                            rootNode.Add(eomNode);
                        }

                        EncompassTimelineMarkerData ext = new EncompassTimelineMarkerData()
                        {
                            StartTimecode = IXVELIO.Video.TimecodeData.ParseFromString(somTimecodeText),
                            EndTimecode = eomTimecodeText != null ? IXVELIO.Video.TimecodeData.ParseFromString(eomTimecodeText) : default(IXVELIO.Video.TimecodeData),
                        };
                        // Adding the same TimelineMarker twice throws, which sends the whole save
                        // into the catch below and returns null.
                        returnResult.TimelineMarker_UpdateExtData.Add(tm, ext);
                    }
                }

                returnResult.xml = rootDoc;

                return returnResult;
            }
            catch (Exception err)
            {
                // Without an explicit owner the controller's main window parents the message;
                // outside GUI mode the error is swallowed.
                if (owner == null) owner = axPlayerController.mainWindowAsOwner;
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(owner, err.Message, "Save Encompass Metadata Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            return null;
        }

        public class SaveResult
        {
            public bool Success { get; set; }
            public MetadataXMLToBeSaved Data { get; set; }
        }
        /// <summary>
        /// Writes the prepared document to filePath. Success stays false when the write throws, and
        /// Data is returned in both cases.
        /// </summary>
        SaveResult InternalSaveMetadataXML(EncompassMetadata encompassMetadata, MetadataXMLToBeSaved data, string filePath, Window owner = null)
        {
            SaveResult returnResult = new SaveResult() { Data = data };

            try
            {
                // now save file
                data.xml.Save(filePath);
                returnResult.Success = true;

                return returnResult;
            }
            catch (Exception err)
            {
                if (owner == null) owner = axPlayerController.mainWindowAsOwner;
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(owner, err.Message, "Save Encompass Metadata Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            return returnResult;
        }

        /// <summary>
        /// Overwrites the file the metadata was read from. Null data is caught inside
        /// GetMetadataXMLToBeSaved, which returns null, so data.FilePath is never reached on that
        /// path.
        /// </summary>
        public SaveResult SaveMetadataXML(EncompassMetadata data, Window owner = null)
        {
            MetadataXMLToBeSaved dataToBeSaved = GetMetadataXMLToBeSaved(data, owner);
            if (dataToBeSaved != null)
            {
                return InternalSaveMetadataXML(data, dataToBeSaved, data.FilePath);
            }
            return null;
        }

        public SaveResult SaveAsMetadataXML(EncompassMetadata data, Window owner = null)
        {
            // Checked first because FilePath is read before any dialog is shown.
            if (data == null) return null;

            string filePath = data.FilePath;

            // The suggested name comes from the metadata file, then from the asset package's open
            // file path, and falls back to a fixed text.
            string suggestedFileName = null;
            if (filePath.IsNullOrEmpty())
            {
                if (axPlayerController.currentAssetPackage != null)
                    suggestedFileName = Path.GetFileNameWithoutExtension(axPlayerController.currentAssetPackage.openFilePath);
            }
            else
            {
                suggestedFileName = Path.GetFileNameWithoutExtension(filePath);
            }
            if (suggestedFileName.IsNullOrEmpty()) suggestedFileName = "Encompass Metadata";

            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = suggestedFileName;
            saveFileDialog.DefaultExt = SUPPORTED_METADATA_XML_EXTENSION;
            saveFileDialog.SetFilters(new List<FileDialogExtensions.FD_Filter>()
            {
                new FileDialogExtensions.FD_Filter()
                {
                    exts = new List<string>()
                    {
                        SUPPORTED_METADATA_XML_EXTENSION
                    },
                    description = "Encompass Metadata",
                    isDefault = true
                }
            });

            // A cancelled or failed dialog returns null without preparing anything.
            if (CommonControls.Code.MainPlayer.DataTypeHandle.CommonDialogExtensions.ShowDialogWithoutException(saveFileDialog, null) == true)
            {
                var newPath = saveFileDialog.FileName;
                // The content is still rebuilt from the file at data.FilePath and only written to
                // the chosen path, so the source file must exist; data.FilePath is not changed to
                // the new path.
                MetadataXMLToBeSaved dataToBeSaved = GetMetadataXMLToBeSaved(data, owner);

                if (dataToBeSaved != null)
                {
                    return InternalSaveMetadataXML(data, dataToBeSaved, newPath);
                }
            }
            return null;
        }
    }
}
