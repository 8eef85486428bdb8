/*
 * Reads an XML ingest report whose root element is IngestReport and turns each Fault that has a
 * convertible TC timecode into a marker placed at a frame number. The player controller given to
 * the constructor must already have media loaded. It supplies the drop-frame flag and the
 * timecode-to-frame conversion, and it receives the new markers. OpenMetadataXMLFile publishes its
 * results through the Markers and Data properties, which raise change notifications, and reports
 * its outcome as an OpenXMLFileResult. The nested classes hold the per-report data, the per-fault
 * data and that result.
 */
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Controls.MainPlayer.Markers.Markers;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using IXVELIO.Object;
using IXVELIO.XML;
using IXVELIO.DataTypeHandle;
using IXVELIO.Video;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows.Documents;

namespace CommonControls.Code.MainPlayer.ISRReport {
    using Marker = CommonControls.Controls.MainPlayer.Markers.Markers.Marker;
  public class ISRReportManager : ObjectWithApplyDefaultValue {
    
    /// <summary>
    /// Used for the loaded check, the drop-frame flag, frame-number conversion and marker
    /// replacement; it is never reassigned after construction.
    /// </summary>
    private AXPlayerController axPlayerController;
    
    private const string SUPPORTED_METADATA_XML_EXTENSION = ".xml";

    private ObservableCollection<Marker> _markers;
    private ISRReportData _data;

    /// <summary>
    /// The change event fires only when a different collection is assigned; adding to the current
    /// collection raises nothing here.
    /// </summary>
    public ObservableCollection<Marker> Markers {
      get { return _markers; }
      set {
        if (object.Equals((object)this._markers, (object)value))
          return;
        this._markers = value;
        this.OnPropertyChanged(nameof (Markers));
      }
    }

    /// <summary>
    /// Replaced on each successful import, even one that yields no markers.
    /// </summary>
    public ISRReportData Data {
      get { return _data; }
      set {
        if (object.Equals((object)this._data, (object)value))
          return;
        this._data = value;
        this.OnPropertyChanged(nameof (Data));
      }
    }

    public ISRReportManager(AXPlayerController inAXPlayerController) {
      this.axPlayerController = inAXPlayerController;
    }

    // Opens an extracted ISR metadata XML and imports its faults as markers
    public OpenXMLFileResult OpenMetadataXMLFile(string path) {
      
      // A new result starts as SKIP with an empty message list, so any early return without a
      // status change means SKIP.
      OpenXMLFileResult openFileResult = new OpenXMLFileResult();

      // The comparison trims and ignores case, so "report.XML" passes while "report.txt" returns
      // SKIP before the file is read.
      if (!Path.GetExtension(path).Trim().Equals(ISRReportManager.SUPPORTED_METADATA_XML_EXTENSION, StringComparison.OrdinalIgnoreCase)) {
        openFileResult.Status = OpenXMLFileResult.ReturnStatus.SKIP;
        return openFileResult;
      }

      try {
        // Read and parse failures fall to the outer catch and return SKIP with no message, just
        // like a non-XML file.
        XElement isrReport = XDocument.Parse(System.IO.File.ReadAllText(path)).XPathSelectElement("/IngestReport");

        // Well-formed XML with some other root is also treated as not being an ISR report.
        if (isrReport == null) {
          openFileResult.Status = OpenXMLFileResult.ReturnStatus.SKIP;
          return openFileResult;
        }

        // From here on the file is known to be an ISR report, so failures become
        // HANDLED_WITH_ERROR, with the exception message handed back to the caller.
        try {
          if (!axPlayerController.isLoaded)
            throw new Exception("Please open video file first.");

          var faultElement = isrReport.Element("Faults");

          if (faultElement == null)
            throw new Exception("Could not find xml node for faults.");

          ObservableCollection<Marker> markers = new ObservableCollection<Marker>();
          ObservableCollection<TimelineMarker> timelineMarkers = new ObservableCollection<TimelineMarker>();

          // A Fault with no TC child, or one whose timecode the controller cannot map to a frame,
          // is dropped without any message.
          foreach (var fltNode in faultElement.Elements("Fault")) {
            
            ISRReportMarkerData markerData = new ISRReportMarkerData();

            XAttribute channelAttrib = fltNode.Attribute("Channel");
            if (channelAttrib != null)
              markerData.Channel = channelAttrib.Value;

            XElement tcElement = fltNode.Element("TC");

            if (tcElement != null) {
              string timecodeString = tcElement.Value;

              // The second parse is given the player's drop-frame flag and used for the frame
              // lookup. The first is what gets stored on the marker, without that override.
              TimecodeData timecodeData1 = TimecodeData.ParseFromString(timecodeString);
              TimecodeData timecodeData2 = TimecodeData.ParseFromString(timecodeString);

              timecodeData2.dropFrame = axPlayerController.isDropFrame;
              long? startFrameNumber = axPlayerController.GetFrameNoFromTimecodeByCalculation(timecodeData2);
              
              // ConditionCode, ConditionText and OperatorOverride are read only for faults that
              // got a frame number; each stays null when its element is absent.
              if (startFrameNumber != null) {
                markerData.Timecode = timecodeData1;
                
                XElement conditionCodeElement = fltNode.Element("ConditionCode");
                if (conditionCodeElement != null)
                  markerData.ConditionCode = conditionCodeElement.GetValue<int?>();

                XElement conditionTextElement = fltNode.Element("ConditionText");
                if (conditionTextElement != null)
                  markerData.ConditionText = conditionTextElement.Value;

                XElement operatorOverrideElement = fltNode.Element("OperatorOverride");
                if (operatorOverrideElement != null)
                  markerData.OperatorOverride = operatorOverrideElement.GetValue<bool?>();

                // The player marker and the timeline marker share the same markerData instance, so
                // a change made through one is visible through the other.
                markers.Add(new Marker() {
                  value = startFrameNumber.Value,
                  extData = markerData
                });
                TimelineMarker timelineMarker = new TimelineMarker() {
                  Start = startFrameNumber.Value,
                  ExtData = markerData
                };
                timelineMarkers.Add(timelineMarker);
              }
            }
          }

          // If no fault produced a marker, the existing Markers and the player's markers are left
          // as they were. Data is still replaced below, with an empty timeline list.
          if (!markers.IsNullOrEmpty()) {
            this.Markers = markers;
            // The ISRReportMarkerData type is passed along with the new collection.
            axPlayerController.ReplaceMarkers(Markers, typeof(ISRReportMarkerData));
          }
          
          // Timeline markers are stored separately from Markers and only through Data.
          ISRReportData data = new ISRReportData() { FilePath = path, TimelineMarkers = timelineMarkers };
          this.Data = data;


          openFileResult.Status = OpenXMLFileResult.ReturnStatus.HANDLED;
          return openFileResult;
        } catch (Exception ex) {
          openFileResult.Status = OpenXMLFileResult.ReturnStatus.HANDLED_WITH_ERROR;
          openFileResult.ErrMsgs.Add(ex.Message);
        }
      } catch (Exception ex) {
        // The exception is not recorded, so the caller sees SKIP with an empty ErrMsgs list.
        openFileResult.Status = OpenXMLFileResult.ReturnStatus.SKIP;
      }

      // Reached only after HANDLED_WITH_ERROR or after the outer SKIP catch; success returns
      // inside the inner try.
      return openFileResult;
    }

    /// <summary>
    /// Describes one import: the source path and the timeline markers built from its faults.
    /// </summary>
    public class ISRReportData : ObjectWithApplyDefaultValue {
      private string _filePath;
      private ObservableCollection<TimelineMarker> _timelineMarkers;
     
      public string FilePath {
        get { return this._filePath; }
        set {
          if (string.Equals(this._filePath, value, StringComparison.Ordinal))
            return;
          this._filePath = value;
          this.OnPropertyChanged(nameof (FilePath));
        }
      }
      
      public ObservableCollection<TimelineMarker> TimelineMarkers {
        get { return this._timelineMarkers; }
        set {
          if (object.Equals((object)this._timelineMarkers, (object)value))
            return;
          this._timelineMarkers = value;
          this.OnPropertyChanged(nameof (TimelineMarkers));
        }
      }
    }

    /// <summary>
    /// Holds one fault's details. type always reports ISRReport, and the setters raise a change
    /// only for a differing value, comparing strings ordinally.
    /// </summary>
    public class ISRReportMarkerData : ObjectWithApplyDefaultValue, Marker.IMarkerData {
      private string _channel;
      private TimecodeData _timecode;
      private int? _conditionCode;
      private string _conditionText;
      private bool? _operatorOverride;

      public Marker.MarkerDataType type {
        get {
          return Marker.MarkerDataType.ISRReport;
        }
      }

      public string Channel {
        get { return this._channel; }
        set {
          if (string.Equals(this._channel, value, StringComparison.Ordinal))
            return;
          this._channel = value;
          this.OnPropertyChanged(nameof (Channel));
        }
      }
      public TimecodeData Timecode {
        get { return this._timecode; }
        set {
          if (object.Equals((object)this._timecode, (object)value))
            return;
          this._timecode = value;
          this.OnPropertyChanged(nameof (Timecode));
        }
      }
      public int? ConditionCode {
        get { return this._conditionCode; }
        set {
          if (Nullable.Equals(this._conditionCode, value))
            return;
          this._conditionCode = value;
          this.OnPropertyChanged(nameof (ConditionCode));
        }
      }
      public string ConditionText {
        get { return this._conditionText; }
        set {
          if (string.Equals(this._conditionText, value, StringComparison.Ordinal))
            return;
          this._conditionText = value;
          this.OnPropertyChanged(nameof (ConditionText));
        }
      }
      public bool? OperatorOverride {
        get { return this._operatorOverride; }
        set {
          if (Nullable.Equals(this._operatorOverride, value))
            return;
          this._operatorOverride = value;
          this.OnPropertyChanged(nameof (OperatorOverride));
        }
      }
    }

    /// <summary>
    /// Status defaults to SKIP because that is the enum's first member, with value 0.
    /// </summary>
    public class OpenXMLFileResult : INotifyPropertyChanged {
      private OpenXMLFileResult.ReturnStatus _status;
      private List<string> _errMsgs;

      public OpenXMLFileResult.ReturnStatus Status {
        get { return _status; }
        set {
          if (this._status == value)
            return;
          this._status = value;
          this.OnPropertyChanged(nameof(Status));
        }
      }

      public List<string> ErrMsgs {
        get { return this._errMsgs; }
        set {
          if (object.Equals((object)this._errMsgs, (object)value))
            return;
          this._errMsgs = value;
          this.OnPropertyChanged(nameof(ErrMsgs));
        }
      }

      /// <summary>
      /// Assigning through the property raises PropertyChanged, but no handler can be attached yet
      /// during construction.
      /// </summary>
      public OpenXMLFileResult() {
        this.ErrMsgs = new List<string>();
      }

      [field: NonSerialized]
      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// The handler is copied to a local first, so a subscriber removed between the null check and
      /// the call cannot cause a null invocation.
      /// </summary>
      public virtual void OnPropertyChanged(string propertyName) {
        PropertyChangedEventHandler handler = this.PropertyChanged;
        if (handler != null)
          handler(this, new PropertyChangedEventArgs(propertyName));
      }

      public enum ReturnStatus {
        SKIP,
        HANDLED,
        HANDLED_WITH_ERROR,
      }
    }
  }
}
