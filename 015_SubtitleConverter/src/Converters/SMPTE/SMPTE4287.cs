/*
 * Reads a digital cinema subtitle XML file into a Subtitle object. Decode picks a SubtitleReel
 * root or a DCSubtitle root, and ProcessSubtitleReel copies header values into the public
 * properties, maps LoadFont IDs to file paths and then walks the subtitle lists.
 * ProcessSubtitleList and the recursive ProcessSubtitlesList carry a font ID and an inherited
 * FontProperty down through Font elements to ProcessSubtitles, which builds a paragraph for each
 * Subtitle element from its times, its Text or Image children, its position attributes and any
 * Ruby markup. These methods share m_subtitle, FontFileNames, subtitleType and TimeCodeRate, so
 * header values must be read before any list. An error in a Subtitle drops that paragraph and ends
 * the remaining items of its list.
 */
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.SubtitleFormats;
using IXVELIO.Util;
using IXVELIO.XML;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace SubtitleConverter.Converters.SMPTE
{
    /// <summary>
    /// A single instance keeps state between calls: each Decode replaces m_subtitle and
    /// FontFileNames, and the subtitleType chosen there decides how every later time attribute is
    /// parsed.
    /// </summary>
    public class SMPTE4287
    {
        /// <summary>
        /// Style carried from a Font element to the text beneath it, used both for paragraph sizing
        /// and colour and for the style tags wrapped around the text.
        /// </summary>
        public class FontProperty
        {
            public bool italics { get; set; }
            public bool underlined { get; set; }
            public bool bold { get; set; }
            /// <summary>
            /// Nullable, but every assignment in this class stores a Color value, so
            /// ProcessSubtitles always finds a colour to write.
            /// </summary>
            public Color? color { get; set; }
            /// <summary>
            /// Size in the file's own units; ProcessSubtitles divides it by 72 to get the paragraph
            /// font size.
            /// </summary>
            public double size { get; set; }

            /// <summary>
            /// MemberwiseClone gives an independent copy because every member is a bool, a double
            /// or a nullable Color value type, so inherited Font settings are not shared between
            /// text elements.
            /// </summary>
            public FontProperty Clone()
            {
                return (FontProperty)this.MemberwiseClone();
            }

            /// <summary>
            /// Starts at the default size of 42 and opaque white, because the eight-digit value
            /// FFFFFFFF is read as alpha, red, green and blue of 255 each.
            /// </summary>
            public FontProperty()
            {
                this.size = m_dblDefaultFontSize;
                this.color = GetRGBColourFromStringColour("FFFFFFFF");
            }

            /// <summary>
            /// Returns the object to the constructor's state and also clears the three style flags.
            /// </summary>
            public void Reset()
            {
                this.size = m_dblDefaultFontSize;
                this.color = GetRGBColourFromStringColour("FFFFFFFF");
                this.italics = false;
                this.underlined = false;
                this.bold = false;
            }
        }
        /// <summary>
        /// Set by Decode from the root element name; ProcessSubtitles uses it to choose between the
        /// four-field DCSubtitle time parser and the frame-based timecode path.
        /// </summary>
        private enum SubtitleType
        {
            SubtitleReel,
            DCSubtitle
        }

        /// <summary>
        /// Output being built; ProcessSubtitles appends one paragraph to it for each Subtitle
        /// element that parses without error.
        /// </summary>
        private Subtitle m_subtitle = new Subtitle();

        /// <summary>
        /// Default Font size, used by FontProperty whenever no valid Size attribute is given.
        /// </summary>
        const double m_dblDefaultFontSize = 42;

        private SubtitleType subtitleType;
        /// <summary>
        /// Filled from the Id element, or from SubtitleID when Id is absent.
        /// </summary>
        public string ID { get; set; }
        public string ContentTitleText { get; set; }
        public string AnnotationText { get; set; }
        public string IssueDate { get; set; }
        /// <summary>
        /// Keeps its previous value if ReelNumber is missing or is not an integer.
        /// </summary>
        public int ReelNumber { get; set; }
        public string Language { get; set; }
        /// <summary>
        /// Expected as two integers separated by a single space, such as "24 1";
        /// ConvertEditRateToFrameRate turns it into the frame rate.
        /// </summary>
        public string EditRate { get; set; }
        /// <summary>
        /// Frames per second for TimeIn and TimeOut in SubtitleReel files; at zero or below, the
        /// raw timecode string is kept instead of a converted time.
        /// </summary>
        public double TimeCodeRate { get; set; }
        public string StartTime { get; set; }
        public string DisplayType { get; set; }
        /// <summary>
        /// Dictionary to store a dictionary of ID and URI for the loaded fonts. Exact font usage is determined by the Font tags from inside the subtitle reel.
        /// </summary>
        public Dictionary<string, string> FontFileNames { get; set; }


        private const string SubtitleTag = "Subtitle";
        private const string FontTag = "Font";
        /// <summary>
        /// XDocument.Load throws on a missing or malformed file, so such errors reach the caller. A
        /// root that is neither SubtitleReel nor DCSubtitle yields an empty subtitle named DLP
        /// Cinema.
        /// </summary>
        public Subtitle Decode(string sFilename)
        {
            m_subtitle = new Subtitle();
            m_subtitle.UseSafeArea = false;
            m_subtitle.FileName2 = sFilename;
            m_subtitle.FriendlyName2 = "SMPTE 428-7";
            m_subtitle.SetFormat(new UnknownSubtitle1());
            m_subtitle.TimeRepresentedInTCFormat = true;
            m_subtitle.SubtitleType = (int)Subtitle.SUBTITLE_TYPE.Type4x7Subtitle;

            m_subtitle.FontSizeRatioOfScreenHeight = 0.09090909090909091; // Decoded subtitles use a percent of screen height for font sizing (42/462)

            // Replaced before parsing so that LoadFont IDs from an earlier file cannot resolve
            // here; ProcessSubtitleReel writes into this dictionary and needs it to exist.
            FontFileNames = new Dictionary<string, string>();
            XDocument xml = XDocument.Load(sFilename);
            if (xml != null)
            {
                // The element lookups that follow use plain names such as SubtitleReel, so this
                // call runs before any of them.
                xml.StripNamespace();
                XElement subtitleReelElement = xml.Element("SubtitleReel");
                if (subtitleReelElement != null)
                {
                    subtitleType = SubtitleType.SubtitleReel;

                    m_subtitle.FriendlyName2 = "SMPTE428-7 Digital Cinema";
                    ProcessSubtitleReel(subtitleReelElement, sFilename);
                }
                else
                {
                    // Any root other than SubtitleReel falls through to this branch, so
                    // subtitleType is DCSubtitle even when no DCSubtitle element is found.
                    subtitleType = SubtitleType.DCSubtitle; // Process as DLP Cinema
                    m_subtitle.UseTimeCode = false;

                    XElement TMDCSubtitleElement = xml.Element("DCSubtitle");
                    m_subtitle.FriendlyName2 = "DLP Cinema";
                    if (TMDCSubtitleElement != null)
                    {
                        ProcessSubtitleReel(TMDCSubtitleElement, sFilename);
                    }
                }
                m_subtitle.Language = Language;
            }
            return m_subtitle;
        }

        /// <summary>
        /// Header elements are read before the lists because ProcessSubtitles relies on
        /// TimeCodeRate and FontFileNames, and FontFileNames must already exist, as Decode creates
        /// it. The frame rate is applied last and only when EditRate parses.
        /// </summary>
        public void ProcessSubtitleReel(XElement subtitleReelElement, string sFilename)
        {
            XElement idTag = subtitleReelElement.Element("Id");
            if (idTag != null)
            {
                ID = idTag.Value;
            }
            else
            {
                // Id takes precedence; SubtitleID is read only when Id is absent.
                XElement subtitleIdTag = subtitleReelElement.Element("SubtitleID");
                if (subtitleIdTag != null)
                {
                    ID = subtitleIdTag.Value;
                }
            }
            XElement contentTitleTextTag = subtitleReelElement.Element("ContentTitleText");
            if (contentTitleTextTag != null)
            {
                ContentTitleText = contentTitleTextTag.Value;
            }
            XElement annotationTextTag = subtitleReelElement.Element("AnnotationText");
            if (annotationTextTag != null)
            {
                AnnotationText = annotationTextTag.Value;
            }
            XElement issueDateTag = subtitleReelElement.Element("IssueDate");
            if (issueDateTag != null)
            {
                IssueDate = issueDateTag.Value;
            }
            XElement reelNumTag = subtitleReelElement.Element("ReelNumber");
            if (reelNumTag != null)
            {
                int reelNum;
                if (int.TryParse(reelNumTag.Value, out reelNum))
                {
                    ReelNumber = reelNum;
                }
            }
            XElement languageTag = subtitleReelElement.Element("Language");
            if (languageTag != null)
            {
                Language = languageTag.Value;
            }
            XElement editRateTag = subtitleReelElement.Element("EditRate");
            if (editRateTag != null)
            {
                EditRate = editRateTag.Value;
            }
            XElement timeCodeRateTag = subtitleReelElement.Element("TimeCodeRate");
            if (timeCodeRateTag != null)
            {
                double timeCodeRate;
                // Double.TryParse follows the current culture's decimal separator; on failure
                // TimeCodeRate keeps whatever value it already had.
                if (Double.TryParse(timeCodeRateTag.Value, out timeCodeRate))
                {
                    TimeCodeRate = timeCodeRate;
                }
            }
            XElement startTimeTag = subtitleReelElement.Element("StartTime");
            if (startTimeTag != null)
            {
                StartTime = startTimeTag.Value;
            }
            XElement displayTypeTag = subtitleReelElement.Element("DisplayType");
            if (displayTypeTag != null)
            {
                DisplayType = displayTypeTag.Value;
            }
            /* Get all the loaded fonts into a Dictionary key=ID and value=filename */
            IEnumerable<XElement> loadedFontsList = subtitleReelElement.Elements("LoadFont");
            // Each LoadFont element contributes at most one entry that maps its ID to a resolved
            // file path.
            if (loadedFontsList != null && loadedFontsList.Count() > 0)
            {
                for (int i = 0; i < loadedFontsList.Count(); i++)
                {
                    XElement loadedFontElement = loadedFontsList.ElementAt(i);
                    if (loadedFontElement != null)
                    {
                        XAttribute idAttribute = loadedFontElement.AttributeIgnoreCase("ID");
                        XAttribute uriAttribute = loadedFontElement.AttributeIgnoreCase("URI");

                        if (idAttribute != null)
                        {
                            string id = idAttribute.Value;
                            if (!FontFileNames.ContainsKey(id)) // The first loaded font with the same ID will be used
                            {
                                string filename;
                                // The URI attribute wins over the element's own text, and either
                                // one is resolved against the folder of sFilename by FormFilename.
                                if (uriAttribute != null && uriAttribute.Value != null)
                                {
                                    filename = FormFilename(uriAttribute.Value, sFilename);
                                }
                                else//FontFilename embedded in the SubtitleReel
                                {
                                    filename = FormFilename(loadedFontElement.Value, sFilename);
                                }
                                // FormFilename returns null for paths that resolve outside that
                                // folder, so such fonts are left out and text that uses their ID
                                // gets no font_file.
                                if (filename != null)
                                {
                                    FontFileNames[id] = filename;
                                }
                            }
                        }
                    }
                }
            }
            IEnumerable<XElement> subtitleListElements = subtitleReelElement.Elements("SubtitleList");
            if (subtitleListElements != null && subtitleListElements.Count() > 0)
            {
                for (int i = 0; i < subtitleListElements.Count(); i++)
                {
                    XElement subtitleListElement = subtitleListElements.ElementAt(i);
                    if (subtitleListElement != null)
                    {
                        // The result is not checked here, so an error in one SubtitleList does not
                        // stop the next one.
                        ProcessSubtitleList(subtitleListElement, sFilename);
                    }
                }
            }
            else
            {
                // With no SubtitleList element, the Font and Subtitle elements are taken to sit
                // directly under the root. Header children such as Id are passed down as well, and
                // ProcessSubtitles ignores them because their name is not Subtitle.
                ProcessSubtitleList(subtitleReelElement, sFilename);
            }
            double frameRate;
            // For example, an EditRate of "24000 1001" gives about 23.976; m_subtitle.FrameRate is
            // left unchanged if parsing fails.
            if (ConvertEditRateToFrameRate(EditRate, out frameRate))
            {
                m_subtitle.FrameRate = frameRate;
            }
        }

        /// <summary>
        /// Convert the edit rate to framerate. 
        /// </summary>
        private bool ConvertEditRateToFrameRate(string sEditRate, out double dblEditRate)
        {
            // The output is 0 on every false path. The string must hold exactly two
            // space-separated integers, so "24" fails, and so does "24  1" with two spaces, since
            // the split then gives three parts.
            dblEditRate = 0;
            if (sEditRate != null)
            {
                string[] partsEditRate = sEditRate.Split(' ');
                if (partsEditRate.Length == 2)
                {
                    int num;
                    if (!int.TryParse(partsEditRate[0], out num))
                    {
                        return false;
                    }
                    int den;
                    if (!int.TryParse(partsEditRate[1], out den))
                    {
                        return false;
                    }

                    // Casting before dividing makes "30000 1001" give 29.97 rather than the
                    // integer 29.
                    dblEditRate = (double)num / den;
                    return true;
                }
            }
            return false;
        }



        /// <summary>
        /// Each direct child is handled on its own. A Font child has its attributes read and its
        /// children walked under its ID; any other child goes to ProcessSubtitles, which skips
        /// names other than Subtitle. The loop ends at the first error, and that error is returned.
        /// </summary>
        public bool ProcessSubtitleList(XElement subtitleListTag, string sFilename)
        {
            bool bError = false;
            if (subtitleListTag != null)
            {
                IEnumerable<XElement> elementList = subtitleListTag.Elements();
                if (elementList != null && elementList.Count() > 0)
                {

                    for (int i = 0; i < elementList.Count() && !bError; i++)
                    {
                        XElement TMSubtitleListElement = elementList.ElementAt(i);
                        // A new default is made for each child, so Font settings never carry over
                        // to the next sibling.
                        FontProperty fp = new FontProperty();
                        if (TMSubtitleListElement.Name.LocalName == SMPTE4287.FontTag)
                        {
                            XAttribute fontId = TMSubtitleListElement.AttributeIgnoreCase("ID");
                            XAttribute fontEffect = TMSubtitleListElement.Attribute("Effect");
                            XAttribute fontEffectColor = TMSubtitleListElement.Attribute("EffectColor");
                            // CheckFontElement receives the Font element itself but uses its first
                            // nested Font child instead when one exists; only a bad Size makes it
                            // report an error.
                            bError = CheckFontElement(TMSubtitleListElement, ref fp, null);
                            if (!bError)
                            {
                                bError = ProcessSubtitlesList(TMSubtitleListElement, sFilename, fontId != null ? fontId.Value : null, fp);//Parent tag is a Font tag, continue to check it's children
                            }
                        }
                        else
                        {
                            bError = ProcessSubtitles(TMSubtitleListElement, sFilename, null, fp);//Parent tag is a Subtitle tag, deal with it
                        }
                    }
                }
            }
            return bError;
        }

        /// <summary>
        /// Walks the children of a Font element. Nested Font elements are descended into with the
        /// same font ID and properties as the outer one, so their own attributes are not read here.
        /// Stops at the first error.
        /// </summary>
        public bool ProcessSubtitlesList(XElement parentTag, string sFilename, string sFontID, FontProperty outer_fp)
        {
            bool bError = false;
            IEnumerable<XElement> elementList = parentTag.Elements();
            if (elementList != null)
            {
                for (int i = 0; i < elementList.Count() && !bError; i++)
                {
                    XElement subtitleElement = elementList.ElementAt(i);

                    if (subtitleElement.Name.LocalName == SMPTE4287.FontTag)
                    {
                        if (!bError)
                        {
                            bError = ProcessSubtitlesList(subtitleElement, sFilename, sFontID, outer_fp);
                        }
                    }
                    else
                    {
                        bError = ProcessSubtitles(subtitleElement, sFilename, sFontID, outer_fp);
                    }
                }
            }

            return bError;
        }

        /// <summary>
        /// Process a Subtitle element, including Text and Image elements
        /// </summary>
        public bool ProcessSubtitles(XElement subtitleElement, string sFilename, string sFontID, FontProperty outer_fp)
        {
            // Anything that is not a Subtitle element returns false, meaning no error and no
            // paragraph, which lets header and LoadFont children pass through the list loops.
            if (subtitleElement.Name != SubtitleTag)
            {
                return false;
            }
            bool bError = false;
            Paragraph p = new Paragraph();

            XAttribute spotNumberTag = subtitleElement.Attribute("SpotNumber");
            if (spotNumberTag != null)
            {
                string spotNumber = spotNumberTag.Value;
            }
            XAttribute fadeUpTimeTag = subtitleElement.Attribute("FadeUpTime");
            if (fadeUpTimeTag != null)
            {
                string fadeUp = fadeUpTimeTag.Value;
            }
            XAttribute fadeDownTimeTag = subtitleElement.Attribute("FadeDownTime");
            if (fadeDownTimeTag != null)
            {
                string fadeDown = fadeDownTimeTag.Value;
            }
            // A missing TimeIn or TimeOut marks the element as an error, so its paragraph is not
            // added.
            XAttribute timeInTag = subtitleElement.Attribute("TimeIn");
            if (timeInTag != null)
            {
                if (subtitleType == SubtitleType.DCSubtitle)
                {
                    // DCSubtitle times have four fields split on ':' or '.', and the last one is
                    // multiplied by 4 to give milliseconds: 00:01:02:125 gives 0 h, 1 min, 2 s and
                    // 500 ms. Any other field count leaves the time unset. A non-numeric or
                    // oversized field makes Convert.ToInt16 throw, and the catch leaves the time
                    // unset without flagging an error.
                    string[] timeInFields = timeInTag.Value.Split(new char[] { '.', ':' });
                    if (timeInFields.Length == 4)
                    {
                        try
                        {
                            int hours = Convert.ToInt16(timeInFields[0]);
                            int minutes = Convert.ToInt16(timeInFields[1]);
                            int seconds = Convert.ToInt16(timeInFields[2]);
                            int miliseconds = Convert.ToInt16(timeInFields[3]);
                            string[] flds = timeInTag.Value.Split(new char[] { ':' });
                            if (timeInFields.Length == 4)
                            {
                                miliseconds = miliseconds * 4;
                            }
                            p.StartTime = new TimeCode(hours, minutes, seconds, miliseconds);
                        }
                        catch (Exception e) { }
                    }
                }
                else
                {
                    // SubtitleReel timecodes become a frame count at TimeCodeRate and then
                    // milliseconds; for example, 48 frames at 24 gives 48 / 24 * 1000 = 2000.
                    // Without a positive rate, the timecode string is kept as text in StartTC.
                    long frames = VideoMaths.ConvertTimeCodeToFrame(timeInTag.Value, TimeCodeRate);
                    if (TimeCodeRate > 0)
                        p.StartTime = new TimeCode((frames / TimeCodeRate) * 1000);
                    else
                        p.StartTC = timeInTag.Value;
                }
            }
            else
            {
                bError = true;
            }
            // TimeOut follows the same rules as TimeIn and sets EndTime or EndTC.
            XAttribute timeOutTag = subtitleElement.Attribute("TimeOut");
            if (timeOutTag != null)
            {
                if (subtitleType == SubtitleType.DCSubtitle)
                {
                    string[] timeOutFields = timeOutTag.Value.Split(new char[] { '.', ':' });
                    if (timeOutFields.Length == 4)
                    {
                        try
                        {
                            int hours = Convert.ToInt16(timeOutFields[0]);
                            int minutes = Convert.ToInt16(timeOutFields[1]);
                            int seconds = Convert.ToInt16(timeOutFields[2]);
                            int miliseconds = Convert.ToInt16(timeOutFields[3]);
                            string[] flds = timeInTag.Value.Split(new char[] { ':' });
                            if (timeOutFields.Length == 4)
                            {
                                miliseconds = miliseconds * 4;
                            }
                            p.EndTime = new TimeCode(hours, minutes, seconds, miliseconds);
                        }
                        catch (Exception e) { }
                    }
                }
                else
                {
                    long frames = VideoMaths.ConvertTimeCodeToFrame(timeOutTag.Value, TimeCodeRate);
                    if (TimeCodeRate > 0)
                        p.EndTime = new TimeCode((frames / TimeCodeRate) * 1000);
                    else
                        p.EndTC = timeOutTag.Value;
                }
            }
            else
            {
                bError = true;
            }

            // Stays true only in image mode, where the element text is treated as a file name
            // rather than as styled text.
            bool bPropertiesSet = true;

            FontProperty fp = null;
            // Image children take precedence; Text and Font children are looked at only when there
            // is no Image.
            IEnumerable<XElement> subtitleTags = subtitleElement.Elements("Image");
            if (subtitleTags == null || subtitleTags.Count() == 0) // no Image, so we scan the dcsubttile for the text
            {
                // For Subtitle>Font>Text there are no direct Text children, so the Font elements
                // themselves become the tags, and their Text children are collected in the loop
                // below.
                subtitleTags = subtitleElement.Elements(FontTag);
                if (subtitleTags != null && subtitleTags.Count() > 0)
                {
                    // Reads the first Font child of the Subtitle into fp; the per-tag call in the
                    // loop can replace it again.
                    CheckFontElement(subtitleElement, ref fp, outer_fp);
                }
                if (subtitleElement.Elements("Text").Count() > 0)
                {
                    subtitleTags = subtitleElement.Elements("Text");
                }
                // In the text branch this sets bPropertiesSet to false, because Elements returns a
                // sequence, possibly empty, and not null.
                if (subtitleTags != null)
                {
                    bPropertiesSet = false;
                }
            }
            if (subtitleTags != null)
            {
                foreach (XElement tagElement in subtitleTags)
                {
                    // A tag that is a Font, or holds one, gets fresh properties from it; otherwise
                    // fp becomes a copy of outer_fp. The callers in this class pass a non-null
                    // outer_fp, so fp is set before fp.size is read below.
                    CheckFontElement(tagElement, ref fp, outer_fp);
                    List<XElement> listToProcess = new List<XElement>();
                    IEnumerable<XElement> textTags = tagElement.Elements("Text");
                    if (textTags != null && textTags.Count() > 0)
                    {
                        foreach (XElement textElement in tagElement.Elements("Text"))
                        {
                            listToProcess.Add(textElement);
                        }
                    }
                    else
                    {
                        // XElement.Value is never null, so a tag without Text children is itself
                        // processed as one line.
                        if (tagElement.Name == "Text" || tagElement.Value != null)
                        {
                            listToProcess.Add(tagElement);
                        }
                    }
                    foreach (XElement textElement in listToProcess)
                    {//Process text
                        // Each text element gets its own PositionAndStyle, but all of them go into
                        // the same paragraph p.
                        PositionAndStyle paragraphProperties = new PositionAndStyle();
                        //Default values from specification
                        paragraphProperties.PositioningMeasurementUnit = (int)PositionAndStyle.POSITION_UNIT.Percent;
                        paragraphProperties.XExtent = 100;
                        paragraphProperties.YExtent = 100;
                        // With the default size of 42, this gives 42 / 72, or about 0.583.
                        paragraphProperties.font_size = fp.size / 72;
                        paragraphProperties.fontUnitOfMeasurement = ((int)PositionAndStyle.POSITION_UNIT.Percent).ToString();
                        paragraphProperties.ForeColor = fp.color;
                        // The font file comes from the enclosing Font ID, looked up in the
                        // LoadFont map built by ProcessSubtitleReel.
                        if (sFontID != null && FontFileNames.ContainsKey(sFontID))
                        {
                            paragraphProperties.font_file = FontFileNames[sFontID];
                        }
                        XAttribute hPositionAttrib = textElement.AttributeIgnoreCase("Hposition");
                        // The value is truncated to an integer, so an Hposition of 12.7 becomes X
                        // 12; text that does not parse sets the error flag.
                        if (hPositionAttrib != null)
                        {
                            double hPos;
                            if (double.TryParse(hPositionAttrib.Value, out hPos))
                            {
                                paragraphProperties.X =(int)hPos;//Where to we maxp this value to? Should hposition be a percent based on video width?
                            }
                            else
                            {
                                bError = true;
                            }
                        }
                        // Halign is read after Hposition because the right case uses X: Hposition
                        // 10 with Halign right gives XExtent 90 and X 0. An unrecognised value
                        // such as justify is an error, and a missing one means Justify 0.
                        XAttribute hAlignAttrib = textElement.AttributeIgnoreCase("Halign");
                        if (hAlignAttrib != null)
                        {
                            if (hAlignAttrib.Value.ToLower() == "center")
                            {
                                paragraphProperties.Justify = 0; //We to to align the text in the middle of the subtitle region
                            }
                            else if (hAlignAttrib.Value.ToLower() == "left")
                            {
                                paragraphProperties.Justify = 1;
                            }
                            else if (hAlignAttrib.Value.ToLower() == "right")
                            {
                                paragraphProperties.Justify = 2;
                                paragraphProperties.XExtent = 100 - paragraphProperties.X;
                                paragraphProperties.X = 0;
                            }
                            else
                            {
                                bError = true;
                            }
                        }
                        else
                        {
                            paragraphProperties.Justify = 0;
                        }
                        // Follows the same truncation and error rule as Hposition.
                        XAttribute vPositionAttrib = textElement.AttributeIgnoreCase("Vposition");
                        if (vPositionAttrib != null)
                        {
                            double vPos;
                            if (double.TryParse(vPositionAttrib.Value, out vPos))
                            {
                                paragraphProperties.Y = (int)vPos;
                            }
                            else
                            {
                                bError = true;
                            }
                        }
                        // Valign is applied after Vposition and changes Y. Center adds 50, so
                        // Vposition 10 gives Y 60. Bottom flips it, so Vposition 10 gives Y 90.
                        // Top keeps Y, and top and bottom both set VerticalAlign 1. A missing
                        // Valign behaves like center.
                        XAttribute vAlignAttrib = textElement.AttributeIgnoreCase("Valign");
                        if (vAlignAttrib != null)
                        {
                            if (vAlignAttrib.Value.ToLower() == "center")
                            {
                                paragraphProperties.VerticalAlign = 3;
                                paragraphProperties.Y = 50 + paragraphProperties.Y;
                            }
                            else if (vAlignAttrib.Value.ToLower() == "top")
                            {
                                paragraphProperties.VerticalAlign = 1;
                            }
                            else if (vAlignAttrib.Value.ToLower() == "bottom")
                            {
                                paragraphProperties.VerticalAlign = 1;
                                paragraphProperties.Y = 100 - paragraphProperties.Y;
                            }
                            else
                            {
                                bError = true;
                            }
                        }
                        else
                        {
                            paragraphProperties.VerticalAlign = 3;
                            paragraphProperties.Y = 50 + paragraphProperties.Y;
                        }
                        // Zposition keeps its fractional part, unlike X and Y.
                        XAttribute zPositionAttrib = textElement.AttributeIgnoreCase("Zposition");
                        if (zPositionAttrib != null)
                        {
                            double zPos;
                            if (double.TryParse(zPositionAttrib.Value, out zPos))
                            {
                                paragraphProperties.Z = zPos;
                            }
                            else
                            {
                                bError = true;
                            }
                        }
                        string lineOfText = textElement.Value;
                        // Direction values are compared case-sensitively. The value rtl reverses
                        // the whole text character by character, so abc becomes cba; vertical only
                        // sets TextDirection and leaves the text as it is.
                        XAttribute directionAtrrib = textElement.AttributeIgnoreCase("Direction");
                        if (directionAtrrib != null)
                        {
                            if (directionAtrrib.Value == "rtl")
                            {
                                lineOfText = new string(textElement.Value.Reverse().ToArray());
                            }
                            else if (directionAtrrib.Value == "vertical")
                            {
                                paragraphProperties.TextDirection = (int)eTextDirection.vertical_lr_tb;
                            }
                        }
                        if (lineOfText != null)
                        {
                            // In image mode the text is a file name resolved against the folder of
                            // sFilename, and a path outside that folder leaves Text null and so
                            // causes an error. Both the paragraph properties and the whole
                            // subtitle are switched to FontX.
                            if (bPropertiesSet)
                            {
                                paragraphProperties.Text = FormFilename(lineOfText, sFilename);
                                paragraphProperties.SubtitleType = (int)Subtitle.SUBTITLE_TYPE.FontX;
                                m_subtitle.SubtitleType = (int)Subtitle.SUBTITLE_TYPE.FontX;
                            }
                            else
                            {//Add decode support to Text Attributes
                                StringBuilder textBuilder = new StringBuilder();
                                #region Process Ruby
                                // Ruby children turn on UseGrid for the whole subtitle and rebuild
                                // the line from the child nodes in document order, so the text
                                // around each Ruby element keeps its place.
                                IEnumerable<XElement> rubyList = textElement.Elements("Ruby");
                                if (rubyList != null && rubyList.Count() > 0)
                                {
                                    m_subtitle.UseGrid = true;

                                    foreach (XNode node in textElement.Nodes())
                                    {
                                        // Every child element is examined, and one without both Rb
                                        // and Rt adds nothing to the line.
                                        if (node.NodeType == System.Xml.XmlNodeType.Element) // Ruby node?
                                        {
                                            // Defaults used when the Rt attributes are absent:
                                            // size 0.5, position 0, offset 0 and spacing 0.
                                            double dblRubySize = 0.5;
                                            int position = 0;
                                            double dblOffset = 0;
                                            double dblSpacing = 0;

                                            // Parsing the node's XML again gives an XElement that
                                            // can be queried for Rb and Rt.
                                            XElement xElement = XElement.Parse(node.ToString()); // Get the raw XML for this node
                                            XElement xRubyBase = xElement.Element("Rb");
                                            XElement xRubyText = xElement.Element("Rt");
                                            if (xRubyBase != null && xRubyText != null)
                                            {
                                                string rubyBaseText = xRubyBase.Value;
                                                string rubyText = xRubyText.Value;
                                                if (rubyBaseText != null && rubyText != null)
                                                {
                                                    XAttribute rubySizeAttrib = xRubyText.AttributeIgnoreCase("Size");
                                                    XAttribute rubyPositionAttrib = xRubyText.AttributeIgnoreCase("Position");
                                                    XAttribute rubyOffsetAttrib = xRubyText.AttributeIgnoreCase("Offset");
                                                    XAttribute rubySpacingAttrib = xRubyText.AttributeIgnoreCase("Spacing");
                                                    
                                                    if (rubySizeAttrib != null && rubySizeAttrib.Value != null)
                                                    {
                                                        // An em suffix in any letter case is removed before
                                                        // parsing, so 0.5em and 0.5EM both give 0.5; a value
                                                        // that still does not parse sets the error flag and
                                                        // leaves 0.
                                                        string valueToProcess = rubySizeAttrib.Value.Trim();
                                                        if (valueToProcess.ToLower().EndsWith("em"))
                                                        {
                                                            valueToProcess = valueToProcess.Substring(0, valueToProcess.Length - 2);
                                                        }
                                                        if (!double.TryParse(valueToProcess, out dblRubySize))
                                                        {
                                                            bError = true;
                                                        }
                                                    }
                                                    if (rubyOffsetAttrib != null && rubyOffsetAttrib.Value != null)
                                                    {
                                                        string valueToProcess = rubyOffsetAttrib.Value.Trim();
                                                        if (valueToProcess.ToLower().EndsWith("em"))
                                                        {
                                                            valueToProcess = valueToProcess.Substring(0, valueToProcess.Length - 2);
                                                        }
                                                        if (!double.TryParse(valueToProcess, out dblOffset))
                                                        {
                                                            bError = true;
                                                        }
                                                    }
                                                    // Only the exact lowercase values before (0) and
                                                    // after (1) are accepted; anything else is an error.
                                                    if (rubyPositionAttrib != null)
                                                    {
                                                        if (rubyPositionAttrib.Value == "before")
                                                        {
                                                            position = 0;
                                                        }
                                                        else if (rubyPositionAttrib.Value == "after")
                                                        {
                                                            position = 1;
                                                        }
                                                        else
                                                        {
                                                            bError = true;
                                                        }
                                                    }
                                                    if (rubySpacingAttrib != null && rubySpacingAttrib.Value != null)
                                                    {
                                                        string valueToProcess = rubySpacingAttrib.Value.Trim();
                                                        if (valueToProcess.ToLower().EndsWith("em"))
                                                        {
                                                            valueToProcess = valueToProcess.Substring(0, valueToProcess.Length - 2);
                                                        }
                                                        if (!double.TryParse(valueToProcess, out dblSpacing))
                                                        {
                                                            bError = true;
                                                        }
                                                    }
                                                    // N2 formatting follows the current culture. With
                                                    // size 0.5, position after, offset 0 and spacing 0,
                                                    // an Rb of A and an Rt of b produce
                                                    // <rt(0.50,1,0.00,0.00)b>A</rt>.
                                                    string attributes = dblRubySize.ToString("N2") + "," + position.ToString() + "," + dblOffset.ToString("N2") + "," + dblSpacing.ToString("N2");
                                                    textBuilder.Append("<rt(" + attributes + ")" + rubyText + ">" + rubyBaseText + "</rt>");
                                                }
                                            }
                                        }
                                        else if (node.NodeType == System.Xml.XmlNodeType.Text)
                                        {
                                            // XNode.ToString on a text node keeps the XML
                                            // escaping, so "&" is appended as "&amp;".
                                            textBuilder.Append(node.ToString());
                                        }
                                    }
                                    // The rebuilt line replaces the plain element value only when
                                    // Ruby was present.
                                    lineOfText = textBuilder.ToString();
                                }
                                #endregion Process Ruby

                                // Style tags are nested with italics innermost and colour
                                // outermost, so italic white Hello becomes
                                // <fg(255,255,255)><i>Hello</i></fg>. Alpha is not written into
                                // the fg tag.
                                textBuilder = new StringBuilder(lineOfText);
                                if (fp.italics)
                                {
                                    textBuilder.Insert(0, "<i>");
                                    textBuilder.Append("</i>");
                                }
                                if (fp.underlined)
                                {
                                    textBuilder.Insert(0, "<u>");
                                    textBuilder.Append("</u>");
                                }
                                if (fp.bold)
                                {
                                    textBuilder.Insert(0, "<b>");
                                    textBuilder.Append("</b>");
                                }
                                if (fp.color != null)
                                {
                                    textBuilder.Insert(0, "<fg(" + fp.color.Value.R + "," + fp.color.Value.G + "," + fp.color.Value.B + ")>");
                                    textBuilder.Append("</fg>");
                                }

                                //for back compatibility, we will put this text to be the residual.
                                paragraphProperties.Text = textBuilder.ToString();
                            }
                            // In the text branch Text is always a built string, so this catches
                            // only image paths that FormFilename rejected.
                            if (paragraphProperties.Text == null)
                            {
                                bError = true; // No text
                            }
                        }
                        // bError is shared with everything parsed earlier in this Subtitle, so
                        // after the first failure no further properties are added and the
                        // paragraph is dropped.
                        if (!bError)
                        {
                            if (p.properties == null)//One Text element per Paragraph will be implemented until properties are created per text element
                            {
                                p.properties = new List<PositionAndStyle>();
                            }
                            p.properties.Add(paragraphProperties);
                        }
                    }
                }
            }
            // A paragraph is added for each Subtitle element, carrying one PositionAndStyle per
            // processed text element, or no properties list when no text was found.
            if (!bError)
            {
                this.m_subtitle.Paragraphs.Add(p);
            }
            return bError;
        }
        /// <summary>
        /// Set font properties. The function returns error if one if the Font attributes cannot be parsed
        /// </summary>
        /// <param name="element">Font element</param>
        /// <param name="fp">properties to be set</param>
        /// <param name="defaultFont">the inherited properties from the subtitle list</param>
        /// <returns></returns>
        private bool CheckFontElement(XElement element, ref FontProperty fp, FontProperty defaultFont)
        {
            // The first Font child of element takes precedence over element itself being a Font. A
            // Font found this way replaces fp with fresh defaults, so the attributes it leaves out
            // fall back to 42 and white, not to defaultFont. With no Font, fp becomes a copy of
            // defaultFont, or is left untouched when defaultFont is null.
            bool bError = false;
            IEnumerable<XElement> fontTags = element.Elements(FontTag);
            XElement fontTag = null;
            if (fontTags.Count() > 0)
            {
                fontTag = fontTags.ElementAt(0);
            }
            else if (element.Name == FontTag)
            {
                fontTag = element;
            }
            if (fontTag != null)
            {
                fp = new FontProperty();
                XAttribute fontItalicAttrib = fontTag.AttributeIgnoreCase("Italic");
                // Only yes, in any letter case, turns the flag on; any other value turns it off,
                // and a missing attribute keeps the default of off.
                if (fontItalicAttrib != null)
                {
                    if (fontItalicAttrib.Value.ToLower() == "yes")
                    {
                        fp.italics = true;
                    }
                    else
                    {
                        fp.italics = false;
                    }
                }
                XAttribute fontUnderlineAttrib = fontTag.AttributeIgnoreCase("Underlined");
                if (fontUnderlineAttrib != null)
                {
                    if (fontUnderlineAttrib.Value.ToLower() == "yes")
                    {
                        fp.underlined = true;
                    }
                    else
                    {
                        fp.underlined = false;
                    }
                }
                XAttribute fontWeightAttrib = fontTag.AttributeIgnoreCase("Weight");
                if (fontWeightAttrib != null)
                {
                    if (fontWeightAttrib.Value.ToLower() == "bold")
                    {
                        fp.bold = true;
                    }
                    else
                    {
                        fp.bold = false;
                    }
                }
                XAttribute fontColourAttrib = fontTag.AttributeIgnoreCase("Color");
                if (fontColourAttrib != null)
                {
                    fp.color = GetRGBColourFromStringColour(fontColourAttrib.Value);
                }

                // Size is taken from element as passed in and must be a whole number, so 42.5 sets
                // the error flag and leaves the size at 42.
                XAttribute fontSizeAttrib = element.Attribute("Size");
                if (fontSizeAttrib != null)
                {
                    int fontSize;
                    if (!int.TryParse(fontSizeAttrib.Value, out fontSize))
                    {
                        bError = true;
                    }
                    else
                    {
                        fp.size = fontSize;
                    }
                }
            }
            else if (defaultFont != null)
            {
                fp = defaultFont.Clone();
            }
            return bError;
        }
        /// <summary>
        /// Unescapes the five XML entities, reverses the characters and escapes them again. The
        /// &amp; is escaped first so that the ampersands of the new entities are not escaped twice.
        /// For example, a&amp;amp;b becomes b&amp;amp;a, and null gives null.
        /// </summary>
        private string ReverseChars(string sSource)
        {
            if (sSource != null)
            {
                char[] chars = sSource.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&").Replace("&quot;", "\"").Replace("&apos;", "'").ToCharArray();
                Array.Reverse(chars);
                string sResult = new string(chars);
                return sResult.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
            }
            return null;
        }
        /// <summary>
        /// Form the full path of the filename if needed.
        /// </summary>
        /// <param name="sText">Can be either the pure filename or the full path</param>
        /// <param name="sFilename">Main xml filename</param>
        /// <returns></returns>
        private string FormFilename(string sText, string sFilename)
        {
            // Only the part after the last colon is kept and joined to the folder of sFilename:
            // with sFilename /reels/r1.xml, urn:x:fonts/a.ttf gives /reels/fonts/a.ttf. A path
            // that resolves outside that folder, such as ../a.ttf, gives null, and so does a null
            // argument.
            if (sText != null && sFilename != null)
            {
                string[] filenameParts = sText.Split(':');
                string sFolder = Path.GetDirectoryName(sFilename);
                string sPath = Path.Combine(sFolder, filenameParts[filenameParts.Length - 1]);
                if (!IsWithinFolder(sPath, sFolder))
                {
                    return null;
                }
                return sPath;
            }
            return null;
        }
        private static bool IsWithinFolder(string sPath, string sFolder)
        {
            // Both paths are made absolute and stripped of trailing separators. A separator is
            // appended before the prefix test, so /reels2/x is not taken to be inside /reels. The
            // folder itself counts as inside, case is ignored, and an empty folder means the
            // current directory.
            string folder = Path.GetFullPath(string.IsNullOrEmpty(sFolder) ? "." : sFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string full = Path.GetFullPath(sPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(full, folder, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
        private static Color GetRGBColourFromStringColour(string color)
        {
            // A null string gives Transparent.
            if (color == null)
            {
                return Color.Transparent;
            }
            color = color.ToLower();
            // The whole string must be hex digits. Six digits are read as RGB with full opacity,
            // while eight put alpha first, so 80ff0000 gives red with alpha 128. Any other length,
            // such as fff, gives Transparent.
            if (Regex.IsMatch(color, @"\A\b[0-9a-fA-F]+\b\Z"))
            {
                if (color.Length == 6 || color.Length == 8)
                {
                    int red, green, blue;
                    int alpha = -1;
                    try
                    {
                        int offset = 0;
                        if (color.Length == 8)
                        {
                            alpha = Convert.ToInt32(color.Substring(0, 2), 16);
                            offset = 2;
                        }
                        red = Convert.ToInt32(color.Substring(0 + offset, 2), 16);
                        green = Convert.ToInt32(color.Substring(2 + offset, 2), 16);
                        blue = Convert.ToInt32(color.Substring(4 + offset, 2), 16);
                    }
                    catch (Exception)
                    {
                        red = 255;
                        green = 255;
                        blue = 255;
                        alpha = 255;
                    }
                    if (alpha > -1)
                    {
                        return Color.FromArgb(alpha, red, green, blue);
                    }
                    return Color.FromArgb(red, green, blue);
                }
                return Color.Transparent;
            }

            // Expects the form rgba(...), with the first number read as alpha and the returned
            // colour built from the next three only, so rgba(128,255,0,0) gives opaque red. Any
            // parse failure gives white.
            if (color.StartsWith("rgba"))
            {
                string[] rgba = color.Substring(5, color.Length - 6).Split(',');
                int red, green, blue, alpha;
                try
                {
                    alpha = int.Parse(rgba[0]);
                    red = int.Parse(rgba[1]);
                    green = int.Parse(rgba[2]);
                    blue = int.Parse(rgba[3]);
                }
                catch (Exception)
                {
                    red = 255;
                    green = 255;
                    blue = 255;
                    alpha = 255;
                }
                return Color.FromArgb(red, green, blue);
            }
            // For example, rgb(0,128,255) gives red 0, green 128 and blue 255; a parse failure
            // gives white.
            if (color.StartsWith("rgb"))
            {
                string[] rgb = color.Substring(4, color.Length - 5).Split(',');
                int red, green, blue;
                try
                {
                    red = int.Parse(rgb[0]);
                    green = int.Parse(rgb[1]);
                    blue = int.Parse(rgb[2]);
                }
                catch (Exception)
                {
                    red = 255;
                    green = 255;
                    blue = 255;
                }
                return Color.FromArgb(red, green, blue);
            }
            // Named colours map to System.Drawing values, in which Green is 0,128,0; an
            // unrecognised name gives Transparent.
            if (color == "black" || color == "000000")
                return Color.Black;
            if (color == "red" || color == "ff0000")
                return Color.Red;
            if (color == "green" || color == "00ff00")
                return Color.Green;
            if (color == "yellow" || color == "ffff00")
                return Color.Yellow;
            if (color == "blue" || color == "0000ff")
                return Color.Blue;
            if (color == "magenta" || color == "ff00ff")
                return Color.Magenta;
            if (color == "cyan" || color == "00ffff")
                return Color.Cyan;
            return Color.Transparent;
        }
    }
}
