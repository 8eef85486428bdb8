/*
 * Reads an XML QC report from disk into a Data object wrapped in a ParseResult whose state says
 * whether the file was missing, unreadable or parsed. Parse loads the XML, strips namespaces and
 * requires a /Report root, then takes the video file name and frame rate from the first matching
 * task. Each TaskAlert becomes a DataEntry with a level, type, readable location, frame numbers
 * and timecodes, and the template name and the system and user notes follow. The frame rate is
 * read before the alerts because frame numbers are only computed once it is known.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;

using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Util;
using IXVELIO.Video;
using IXVELIO.XML;

namespace CommonControls.Code.QuameRo
{
    public class Reader
    {
        /// <summary>
        /// data is set only when state is PARSED; for the other two states it is left unset.
        /// </summary>
        public class ParseResult
        {
            public enum State
            {
                FILE_NOT_EXIST,
                NOT_VALID_FORMAT,
                PARSED,
            }

            public State state { get; set; }
            public Data data { get; set; }

            public ParseResult()
            {
            }
        }

       /// <summary>
       /// File.Exists runs outside the try, so a missing path gives FILE_NOT_EXIST; any exception
       /// after that becomes NOT_VALID_FORMAT and discards the partly built Data.
       /// </summary>
       public static ParseResult Parse(string filepath)
        {
             ParseResult res = new ParseResult();

            if (!System.IO.File.Exists(filepath))
            {
                res.state = ParseResult.State.FILE_NOT_EXIST;
                return res;
            }
            try
            {
                XDocument doc = XDocument.Load(filepath);
                // Stripping namespaces lets the unprefixed XPath queries below match elements from
                // a namespaced report.
                doc.StripNamespace();

                XElement xeRoot = doc.XPathSelectElement("/Report");
                if (xeRoot == null)
                {
                    res.state = ParseResult.State.NOT_VALID_FORMAT;
                    return res;
                }

               // Any Level text not found in dictLevel falls back to AlInfo, so an unknown or
               // empty level is shown as information rather than dropped.
               DataEntry.Level DEFAULT_LEVEL = DataEntry.Level.AlInfo;

                Dictionary<string, DataEntry.Level> dictLevel = new Dictionary<string, DataEntry.Level>()
                {
                    { "AlInfo", DataEntry.Level.AlInfo },
                    { "AlWarning", DataEntry.Level.AlWarning },
                    { "AlReject", DataEntry.Level.AlReject }
                };

                Data data = new Data();
                data.filepath = filepath;

                // XPathSelectElement returns only the first match, so with several Task elements
                // the file name and frame rate come from the first task.
                XElement xeFilename = xeRoot.XPathSelectElement("ArrayOfTask/Task/Filename");
                if (xeFilename != null)
                {
                    data.videoFilepath = xeFilename.GetValue<string>();
                }

                XElement xeFrameRate = xeRoot.XPathSelectElement("ArrayOfTask/Task/StreamInfo/VideoStreams/VideoStreamInfo/FrameRate");
                if (xeFrameRate != null)
                {
                    data.frameRate = xeFrameRate.GetValue<double>();
                }

                // This path gathers the alerts of every Task, not just the first, into one list.
                IEnumerable<XElement> xeEntries = xeRoot.XPathSelectElements("ArrayOfTask/Task/TaskAlerts/TaskAlert");
                List<DataEntry> dataEntries = new List<DataEntry>();
                foreach (var xeEntry in xeEntries)
                {
                    DataEntry entry = new DataEntry();

                    string sLevel = xeEntry.Element("Level").GetValue<string>();
                    entry.level = (dictLevel.ContainsKey(sLevel)) ? dictLevel[sLevel] : DEFAULT_LEVEL;
                    entry.type = xeEntry.Element("Type").GetValue<string>();
                    entry.typeId = xeEntry.Element("AlertTypeId").GetValue<int>();
                    entry.details = xeEntry.Element("Detail").GetValue<string>();

                    #region Parse location
                    // Location values other than the three handled ones leave the location as an
                    // empty string.
                    string loc = "";
                    string sLocation = xeEntry.Element("Location").GetValue<string>();
                    switch(sLocation)
                    {
                        case "StContainer":
                            loc = "Container";
                            break;
                        case "StVideo":
                            loc = "Video";
                            break;
                        case "StAudio":
                            // Worked example: StreamIndex 2 with ChannelMaskStr "L R" gives "Audio
                            // stream 2 channel(s) L R"; StreamIndex 0 omits the number, giving
                            // "Audio stream channel(s) L R".
                            loc = "Audio stream";
                            int audioStreamIndex = xeEntry.Element("StreamIndex").GetValue<int>();
                            if(audioStreamIndex > 0)
                            {
                                loc = loc + " " + audioStreamIndex;
                            }
                            string audioChannelStr = xeEntry.Element("ChannelMaskStr").GetValue<string>();
                            if (!audioChannelStr.IsNullOrEmpty())
                            {
                                loc = loc + " channel(s) "+ audioChannelStr;
                            }

                            break;
                    }
                    entry.location = loc;
                    #endregion

                    // The start frame number needs both a TotalSeconds child and a known frame
                    // rate; otherwise startFrameNo is not assigned here.
                    XElement xeBeginTime = xeEntry.XPathSelectElement("BeginTime");
                    XElement xeBeginTimeTotalSeconds = xeBeginTime?.Element("TotalSeconds");
                    if (xeBeginTimeTotalSeconds != null)
                    {
                        double totalSeconds = xeBeginTimeTotalSeconds.GetValue<double>();
                        if (data.frameRate != null)
                        {
                            entry.startFrameNo = VideoMaths.GetFrameNoFromTimeInSeconds(totalSeconds, (double)data.frameRate);
                        }

                    }

                    // A BeginTime that carries a nil attribute gets no timecode.
                    if (xeBeginTime != null && xeBeginTime.Attribute("nil") == null)
                    {
                        TimecodeData startTimecode = new TimecodeData();
                        startTimecode.hours = xeBeginTime.Element("Hours").GetValue<int>();
                        startTimecode.minutes = xeBeginTime.Element("Minutes").GetValue<int>();
                        startTimecode.seconds = xeBeginTime.Element("Seconds").GetValue<int>();
                        startTimecode.fractionalSeconds = xeBeginTime.Element("FractionalSeconds").GetValue<double>();
                        startTimecode.frames = xeBeginTime.Element("Frames").GetValue<int>();

                        startTimecode.dropFrame = xeBeginTime.Element("DropFrame").GetValue<bool>();
                        entry.startTimecode = startTimecode;
                    }

                    XElement xeEndTime = xeEntry.XPathSelectElement("EndTime");

                    XElement xeEndTimeTotalSeconds = xeEndTime?.Element("TotalSeconds");
                    // The end frame number requires TotalSeconds, no nil attribute on EndTime, and
                    // a known frame rate.
                    if(xeEndTimeTotalSeconds != null && xeEndTime.Attribute("nil") == null)
                    {
                        double totalSeconds = xeEndTimeTotalSeconds.GetValue<double>();
                        if (data.frameRate != null)
                        {
                            entry.endFrameNo = VideoMaths.GetFrameNoFromTimeInSeconds(totalSeconds, (double)data.frameRate);
                        }
                    }

                    if (xeEndTime != null && xeEndTime.Attribute("nil") == null)
                    {
                        TimecodeData endTimecode = new TimecodeData();
                        endTimecode.hours = xeEndTime.Element("Hours").GetValue<int>();
                        endTimecode.minutes = xeEndTime.Element("Minutes").GetValue<int>();
                        endTimecode.seconds = xeEndTime.Element("Seconds").GetValue<int>();
                        endTimecode.fractionalSeconds = xeEndTime.Element("FractionalSeconds").GetValue<double>();
                        endTimecode.frames = xeEndTime.Element("Frames").GetValue<int>();

                        endTimecode.dropFrame = xeEndTime.Element("DropFrame").GetValue<bool>();
                        entry.endTimecode = endTimecode;
                    }

                    // If only one end of the range is known, it is copied to the other so the
                    // alert covers a single frame: startFrameNo 120 with no end gives endFrameNo
                    // 120; if both are missing, both stay unset.
                    if (entry.startFrameNo != null && entry.endFrameNo == null)
                    {
                        entry.endFrameNo = entry.startFrameNo;
                    }
                    else if(entry.endFrameNo != null && entry.startFrameNo == null)
                    {
                        entry.startFrameNo = entry.endFrameNo;
                    }

                    dataEntries.Add(entry);
                }
                data.datas = dataEntries;

                #region Parsing Template
                // Taken from the first Task's Template element.
                XElement xeTemplate = xeRoot.XPathSelectElement("ArrayOfTask/Task/Template");
                data.template = xeTemplate.GetValue<string>();
                #endregion

                #region Parsing Notes
                // Each note renders as its title, then "(created at" with the Created text as
                // given, then the note text on the next line; for example, Title "Audio", Created
                // "C" and Text "Check levels" give "Audio (created at C)" followed by "Check
                // levels".
                string FORMAT_NOTE = @"{0} (created at {1})" + Environment.NewLine + "{2}";

                // System notes from every template are formatted and joined with newlines into one
                // string; the user notes below follow the same pattern.
                IEnumerable<XElement> xeSystemNotes = xeRoot.XPathSelectElements("ArrayOfTemplate/Template/SystemNotes/Note");
                List<string> systemNotes = new List<string>();
                foreach (var xeNote in xeSystemNotes)
                {
                    string note = string.Format(FORMAT_NOTE
                        , xeNote.Element("Title").GetValue<string>()
                        , xeNote.Element("Created").GetValue<string>()
                        , xeNote.Element("Text").GetValue<string>()
                        );
                    systemNotes.Add(note);
                }
                data.systemNotes = systemNotes.sJoin(Environment.NewLine);

                IEnumerable<XElement> xeUserNotes = xeRoot.XPathSelectElements("ArrayOfTemplate/Template/UserNotes/Note");
                List<string> userNotes = new List<string>();
                foreach (var xeNote in xeUserNotes)
                {
                    string note = string.Format(FORMAT_NOTE
                        , xeNote.Element("Title").GetValue<string>()
                        , xeNote.Element("Created").GetValue<string>()
                        , xeNote.Element("Text").GetValue<string>()
                        );
                    userNotes.Add(note);
                }
                data.userNotes = userNotes.sJoin(Environment.NewLine);
                #endregion

                // PARSED is reached only after every step above has run without an exception.
                res.state = ParseResult.State.PARSED;
                res.data = data;
                return res;
            }
            catch
            {
                // Any exception above, such as the XmlException that XDocument.Load throws on
                // malformed XML, ends here as NOT_VALID_FORMAT with no data.
                res.state = ParseResult.State.NOT_VALID_FORMAT;
                return res;
            }

        }
    }
}
