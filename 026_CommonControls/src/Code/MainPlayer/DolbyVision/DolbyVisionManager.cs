using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DolbyVision.Data;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;

namespace CommonControls.Code.MainPlayer.DolbyVision
{
    using Marker = CommonControls.Controls.MainPlayer.Markers.Markers.Marker;

    /// <summary>
    /// Reads Dolby Vision metadata XML (DolbyLabsMDF) into the asset metadata's DolbyVisionData,
    /// makes a marker and a timeline marker for every shot, and hands the shots' parameters for the
    /// selected target display to the player.
    /// </summary>
    public class DolbyVisionManager : ObjectWithNotifyChanges
    {
        private const string SUPPORTED_METADATA_XML_EXTENSION = ".xml";

        public class OpenXMLFileResult : INotifyPropertyChanged
        {
            public enum ReturnStatus
            {
                SKIP,
                NOT_HANDLED,
                HANDLED,
                HANDLED_WITH_ERROR
            }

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
                ErrMsgs = new List<string>();
            }

            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The parameters of one shot as they were handed to the player.
        /// </summary>
        public class DolbyVisionParams
        {
            public long FrameIndex { get; set; }
            public long Duration { get; set; }
            public List<double> ImageCharacter { get; set; }
            public List<double> Trim { get; set; }
        }

        /// <summary>
        /// The data of a shot's marker: the file it came from and its parameters.
        /// </summary>
        public class DolbyVisionMarkerData : ObjectWithApplyDefaultValue, Marker.IMarkerData
        {
            public Marker.MarkerDataType type => Marker.MarkerDataType.DolbyVision;
            public string Data { get; set; }
            public DolbyVisionParams DolbyVisionParams { get; set; }
        }

        private readonly AXPlayerController axPlayerController;
        private CancellationTokenSource loadCancellation;

        public Microsoft.Win32.OpenFileDialog openFileDialog { get; } = new Microsoft.Win32.OpenFileDialog()
        {
            Filter = "Dolby Vision metadata (*.xml)|*.xml",
            Multiselect = false,
        };

        private DolbyVisionEachData.TargetDisplay _SelectedTargetDisplay;
        public DolbyVisionEachData.TargetDisplay SelectedTargetDisplay
        {
            get { return _SelectedTargetDisplay; }
            private set { SetValue(ref _SelectedTargetDisplay, value); }
        }

        private ObservableCollection<Marker> _Markers;
        public ObservableCollection<Marker> Markers
        {
            get { return _Markers; }
            private set { SetValue(ref _Markers, value); }
        }

        private ObservableCollection<TimelineMarker> _TimelineMarkers;
        public ObservableCollection<TimelineMarker> TimelineMarkers
        {
            get { return _TimelineMarkers; }
            private set { SetValue(ref _TimelineMarkers, value); }
        }

        public DolbyVisionManager(AXPlayerController inAXPlayerController)
        {
            axPlayerController = inAXPlayerController;
        }

        private DolbyVisionData CurrentData => axPlayerController.assetMetadata?.dolby?.dolbyVision;

        /// <summary>
        /// Opens a Dolby Vision XML for the loaded asset. A file of another extension is skipped; an
        /// XML that is not Dolby Vision metadata is NOT_HANDLED.
        /// </summary>
        public OpenXMLFileResult OpenXMLFile(string path)
        {
            var result = new OpenXMLFileResult();
            if (path.IsNullOrEmpty() || !string.Equals(Path.GetExtension(path).Trim(), SUPPORTED_METADATA_XML_EXTENSION, StringComparison.OrdinalIgnoreCase))
            {
                result.Status = OpenXMLFileResult.ReturnStatus.SKIP;
                return result;
            }

            DolbyVisionEachData eachData;
            try
            {
                eachData = Parse(path, File.ReadAllText(path));
            }
            catch (Exception ex)
            {
                result.Status = OpenXMLFileResult.ReturnStatus.HANDLED_WITH_ERROR;
                result.ErrMsgs.Add(ex.Message);
                return result;
            }
            if (eachData == null)
            {
                result.Status = OpenXMLFileResult.ReturnStatus.NOT_HANDLED;
                return result;
            }

            var assetMetadata = axPlayerController.assetMetadata;
            if (assetMetadata?.dolby == null)
            {
                result.Status = OpenXMLFileResult.ReturnStatus.HANDLED_WITH_ERROR;
                result.ErrMsgs.Add("Please open video file first.");
                return result;
            }

            var data = new DolbyVisionData();
            data.DolbyVisionEachDatas.Add(eachData);
            data.PrepareAfterParsed(axPlayerController);
            assetMetadata.dolby.dolbyVision = data;

            SelectedTargetDisplay = data.TargetDisplays?.FirstOrDefault(td => !td.IsMastering) ?? data.TargetDisplays?.FirstOrDefault();
            ApplyTargetDisplay();
            result.Status = OpenXMLFileResult.ReturnStatus.HANDLED;
            return result;
        }

        /// <summary>
        /// Reads the metadata file named by the current asset package, or null when it names none,
        /// the file is not Dolby Vision metadata or the load was cancelled.
        /// </summary>
        public DolbyVisionData LoadDolbyVisionMetadata()
        {
            Markers = null;
            TimelineMarkers = null;
            SelectedTargetDisplay = null;

            string path = axPlayerController.currentAssetPackage?.dolbyVisionMetadataFilePath;
            if (path.IsNullOrEmpty() || !File.Exists(path))
                return null;

            loadCancellation = new CancellationTokenSource();
            var token = loadCancellation.Token;
            try
            {
                var eachData = Parse(path, File.ReadAllText(path));
                if (eachData == null || token.IsCancellationRequested)
                    return null;

                var data = new DolbyVisionData();
                data.DolbyVisionEachDatas.Add(eachData);
                SelectedTargetDisplay = data.TargetDisplays?.FirstOrDefault(td => !td.IsMastering) ?? data.TargetDisplays?.FirstOrDefault();
                return data;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void CancelLoadDolbyVisionMetadata()
        {
            loadCancellation?.Cancel();
        }

        public void SetTargetDisplay(DolbyVisionEachData.TargetDisplay targetDisplay)
        {
            if (targetDisplay == null)
                return;
            SelectedTargetDisplay = targetDisplay;
            ApplyTargetDisplay();
        }

        /// <summary>
        /// Hands every shot's parameters for the selected target display to the player and rebuilds
        /// the markers. Shot frames are moved by AdjustedFrameOffset and, where a file's frame rate
        /// is to be converted, scaled to the player's frame rate.
        /// </summary>
        public void ApplyTargetDisplay()
        {
            var data = CurrentData;
            var markers = new ObservableCollection<Marker>();
            var timelineMarkers = new ObservableCollection<TimelineMarker>();
            if (data == null || data.DolbyVisionEachDatas.IsNullOrEmpty())
            {
                Markers = null;
                TimelineMarkers = null;
                return;
            }

            axPlayerController.ResetDolbyVisionParams();
            var target = SelectedTargetDisplay;
            foreach (var eachData in data.DolbyVisionEachDatas)
            {
                double scale = (eachData.ConvertForNotMatchFrameRate && eachData.FrameRate > 0 && axPlayerController.FrameRate > 0)
                    ? axPlayerController.FrameRate / eachData.FrameRate : 1.0;
                foreach (var shot in eachData.Shots ?? new List<Shot>())
                {
                    if (shot.Record == null)
                        continue;

                    long frameIndex = (long)Math.Round((shot.Record.In - data.AdjustedFrameOffset) * scale);
                    long duration = (long)Math.Round(shot.Record.Duration * scale);
                    var imageCharacter = shot.ImageCharacter ?? new List<double>();
                    var trim = shot.TrimDatas?.FirstOrDefault(t => target != null && t.TargetDisplayID == target.ID)?.Trim;

                    var trims = new List<DolbyVision_TargetDisplay_Frame_Trim>();
                    if (target?.ColorEncoding != null)
                    {
                        var ce = target.ColorEncoding;
                        var t = trim ?? new List<double>();
                        trims.Add(new DolbyVision_TargetDisplay_Frame_Trim()
                        {
                            MinimumBrightness = ce.MinimumBrightness,
                            PeakBrightness = ce.PeakBrightness,
                            RedX = ce.Primaries?.RedX ?? 0,
                            RedY = ce.Primaries?.RedY ?? 0,
                            GreenX = ce.Primaries?.GreenX ?? 0,
                            GreenY = ce.Primaries?.GreenY ?? 0,
                            BlueX = ce.Primaries?.BlueX ?? 0,
                            BlueY = ce.Primaries?.BlueY ?? 0,
                            WhitePointX = ce.WhitePointX,
                            WhitePointY = ce.WhitePointY,
                            trim0 = t.ElementAtOrDefault(0),
                            trim1 = t.ElementAtOrDefault(1),
                            trim2 = t.ElementAtOrDefault(2),
                            trim3 = t.ElementAtOrDefault(3),
                            trim4 = t.ElementAtOrDefault(4),
                            trim5 = t.ElementAtOrDefault(5),
                            trim6 = t.ElementAtOrDefault(6),
                            trim7 = t.ElementAtOrDefault(7),
                            trim8 = t.ElementAtOrDefault(8),
                        });
                    }

                    axPlayerController.AddDolbyVisionParams(frameIndex, duration,
                        imageCharacter.ElementAtOrDefault(0), imageCharacter.ElementAtOrDefault(1), imageCharacter.ElementAtOrDefault(2), trims);

                    var markerData = new DolbyVisionMarkerData()
                    {
                        Data = eachData.FilePath,
                        DolbyVisionParams = new DolbyVisionParams() { FrameIndex = frameIndex, Duration = duration, ImageCharacter = imageCharacter, Trim = trim },
                    };
                    markers.Add(new Marker() { value = frameIndex, extData = markerData });
                    timelineMarkers.Add(new TimelineMarker() { Start = frameIndex, End = frameIndex + duration, ExtData = markerData });
                }
            }

            Markers = markers;
            TimelineMarkers = timelineMarkers;
            // The player's markers take these shots in with the package's own markers.
            axPlayerController.RefreshMarkers();
        }

        /// <summary>
        /// A target display is valid when it is no brighter than the mastering display.
        /// </summary>
        public bool IsTargetDisplayValidForMatchingMasterDisplayBrightness(DolbyVisionEachData.TargetDisplay targetDisplay, DolbyVisionData data)
        {
            var mastering = data?.FirstDolbyVisionEachData?.MasteringDisplay;
            if (targetDisplay?.ColorEncoding == null || mastering?.ColorEncoding == null)
                return true;
            return targetDisplay.ColorEncoding.PeakBrightness <= mastering.ColorEncoding.PeakBrightness;
        }

        /// <summary>
        /// Saves the XML the data was read from to a file the user picks.
        /// </summary>
        public void ExportDolbyVisionMetadataXML(DolbyVisionEachData dolbyVisionEachData, Window owner)
        {
            if (dolbyVisionEachData?.RawXml == null)
                return;

            var dlg = new Microsoft.Win32.SaveFileDialog()
            {
                Filter = openFileDialog.Filter,
                FileName = Path.GetFileName(dolbyVisionEachData.FilePath),
            };
            if (dlg.ShowDialog(owner) == true)
                File.WriteAllText(dlg.FileName, dolbyVisionEachData.RawXml);
        }

        #region Parse

        private static IEnumerable<XElement> Elements(XContainer node, string localName)
            => node.Descendants().Where(e => e.Name.LocalName == localName);

        private static XElement Child(XElement node, string localName)
            => node?.Elements().FirstOrDefault(e => e.Name.LocalName == localName);

        private static List<double> Numbers(string text)
            => (text ?? "").Split(new[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToList();

        private static double Number(XElement node, string localName)
            => Numbers(Child(node, localName)?.Value).FirstOrDefault();

        private static ColorEncoding ParseColorEncoding(XElement node)
        {
            if (node == null)
                return null;
            var primaries = Child(node, "Primaries");
            var red = Numbers(Child(primaries, "Red")?.Value);
            var green = Numbers(Child(primaries, "Green")?.Value);
            var blue = Numbers(Child(primaries, "Blue")?.Value);
            var white = Numbers(Child(node, "WhitePoint")?.Value);
            return new ColorEncoding()
            {
                Primaries = new ColorEncoding.ColorPrimaries()
                {
                    RedX = red.ElementAtOrDefault(0), RedY = red.ElementAtOrDefault(1),
                    GreenX = green.ElementAtOrDefault(0), GreenY = green.ElementAtOrDefault(1),
                    BlueX = blue.ElementAtOrDefault(0), BlueY = blue.ElementAtOrDefault(1),
                },
                WhitePointX = white.ElementAtOrDefault(0),
                WhitePointY = white.ElementAtOrDefault(1),
                PeakBrightness = Number(node, "PeakBrightness"),
                MinimumBrightness = Number(node, "MinimumBrightness"),
                Encoding = Child(node, "Encoding")?.Value,
                SignalRange = Child(node, "SignalRange")?.Value,
                DiagonalSize = Number(node, "DiagonalSize"),
                ApplicationType = Child(node, "ApplicationType")?.Value ?? "ALL",
            };
        }

        private static DolbyVisionEachData.TargetDisplay ParseTargetDisplay(XElement node, bool isMastering)
        {
            return new DolbyVisionEachData.TargetDisplay()
            {
                IsMastering = isMastering,
                ID = (int)Number(node, "ID"),
                Name = Child(node, "Name")?.Value,
                ColorEncoding = ParseColorEncoding(node),
            };
        }

        /// <summary>
        /// Reads a DolbyLabsMDF document; null when the root is another element.
        /// </summary>
        public static DolbyVisionEachData Parse(string filePath, string xml)
        {
            var doc = XDocument.Parse(xml);
            if (doc.Root == null || doc.Root.Name.LocalName != "DolbyLabsMDF")
                return null;

            var data = new DolbyVisionEachData()
            {
                FilePath = filePath,
                RawXml = xml,
                XmlDoc = doc,
            };

            var version = (string)doc.Root.Attribute("version") ?? Elements(doc, "Version").FirstOrDefault()?.Value;
            if (Version.TryParse(version?.Trim(), out var v))
                data.ContentMappingVersion = v;

            var rate = Elements(doc, "Rate").FirstOrDefault();
            if (rate != null)
            {
                double n = Number(rate, "n"), d = Number(rate, "d");
                data.FrameRate = d > 0 ? n / d : n;
            }

            data.ColorEncoding = ParseColorEncoding(Elements(doc, "ColorEncoding").FirstOrDefault());
            var level6 = Elements(doc, "Level6").FirstOrDefault();
            if (level6 != null)
            {
                data.MaxCLL = Number(level6, "MaxCLL");
                data.MaxFALL = Number(level6, "MaxFALL");
            }

            var targetDisplays = Elements(doc, "MasteringDisplay").Select(n => ParseTargetDisplay(n, true)).ToList();
            targetDisplays.AddRange(Elements(doc, "TargetDisplay").Select(n => ParseTargetDisplay(n, false)));
            data.TargetDisplays = targetDisplays;

            var shots = new List<Shot>();
            foreach (var shotNode in Elements(doc, "Shot"))
            {
                var record = Child(shotNode, "Record");
                var plugin = Child(shotNode, "PluginNode");
                var shot = new Shot()
                {
                    Record = new Shot.RecordData() { In = (long)Number(record, "In"), Duration = (long)Number(record, "Duration") },
                    PluginNode = plugin,
                };
                if (plugin != null)
                {
                    shot.ImageCharacter = Numbers(Elements(plugin, "ImageCharacter").FirstOrDefault()?.Value);
                    shot.TrimDatas = Elements(plugin, "Trim")
                        .Where(t => Child(t.Parent, "TID") != null)
                        .Select(t => new Shot.TrimData() { TargetDisplayID = (int)Number(t.Parent, "TID"), Trim = Numbers(t.Value) })
                        .ToList();
                }
                shot.Frames = Elements(shotNode, "Frame").Select(f => new Shot.FrameData()
                {
                    EditOffset = (long)Number(f, "EditOffset"),
                    PluginNode = Child(f, "PluginNode"),
                    ImageCharacter = Numbers(Elements(f, "ImageCharacter").FirstOrDefault()?.Value),
                }).ToList();
                shots.Add(shot);
            }
            data.Shots = shots;
            return data;
        }

        #endregion
    }
}
