/*
 * Writes subtitle tracks into a text file made of bracketed section headers, each followed by
 * key=value lines and a blank line. A caller builds the writer with a path, and ConvertToAST
 * drives the rest: OpenFile opens the shared StreamWriter, WriteGlobalTrackDetails writes one
 * [Track_N] section, one WriteCaption call writes each timed entry, and CloseFile releases the
 * file. Every Write method uses that one writer field, so the calls must come between a successful
 * OpenFile and CloseFile. There are two parallel paths, one for ASTSubtitle with
 * ASTSubtitleProperty and one for Subtitle with Paragraph and PositionAndStyle. The static
 * WriteCaptionAsString builds a similar caption block in memory instead, with braces around its
 * time range.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.SubtitleFormats;
using IXVELIO.Util;

namespace SubtitleConverter.Converters
{
	/// <summary>
	/// Summary description for ASTFileWriter.	
	/// </summary>
	public class ASTFileWriter
	{
		/// <summary>
		/// Written as the Type or Language value when the source gives none, so the key is never
		/// left out of a track section.
		/// </summary>
		public const string sUnknown = "Unknown";

		/// <summary>
		/// Set once by the constructor and reopened by every OpenFile call, so several tracks can
		/// go to the same path in turn.
		/// </summary>
		private string m_sFileName;
		/// <summary>
		/// Null before OpenFile, after CloseFile, and after an open that failed on first use. The
		/// Write methods use it without a null check, so calling them in those states throws
		/// NullReferenceException.
		/// </summary>
		private StreamWriter m_file;

		/// <summary>
		/// Kept private so that every instance must be built with a file name.
		/// </summary>
		private ASTFileWriter() { }

		/// <param name="sFileName">Filename to write to</param>
		public ASTFileWriter(string sFileName)
		{
			m_sFileName = sFileName;
		}

		/// <summary>
		/// The finalizer is empty and does not close the writer; the file is released only by
		/// CloseFile.
		/// </summary>
		~ASTFileWriter()
		{
		}

		public void CloseFile()
		{
			// The null check and the reset below let CloseFile run more than once. ConvertToAST
			// relies on this: for a null subtitle it closes the file and then closes again in its
			// finally block.
			if (m_file != null)
			{
				m_file.Close();
				m_file = null;
			}
		}

		/// <param name="bAppend">True if need to append to the file</param>
		/// <returns>True if the file opened successfully</returns>
		public bool OpenFile(bool bAppend = false )
		{

            // Any exception from opening, such as a missing folder, a denied path or a locked
            // file, is swallowed and reported as false. m_file then keeps whatever it held before.
            bool bSuccess = true;

            try
			{
                // bAppend false truncates or creates the file, and true adds to its end.
                // Encoding.UTF8 makes the writer emit a UTF-8 byte order mark when it writes at
                // the start of the stream.
                m_file = new StreamWriter(m_sFileName, bAppend, System.Text.Encoding.UTF8);
			}
			catch (Exception)
			{
				bSuccess = false;
			}

			return bSuccess;
		}

        /// <summary>
        /// Writes the header section for one track, for example iTrackNumber 2 gives "[Track_2]",
        /// and ends it with a blank line. Only Type="" is replaced with Unknown here: a null Type
        /// writes a bare "Type=", because concatenating null adds nothing.
        /// </summary>
        public void WriteGlobalTrackDetails(ASTSubtitle subtitle, int iTrackNumber)
        {
            this.m_file.WriteLine("[Track_" + iTrackNumber.ToString() + "]");
            this.m_file.WriteLine("Filename=" + subtitle.fileName);
            if (subtitle.Type != "")
            {
                this.m_file.WriteLine("Type=" + subtitle.Type);
            }
            else
            {
                this.m_file.WriteLine("Type=" + ASTFileWriter.sUnknown);
            }

            this.m_file.WriteLine("MaxColumns=" + subtitle.MaxCols.ToString());
            this.m_file.WriteLine("MaxRows=" + subtitle.MaxRows.ToString());
            this.m_file.WriteLine("FontFamily=" + subtitle.FontFamily);
            // FontFile is optional; the key is left out when the value is null or empty.
            if (string.IsNullOrEmpty(subtitle.FontFile) == false)
            {
                this.m_file.WriteLine("FontFile=" + subtitle.FontFile);
            }
            this.m_file.WriteLine("FontSize=" + subtitle.FontSize.ToString());
            this.m_file.WriteLine("FontUnits=" + subtitle.FontSizeUnitMeasurement.ToString());
            // Colours are written as decimal R,G,B with alpha dropped, so Color.Red becomes
            // "FontColor=255,0,0".
            this.m_file.WriteLine("FontColor=" + subtitle.FontColor.R.ToString() + "," + subtitle.FontColor.G.ToString() + "," + subtitle.FontColor.B.ToString());

            // System.Drawing.Color equality also compares the known-colour identity. A zero-alpha
            // colour built with FromArgb is not equal to Color.Transparent, so it takes the else
            // branch and is written as opaque.
            if (subtitle.BackColor == Color.Transparent)
            {
                // A transparent background is written as fixed black with the transparency flag
                // set, whatever its stored RGB is.
                this.m_file.WriteLine("BackColor=0,0,0");
                this.m_file.WriteLine("BackTransparent=1");
            }
            else
            {
                this.m_file.WriteLine("BackColor=" + subtitle.BackColor.R.ToString() + "," + subtitle.BackColor.G.ToString() + "," + subtitle.BackColor.B.ToString());
                this.m_file.WriteLine("BackTransparent=0");
            }

            // Booleans are written as 1 or 0. The same convention is used for every flag in this
            // file.
            this.m_file.WriteLine("Bold=" + (subtitle.Bold ? 1 : 0).ToString());
            this.m_file.WriteLine("Italics=" + (subtitle.Italics ? 1 : 0).ToString());
            this.m_file.WriteLine("Underlined=" + (subtitle.Underlined ? 1 : 0).ToString());
            // Unlike Type above, Language treats null and empty alike and writes Unknown for both.
            this.m_file.WriteLine("Language=" + ((string.IsNullOrEmpty(subtitle.Language)) ? ASTFileWriter.sUnknown : subtitle.Language));
            this.m_file.WriteLine("UseSafeArea=" + (subtitle.UseSafeArea ? "1" : "0" ));
            this.m_file.WriteLine("UseGrid=" + (subtitle.UseGrid ? "1" : "0" ));
            this.m_file.WriteLine("Graphics=" + subtitle.SubtitleType.ToString());

            this.m_file.WriteLine();
        }
        /// <summary>
        /// Gives the bare file name of FileName2 in brackets, for example "C:\subs\a.srt" gives
        /// "[a.srt]". It returns an empty string when EncryptedDCP is set, so no source name is
        /// added to the Type line.
        /// </summary>
        private string GetSubtitleSrcFile( Dorvorio.SubtitleEdit.Logic.Subtitle subtitle)
        {
            if (!subtitle.EncryptedDCP)
                return "[" + System.IO.Path.GetFileName(subtitle.FileName2) + "]";

            return "";
        }
        /// <summary>
        /// Works like the ASTSubtitle overload but writes more keys. It builds Type from
        /// FriendlyName2 and adds FontSizeRatioOfScreenHeight, ColorKey and EncryptedKey. It also
        /// writes an opaque background as AlphaBackColor with its alpha.
        /// </summary>
        public void WriteGlobalTrackDetails( Dorvorio.SubtitleEdit.Logic.Subtitle subtitle, int iTrackNumber)
        {
            this.m_file.WriteLine("[Track_" + iTrackNumber.ToString() + "]");
            this.m_file.WriteLine("Filename=" + subtitle.FileName2);
            if (subtitle.FriendlyName2 != "")
            {
                string ccType = "";
                // FriendlyName2 is split on '|'. For "Main|Extra" with Language "en" and FileName2
                // "/a/b.srt", it writes "Type=Main (Language : en) [b.srt]" and then
                // "CCType=Extra". With no '|', the whole name is the type and no CCType line
                // follows; parts after the second are ignored.
                var strTemp = subtitle.FriendlyName2.Split(new char[] {'|'});
                if (strTemp != null && strTemp.Length > 1)
                {
                    ccType = strTemp[0];
                }
                else
                {
                    ccType = subtitle.FriendlyName2;
                }

                this.m_file.WriteLine("Type=" + ccType + $" (Language : {(string.IsNullOrEmpty(subtitle.Language)?sUnknown:subtitle.Language)}) " + GetSubtitleSrcFile(subtitle));

                if (strTemp != null && strTemp.Length  > 1)
                {
                    this.m_file.WriteLine("CCType=" + strTemp[1]);
                }
            }
            else
            {
                this.m_file.WriteLine("Type=" + ASTFileWriter.sUnknown);
            }

            this.m_file.WriteLine("MaxColumns=" + subtitle.MaxCols.ToString());
            this.m_file.WriteLine("MaxRows=" + subtitle.MaxRows.ToString());
            this.m_file.WriteLine("FontFamily=" + subtitle.FontFamily);
            if (string.IsNullOrEmpty(subtitle.FontFile) == false)
            {
                this.m_file.WriteLine("FontFile=" + subtitle.FontFile);
            }
            this.m_file.WriteLine("FontSize=" + subtitle.FontSize.ToString());
            this.m_file.WriteLine("FontUnits=" + subtitle.FontSizeUnitMeasurement.ToString());
            this.m_file.WriteLine("FontColor=" + subtitle.FontColor.R.ToString() + "," + subtitle.FontColor.G.ToString() + "," + subtitle.FontColor.B.ToString());
            this.m_file.WriteLine("FontSizeRatioOfScreenHeight=" + subtitle.FontSizeRatioOfScreenHeight.ToString());

            if (subtitle.BackColor == Color.Transparent)
            {
                this.m_file.WriteLine("BackColor=0,0,0");
                this.m_file.WriteLine("BackTransparent=1");
            }
            else
            {
                // Alpha comes first here, so a half-transparent red is written as
                // "AlphaBackColor=128,255,0,0". The transparent branch above still writes the
                // plain BackColor key, so a reader of this section must handle either key.
                this.m_file.WriteLine("AlphaBackColor=" + subtitle.BackColor.A.ToString() + "," + subtitle.BackColor.R.ToString() + "," + subtitle.BackColor.G.ToString() + "," + subtitle.BackColor.B.ToString());
                this.m_file.WriteLine("BackTransparent=0");
            }

            this.m_file.WriteLine("Bold=" + (subtitle.Bold ? 1 : 0).ToString());
            this.m_file.WriteLine("Italics=" + (subtitle.Italics ? 1 : 0).ToString());
            this.m_file.WriteLine("Underlined=" + (subtitle.Underlined ? 1 : 0).ToString());
            this.m_file.WriteLine("Language=" + ((string.IsNullOrEmpty(subtitle.Language)) ? sUnknown : subtitle.Language));
            this.m_file.WriteLine("UseSafeArea=" + (subtitle.UseSafeArea ? "1" : "0"));
            this.m_file.WriteLine("UseGrid=" + (subtitle.UseGrid ? "1" : "0"));
            this.m_file.WriteLine("Graphics=" + subtitle.SubtitleType.ToString());

            // Only the RGB part of the colour key is written; its alpha is dropped like the other
            // colours.
            Color tempColour = subtitle.colorKey;

            this.m_file.WriteLine("ColorKey=" + tempColour.R.ToString() + "," + tempColour.G.ToString() + "," + tempColour.B.ToString() );
            this.m_file.WriteLine("EncryptedKey=" + subtitle.EncryptedKey);
            this.m_file.WriteLine();
        }
        /// <summary>
        /// A holder for inline style values. Each nullable member starts null so that a value that
        /// was never set can be told apart from an explicit false, zero or colour. fontUnit is a
        /// plain int and starts at 0.
        /// </summary>
        private class TagAttributes
        {
            public string fontFamily { get; set; }
            public Color? fontColor { get; set; }
            public int? fontSize { get; set; }
            public int fontUnit { get; set; }
            public bool? bold { get; set; }
            public bool? italics { get; set; }
            public bool? underlined { get; set; }
            /// <summary>
            /// Tag names are listed in lower case, with "ul" for underline. This matches the
            /// &lt;ul&gt; spelling that the caption writers convert &lt;u&gt; into.
            /// </summary>
            public static string[] tagNames = { "fontfamily", "fontsize", "fontcolor", "b", "i", "ul" };

            public TagAttributes()
            {
                this.fontFamily = null;
                this.fontColor = null;
                this.fontSize = null;
                this.fontUnit = 0;
                this.bold = null;
                this.italics = null;
                this.underlined = null;
            }
        }

        /// <summary>
        /// Turns a decimal comma into a point, for example "00:00:01,500" gives "00:00:01.500".
        /// Every comma in the string is replaced, and a null argument throws, so callers check
        /// their times for null first.
        /// </summary>
        private static string ReplaceCommasWithPoints( string sString)
        {
            return sString.Replace(',', '.');
        }
		/// <summary>
		/// This routine removes the carriage return on the last position
		/// as DACASTSubtitleProperty text strings appear to require this
		/// </summary>
		/// <param name="sText"></param>
		/// <returns></returns>
		private static string RemoveCarriageReturnOnLastPosition(string sText)
		{
			string sNew = sText;

			// Removes only one trailing CRLF: "a\r\nb\r\n" gives "a\r\nb", while a lone trailing
			// "\n" is kept. The length check protects the index Length-2. Callers run this before
			// turning CRLF into \N, so the written text does not end with a stray \N.
			if (sNew != null && sNew.Length > 1 && sNew[sNew.Length-2] == '\r' && sNew[sNew.Length-1] == '\n')
			{
				sNew = sNew.Substring(0,sNew.Length-2);
			}

			return sNew;
		}
		

		/// <param name="property"></param>
        /// <param name="bIgnorePositioning"></param>
        /// <param name="bStripTags"></param>
        /// <param name="bUseSafeArea"></param>
        public void WriteCaption(ASTSubtitleProperty property, bool bIgnorePositioning, bool bStripTags, bool bUseSafeArea)
        {
            
            // A null property writes nothing. Otherwise it writes one caption section, with its
            // time header, display mode, colours, text, position and font keys, ended by a blank
            // line.
            if (property != null)
            {
                string sStartTime = property.BeginTime;
                string sEndTime = property.EndTime;

                // Don't save entries without begin and end times
                if (sStartTime == null || sEndTime == null)
                    return;

                // The header holds both times separated by a hyphen, for example
                // "[00:00:01.500-00:00:03.000]".
                this.m_file.WriteLine("[" + ReplaceCommasWithPoints(sStartTime) + "-" + ReplaceCommasWithPoints(sEndTime) + "]");
                // RolledUp is 1 only when the flag is set and the display format is ROLL; a
                // rolled-up flag under any other format writes 0.
                this.m_file.WriteLine("RolledUp=" + ((property.RolledUp && property.DisplayFormat == ASTSubtitleProperty.CaptioningMode608.ROLL) ? "1" : "0"));
                // A display format other than the four listed here writes no DisplayFormat line at
                // all.
                switch (property.DisplayFormat)
                {
                    case ASTSubtitleProperty.CaptioningMode608.NONE:
                        this.m_file.WriteLine("DisplayFormat=None");
                        break;

                    case ASTSubtitleProperty.CaptioningMode608.PAINT_ON:
                        this.m_file.WriteLine("DisplayFormat=Paint On");
                        break;

                    case ASTSubtitleProperty.CaptioningMode608.POP_ON:
                        this.m_file.WriteLine("DisplayFormat=Pop On");
                        break;


                    case ASTSubtitleProperty.CaptioningMode608.ROLL:
                        this.m_file.WriteLine("DisplayFormat=Roll Up");
                        break;

                }
				// Unlike the track header, the real RGB is written here even when the colour is
				// transparent. Color.Transparent is white with zero alpha, so it gives
				// "BackColor=255,255,255" followed by "BackTransparent=1".
				if (property.background_colour != null)
				{
					this.m_file.WriteLine("BackColor=" + property.background_colour.Value.R.ToString() + "," + property.background_colour.Value.G.ToString() + "," + property.background_colour.Value.B.ToString());

					if (property.background_colour == Color.Transparent)
					{
						this.m_file.WriteLine("BackTransparent=1");
					}
					else
					{
						this.m_file.WriteLine("BackTransparent=0");
					}
				}

				if (property.region_background_colour != null)
				{
					this.m_file.WriteLine("RegionBackColor=" + property.region_background_colour.Value.R.ToString() + "," + property.region_background_colour.Value.G.ToString() + "," + property.region_background_colour.Value.B.ToString());

					if (property.region_background_colour == Color.Transparent)
					{
						this.m_file.WriteLine("RegionBackTransparent=1");
					}
					else
					{
						this.m_file.WriteLine("RegionBackTransparent=0");
					}
				}

                // When bStripTags is set, the result of strings.StripTagsCharArray is stored back
                // into property.Text, so the caller's object changes. A null Text is also replaced
                // with "" on the object itself.
                if (property.Text != null)
                {
                    if (bStripTags)
                        property.Text = strings.StripTagsCharArray(property.Text.Replace("<u>", "<ul>").Replace("</u>", "</ul>"));
                }
                else
                {
                    property.Text = "";
                }
                this.m_file.WriteLine("Orientation=" + property.Orientation.ToString());
                string astText = property.Text;
                if (astText != null)
                {
                    // <u> is renamed to <ul> so that underline uses the same spelling as the tag
                    // the code adds below.
                    astText = astText.Replace("<u>", "<ul>").Replace("</u>", "</ul>");
                }
                else
                {
                    astText = "";
                }

                // The style tags are added after any stripping, so they survive bStripTags. They
                // nest with underline innermost: "hi" with all three flags becomes
                // "<b><i><ul>hi</ul></i></b>".
                if (property.Underlined)
                {
                    astText = "<ul>" + astText + "</ul>";
                }

                if (property.Italics)
                {
                    astText = "<i>" + astText + "</i>";
                }

                if (property.Bold)
                {
                    astText = "<b>" + astText + "</b>";
                }
                // Line breaks become a literal \N so the text stays on one line of the file. For
                // example "a\r\nb\r\n" is written as "Text=a\Nb". A lone "\n" is not converted.
                this.m_file.WriteLine("Text=" + ASTFileWriter.RemoveCarriageReturnOnLastPosition(astText).Replace("\r\n", "\\N"));
                    
                if (property.Error != null)
                {
                    this.m_file.WriteLine("Error=" + property.Error);
                }

                // An X of -1 counts as no position, just as bIgnorePositioning does. The caption
                // then gets a default box in unit 0: 0,0,100,100 in safe-area mode and 10,10,80,80
                // otherwise.
                if (bIgnorePositioning || property.X == -1)
                {
                    this.m_file.WriteLine("PositionUnits=0");
                    if (bUseSafeArea == true)
                    {
                        this.m_file.WriteLine("Position=0,0,100,100");
                    }
                    else
                    {
                        this.m_file.WriteLine("Position=10,10,80,80");
                    }
                    this.m_file.WriteLine("Justify=0"); // Start alignment
                    this.m_file.WriteLine("DisplayAlign=2"); // Bottom alignment
                }
                else
                {
                    if (property.Justify != null)
                    {
                        this.m_file.WriteLine("Justify=" + property.Justify.ToString());
                    }
                    // A YExtent of -1 forces a centred DisplayAlign over any VerticalAlign. The
                    // Position line below still writes -1 as the height, unlike the Paragraph
                    // overload, which fills it in.
                    if ( property.YExtent == -1 )
                    {
                        this.m_file.WriteLine("DisplayAlign=1"); // Center
                    }
                    else if (property.VerticalAlign != null)
                    {
                            this.m_file.WriteLine("DisplayAlign=" + property.VerticalAlign.ToString());

                    }

                    this.m_file.WriteLine("PositionUnits=" + property.PositioningMeasurementUnit.ToString());
                    this.m_file.WriteLine("Position=" + property.X.ToString() + "," + property.Y.ToString() + "," + property.XExtent.ToString() + "," + property.YExtent.ToString());
                }

                // The font keys are written only when a value is set, so the caption otherwise
                // keeps the track defaults from WriteGlobalTrackDetails.
                if (!string.IsNullOrEmpty(property.font_file))
                {
                    this.m_file.WriteLine("FontFile=" + property.font_file);
                }

                if (property.font_family != null)
                {
					this.m_file.WriteLine("FontFamily=" + property.font_family);
                }
                
                if (property.font_size != null)
				{
					this.m_file.WriteLine("FontSize=" + property.font_size.ToString());
                }

                if (property.fontUnitOfMeasurement != null)
                {
                    this.m_file.WriteLine("FontUnits=" + property.fontUnitOfMeasurement.ToString());
                }
				
				if (property.ForeColor.HasValue)
				{
					this.m_file.WriteLine("FontColor=" + property.ForeColor.Value.R.ToString() + "," + property.ForeColor.Value.G.ToString() + "," + property.ForeColor.Value.B.ToString());
				}

                // The blank line ends the caption section, just as it ends the track section.
                this.m_file.WriteLine();
            }

        }

		/// <param name="paragraph"></param>
		/// <param name="bIgnorePositioning"></param>
		/// <param name="bUseSafeArea"></param>
		public void WriteCaption(Paragraph paragraph, bool bIgnorePositioning, bool bUseSafeArea)
		{

			// Writes one section for each PositionAndStyle, and each section repeats the
			// paragraph's time header. A paragraph with no properties is written as one plain-text
			// section by the else branch at the end.
			if (paragraph.properties != null)
            {
				foreach( PositionAndStyle property in paragraph.properties )
				{
					// The time pair is chosen in this order: OffsetStartTime and OffsetEndTime,
					// then OffsetStartTC and OffsetEndTC, then StartTC and EndTC, and finally
					// StartTime and EndTime. Both values of a pair must be non-null for it to be
					// used.
					if (paragraph.OffsetStartTime != null && paragraph.OffsetEndTime != null)
					{
						// A time whose text starts with '-', such as "-00:00:01.000", skips this
						// property's section, and the loop goes on to the next property.
						if (paragraph.OffsetStartTime.ToString().StartsWith("-") || paragraph.OffsetEndTime.ToString().StartsWith("-") == true)
							continue;
						
						this.m_file.WriteLine("[" + ReplaceCommasWithPoints(paragraph.OffsetStartTime.ToString()) + "-" + ReplaceCommasWithPoints(paragraph.OffsetEndTime.ToString()) + "]");
					}
					else if (paragraph.OffsetStartTC != null && paragraph.OffsetEndTC != null)
					{
						if (paragraph.OffsetStartTC.StartsWith("-") || paragraph.OffsetEndTC.StartsWith("-") == true)
							continue;
						
						this.m_file.WriteLine("[" + ReplaceCommasWithPoints(paragraph.OffsetStartTC) + "-" + ReplaceCommasWithPoints(paragraph.OffsetEndTC.ToString()) + "]");
					}
					else if (paragraph.StartTC != null && paragraph.EndTC != null)
					{
						if (paragraph.StartTC.StartsWith("-") || paragraph.EndTC.StartsWith("-") == true)
							continue;
						
						this.m_file.WriteLine("[" + ReplaceCommasWithPoints(paragraph.StartTC) + "-" + ReplaceCommasWithPoints(paragraph.EndTC.ToString()) + "]");
					}
					else 
					{
						if (paragraph.StartTime.ToString().StartsWith("-") || paragraph.EndTime.ToString().StartsWith("-") == true)
							continue;

						this.m_file.WriteLine("[" + ReplaceCommasWithPoints(paragraph.StartTime.ToString()) + "-" + ReplaceCommasWithPoints(paragraph.EndTime.ToString()) + "]");
					}

					// An opaque background is written as ARGB with alpha first, and a transparent
					// one as fixed black with the flag set. StyleBackColor is written only when a
					// background colour is present.
					if (property.background_colour != null)
					{
						if (property.background_colour == Color.Transparent)
						{
							this.m_file.WriteLine("BackColor=0,0,0");
							this.m_file.WriteLine("BackTransparent=1");
						}
						else
						{
							this.m_file.WriteLine("AlphaBackColor=" + property.background_colour.Value.A.ToString() + "," + property.background_colour.Value.R.ToString() + "," + property.background_colour.Value.G.ToString() + "," + property.background_colour.Value.B.ToString());
							this.m_file.WriteLine("BackTransparent=0");
						}

					    this.m_file.WriteLine(property.style_background_colour
					        ? "StyleBackColor=1"
					        : "StyleBackColor=0");
					}

					if (property.region_background_colour != null)
					{
						this.m_file.WriteLine("RegionBackColor=" + property.region_background_colour.Value.R.ToString() + "," + property.region_background_colour.Value.G.ToString() + "," + property.region_background_colour.Value.B.ToString());

						if (property.region_background_colour == Color.Transparent)
						{
							this.m_file.WriteLine("RegionBackTransparent=1");
						}
						else
						{
							this.m_file.WriteLine("RegionBackTransparent=0");
						}
					}

					// Orientation is written only when there is text. The <u> to <ul> rename is
					// stored back into property.Text, so the caller's object changes.
					if (property.Text != null)
					{
                        this.m_file.WriteLine("Orientation=" + property.Orientation.ToString());
                        property.Text = property.Text.Replace("<u>", "<ul>").Replace("</u>", "</ul>");
						// The escaped brackets are decoded after the line breaks are encoded, so
						// "a &lt;b&gt;\r\n" is written as "Text=a <b>".
						this.m_file.WriteLine("Text=" + ASTFileWriter.RemoveCarriageReturnOnLastPosition(property.Text).Replace("\r\n", "\\N").Replace("&lt;", "<").Replace("&gt;", ">"));
					}
					else
					{
						this.m_file.WriteLine("Text=");
					}

                    // A null TextDirection is written as 0.
                    this.m_file.WriteLine("TextDirection=" + (property.TextDirection ?? 0).ToString()); // unset is 0, left to right
								
					if (bIgnorePositioning || property.X == -1)
					{
						this.m_file.WriteLine("PositionUnits=0");
						// When X is unset but Y is given, only the vertical place is kept. When Y
						// is also -1, the same default box as the other overload is used.
						if (property.Y == -1)
						{
							if (bUseSafeArea == true)
							{
								this.m_file.WriteLine("Position=0,0,100,100");
							}
							else
							{
								this.m_file.WriteLine("Position=10,10,80,80");
							}
							this.m_file.WriteLine("Justify=0");
							this.m_file.WriteLine("DisplayAlign=2");
						}
						else
						{
							// Y is scaled by 0.9 and the cast truncates toward zero. Y=50 gives
							// "Position=10,45,80,80", and Y=55 gives 49.5, which is written as 49.
							this.m_file.WriteLine("Position=10," + ((int)(property.Y*0.9)).ToString() + ",80,80");
							this.m_file.WriteLine("Justify=0");
							this.m_file.WriteLine("DisplayAlign=1");
						}
					}
					else
					{
						if (property.Justify != null)
						{
							this.m_file.WriteLine("Justify=" + property.Justify.ToString());
						}

                        // In Percent or Character units, a YExtent of -1 becomes the rest of the
                        // 100 below Y. For example Y=80 gives a height of 20, and the text is
                        // centred. In any other unit the -1 is written as it is.
                        double yExtent = property.YExtent;
						if (property.YExtent == -1 && (property.PositioningMeasurementUnit == (int)PositionAndStyle.POSITION_UNIT.Percent ||
                            property.PositioningMeasurementUnit == (int)PositionAndStyle.POSITION_UNIT.Character))
                        {
                            yExtent = 100 - property.Y;
                            this.m_file.WriteLine("DisplayAlign=1"); // Center
                        }
                        else if (property.VerticalAlign != null)
						{
							this.m_file.WriteLine("DisplayAlign=" + property.VerticalAlign.ToString());
						}

                        double xExtent = property.XExtent;

                        // In the same way, X=10 with XExtent -1 gives a width of 90. Justify=1 can
                        // follow a Justify line written above, so this block may carry two Justify
                        // keys.
                        if (property.XExtent == -1 && (property.PositioningMeasurementUnit == (int)PositionAndStyle.POSITION_UNIT.Percent ||
                                                                      property.PositioningMeasurementUnit == (int)PositionAndStyle.POSITION_UNIT.Character))
                        {
                            xExtent = 100 - property.X;
                            this.m_file.WriteLine("Justify=1"); // Center
                        }
						else if (property.VerticalAlign != null)
						{
							if (property.Justify != null)
							{
								this.m_file.WriteLine("Justify=" + property.Justify.ToString());
							}
						}

						// DisplayInGrid is written only in this positioned branch, not for default
						// or Y-only placement.
						this.m_file.WriteLine("PositionUnits=" + property.PositioningMeasurementUnit.ToString());
						this.m_file.WriteLine("Position=" + property.X.ToString() + "," + property.Y.ToString() + "," + xExtent.ToString() + "," + yExtent.ToString());
                        this.m_file.WriteLine("DisplayInGrid=" + (property.DisplayInGrid ? "1" : "0"));
					}

                    if (property.font_family != null)
                    {
                        this.m_file.WriteLine("FontFamily=" + property.font_family);
                    }
				
					if (!string.IsNullOrEmpty(property.font_file))
					{
						this.m_file.WriteLine("FontFile=" + property.font_file);
					}
					// FontSize is used when it is present. FontHeight and FontWidth are written
					// only when FontSize is null.
					if (property.font_size != null)
					{
						this.m_file.WriteLine("FontSize=" + property.font_size.ToString());
					}
					else 
					{
						if (property.font_height != null)
						{
							this.m_file.WriteLine("FontHeight=" + property.font_height.ToString());
						}
						
						if (property.font_width != null)
						{
							this.m_file.WriteLine("FontWidth=" + property.font_width.ToString());
						}
					}
					if (property.fontUnitOfMeasurement != null)
					{
						this.m_file.WriteLine("FontUnits=" + property.fontUnitOfMeasurement);
					}
				
					if (property.ForeColor.HasValue == true)
					{
						this.m_file.WriteLine("FontColor=" + property.ForeColor.Value.R.ToString() + "," + property.ForeColor.Value.G.ToString() + "," + property.ForeColor.Value.B.ToString());
					}

					// The outline and shadow keys are written only when there is text. The outline
					// needs a width above 0, and its colour falls back to ForeColor. When neither
					// colour is set, the units and width are still written without a colour line.
					if (property.Text != null)
					{
						if (property.TextOutlineWidth > 0)
						{
							if (property.TextOutlineColor.HasValue == true)
							{
								this.m_file.WriteLine("TextOutlineColor=" + property.TextOutlineColor.Value.R.ToString() + "," + property.TextOutlineColor.Value.G.ToString() + "," + property.TextOutlineColor.Value.B.ToString());
							}
							else
							{
								if (property.ForeColor.HasValue == true)
								{
									this.m_file.WriteLine("TextOutlineColor=" + property.ForeColor.Value.R.ToString() + "," + property.ForeColor.Value.G.ToString() + "," + property.ForeColor.Value.B.ToString());
								}
							}
							this.m_file.WriteLine("TextOutlineUnits=" + property.TextOutlineUnitsOfMeasurement.ToString());
							this.m_file.WriteLine("TextOutlineWidth=" + property.TextOutlineWidth.ToString());
						}

						this.m_file.WriteLine("TextShadow=" + property.TextShadow);
					}
					// The graphics type, the bitmap scales and the Z position are always written,
					// even when there is no text.
					this.m_file.WriteLine("Graphics=" + property.SubtitleType.ToString());
					this.m_file.WriteLine("BitmapScaleX=" + property.BitmapScaleX.ToString());
					this.m_file.WriteLine("BitmapScaleY=" + property.BitmapScaleY.ToString());
					this.m_file.WriteLine("ZPosition=" + property.Z.ToString());

					this.m_file.WriteLine();                    
				}
			}
			else 
			{

				// For this single section the timecode offsets are checked before the time
				// offsets, the reverse of the loop above. A negative time returns at once and
				// writes nothing for the paragraph.
				if (paragraph.OffsetStartTC != null && paragraph.OffsetEndTC != null)
				{
					if (paragraph.OffsetStartTC.StartsWith("-") || paragraph.OffsetEndTC.StartsWith("-") == true)
						return;
						
					this.m_file.WriteLine("[" + ReplaceCommasWithPoints(paragraph.OffsetStartTC) + "-" + ReplaceCommasWithPoints(paragraph.OffsetEndTC.ToString()) + "]");
				}
				else if (paragraph.OffsetStartTime != null && paragraph.OffsetEndTime != null)
				{
					if (paragraph.OffsetStartTime.ToString().StartsWith("-") || paragraph.OffsetEndTime.ToString().StartsWith("-") == true)
						return;
						
					this.m_file.WriteLine("[" + ReplaceCommasWithPoints(paragraph.OffsetStartTime.ToString()) + "-" + ReplaceCommasWithPoints(paragraph.OffsetEndTime.ToString()) + "]");
				}
				else if (paragraph.StartTC != null && paragraph.EndTC != null)
				{
					if (paragraph.StartTC.StartsWith("-") || paragraph.EndTC.StartsWith("-") == true)
						return;
						
					this.m_file.WriteLine("[" + ReplaceCommasWithPoints(paragraph.StartTC) + "-" + ReplaceCommasWithPoints(paragraph.EndTC.ToString()) + "]");
				}
				else 
				{
					if (paragraph.StartTime.ToString().StartsWith("-") || paragraph.EndTime.ToString().StartsWith("-") == true)
						return;

					this.m_file.WriteLine("[" + ReplaceCommasWithPoints(paragraph.StartTime.ToString()) + "-" + ReplaceCommasWithPoints(paragraph.EndTime.ToString()) + "]");
				}
				
				// ************
				// * No inner text so write out Paragraph.Text complete lot minus any tags
				// ************
				paragraph.Text = strings.StripTagsCharArray(paragraph.Text);
				// The stripped text is stored back into paragraph.Text before it is written. The
				// position is always "-1, -1, -1, -1", with spaces after the commas, unlike the
				// form written by WriteCaptionAsString.
				this.m_file.WriteLine("Text=" + ASTFileWriter.RemoveCarriageReturnOnLastPosition(paragraph.Text).Replace("\r\n", "\\N"));
				this.m_file.WriteLine("Position=-1, -1, -1, -1");
				this.m_file.WriteLine();
			}
		}

		/// <param name="property"></param>
        /// <param name="bIgnorePositioning"></param>
        /// <param name="bIsXDS"></param>
        /// <returns></returns>
        public static string WriteCaptionAsString(ASTSubtitleProperty property, bool bIgnorePositioning, bool bIsXDS = false)
        {
            // Returns null for a null property. Otherwise it returns the caption as one string
            // ended by a blank line, using Environment.NewLine as the line break. The time range
            // is written in braces rather than brackets, and missing times get defaults: start
            // "00:00:00.000" and end "-1".
            if (property != null)
            {
                StringBuilder sb = new StringBuilder();
                string sStartTime = property.BeginTime;
                string sEndTime = property.EndTime;

                if (sStartTime == null)
                    sStartTime = "00:00:00.000";

                if (sEndTime == null)
                    sEndTime = "-1";

                // The ID key depends on bIsXDS, for example ID 5 gives "XDSID=5" or "ID=5". When
                // there is no ID, the line is left out.
                if (property.ID != null)
                {
                    if (bIsXDS)
                    {
                        sb.Append("XDSID=" + property.ID.ToString());
                    }
                    else
                    {
                        sb.Append("ID=" + property.ID.ToString());
                    }
                    sb.Append(Environment.NewLine);
                }
                // The format is written as its numeric value, not its name.
                sb.Append("Format=" + ((int)property.Format).ToString());
                sb.Append(Environment.NewLine);
                sb.Append("{" + ReplaceCommasWithPoints(sStartTime) + "-" + ReplaceCommasWithPoints(sEndTime) + "}");
                sb.Append(Environment.NewLine);
 
                if (property.font_family != null)
                {
                    sb.Append("FontFamily=" + property.font_family);
                    sb.Append(Environment.NewLine);
                }

                if (property.font_size != null)
                {
                    sb.Append("FontSize=" + property.font_size.ToString());
                    sb.Append(Environment.NewLine);
                }

                if (property.font_height != null)
                {
                    sb.Append("FontHeight=" + property.font_height.ToString());
                    sb.Append(Environment.NewLine);
                }

                if (property.font_width != null)
                {
                    sb.Append("FontWidth=" + property.font_width.ToString());
                    sb.Append(Environment.NewLine);
                }

                if (property.fontUnitOfMeasurement != null)
                {
                    sb.Append("FontUnits=" + property.fontUnitOfMeasurement.ToString());
                    sb.Append(Environment.NewLine);
                }

                if (property.ForeColor.HasValue == true) 
                {
                    sb.Append("FontColor=" + property.ForeColor.Value.R.ToString() + "," + property.ForeColor.Value.G.ToString() + "," + property.ForeColor.Value.B.ToString());
                    sb.Append(Environment.NewLine);
                }

                // When no background is set, transparent black is written, so the returned block
                // always carries both BackColor and BackTransparent.
                if (property.background_colour != null)
                {
                    sb.Append("BackColor=" + property.background_colour.Value.R.ToString() + "," + property.background_colour.Value.G.ToString() + "," + property.background_colour.Value.B.ToString());
                    sb.Append(Environment.NewLine);

					if (property.background_colour == Color.Transparent)
					{
                        sb.Append("BackTransparent=1");
                        sb.Append(Environment.NewLine);
					}
					else
					{
                        sb.Append("BackTransparent=0");
                        sb.Append(Environment.NewLine);
					}
                }
                else
                {
                    sb.Append("BackColor=0,0,0");
                    sb.Append(Environment.NewLine);
                    sb.Append("BackTransparent=1");
                    sb.Append(Environment.NewLine);
                }

                sb.Append("Orientation=" + property.Orientation.ToString());
                sb.Append(Environment.NewLine);
                string astText = property.Text;
                if (astText != null)
                {
                    astText = astText.Replace("<u>", "<ul>").Replace("</u>", "</ul>");
                }
                else
                {
                    astText = "";
                }

                if (property.Underlined)
                {
                    astText = "<ul>" + astText + "</ul>";
                }

                if (property.Italics)
                {
                    astText = "<i>" + astText + "</i>";
                }

                if (property.Bold)
                {
                    astText = "<b>" + astText + "</b>";
                }
                sb.Append("Text=" + ASTFileWriter.RemoveCarriageReturnOnLastPosition(astText).Replace("\r\n", "\\N"));
                sb.Append(Environment.NewLine);

                if (property.Error != null)
                {
                    sb.Append("Error=" + property.Error);
                    sb.Append(Environment.NewLine);
                }

                // Here bIgnorePositioning alone sets the unset position -1,-1,-1,-1; an X of -1 is
                // not checked and no default box is used.
                if (bIgnorePositioning == true)
                {
                    sb.Append("PositionUnits=0");
                    sb.Append(Environment.NewLine);
                    sb.Append("Position=-1,-1,-1,-1");
                    sb.Append(Environment.NewLine);
                }
                else
                {
                    if (property.Justify != null)
                    {
                        sb.Append("Justify=" + property.Justify.ToString());
                        sb.Append(Environment.NewLine);
                    }

                    if (property.VerticalAlign != null)
                    {
                        sb.Append("DisplayAlign=" + property.VerticalAlign.ToString());
                        sb.Append(Environment.NewLine);
                    }

                    sb.Append("PositionUnits=" + property.PositioningMeasurementUnit.ToString());
                    sb.Append(Environment.NewLine);
                    sb.Append("Position=" + property.X.ToString() + "," + property.Y.ToString() + "," + property.XExtent.ToString() + "," + property.YExtent.ToString());
                    sb.Append(Environment.NewLine);
                }

                // Complete is 0 only when InComplete is true; any other value writes 1.
                sb.Append("Complete=" + ((property.InComplete == true) ? "0" : "1"));
                sb.Append(Environment.NewLine);
                sb.Append(Environment.NewLine);
                return sb.ToString();
            }

            return null;
        }

        /// <param name="property"></param>
        /// <param name="bIgnorePositioning"></param>
        /// <returns></returns>
        public static string WriteASTProperty(ASTSubtitleProperty property, bool bIgnorePositioning)
        {
            // Whitespace-only or null text returns null instead of a block. The call always uses
            // the non-XDS ID key.
            if (property.Text != null && property.Text.Trim() != "")
            {
                return WriteCaptionAsString( property, bIgnorePositioning);
            }

            return null;
        }

		/// <param name="subtitle"></param>
		/// <param name="iTrackNumber"></param>
        public void ConvertToAST(ASTSubtitle subtitle, int iTrackNumber, bool bIgnorePositioning, bool bStripTags = true)
        {
            // A null subtitle opens the file without appending and closes it again, which leaves
            // an empty file. Otherwise track number 0 truncates the file and higher numbers append
            // to it. A call order of 0, 1, 2 therefore builds one file with three tracks.
            try
            {
                if (subtitle == null)
                {
                    if (this.OpenFile(false))
                    {
                        this.CloseFile();
                    }

                }
                else
                {
                    if (this.OpenFile(iTrackNumber > 0))
                    {
                        this.WriteGlobalTrackDetails(subtitle, iTrackNumber);

                        int index = 0;
                        foreach (ASTSubtitleProperty property in subtitle.properties)
                        {
                            // A blank entry is skipped but index still advances below, so index
                            // always matches the entry's position in the list.
                            if (property.Text != null && property.Text.Trim() != "")
                            {

                                bool bWriteCaption = true;
                                // An entry without an end takes its end from the entries after it.
                                // Take A(begin 1.0, end -1), B(begin 1.0, end -1) and C(begin 3.0,
                                // end 4.0): for A the search passes B and stops at C, so A gets
                                // end 4.0. If C also had no end, A would end at C's begin, 3.0.
                                if (property.EndTime == null || property.EndTime == "-1")
                                {
                                    // We have an event so this must be the Off Caption
                                    if (index < subtitle.properties.Count - 1)
                                    {
                                        int offcount = index + 1;
                                        // The loop has an empty body; it only moves offcount past
                                        // the open-ended entries that share this entry's begin
                                        // time, comparing the times as strings.
                                        for(; offcount < subtitle.properties.Count && subtitle.properties[offcount].BeginTime == subtitle.properties[index].BeginTime && (subtitle.properties[offcount].EndTime == null || subtitle.properties[offcount].EndTime == "-1"); offcount++);
                                        if (offcount < subtitle.properties.Count)
                                        {
                                            // This overwrites EndTime on the shared property
                                            // object, so the change is still there after this
                                            // method returns. A later entry with no end of its
                                            // own ends this one where it begins.
                                            string sNextEndTime = subtitle.properties[offcount].EndTime;
                                            property.EndTime = (sNextEndTime == null || sNextEndTime == "-1") ? subtitle.properties[offcount].BeginTime : sNextEndTime;
                                        }
                                        else
                                        {
                                            // We've reached the last caption so don't write it out
                                            bWriteCaption = false;
                                        }
                                    }
                                    else
                                    {
                                        // We've reached the last caption so don't write it out
                                        bWriteCaption = false;
                                    }
                                }

                                if (bWriteCaption == true)
                                    this.WriteCaption(property, bIgnorePositioning, bStripTags, subtitle.UseSafeArea);
                            }
                            index++;
                        }
                    }
                }
            }

            finally
            {
                // The finally closes the file even when a write throws, and the exception still
                // reaches the caller.
                this.CloseFile();
            }
        }
        

        /// <param name="subtitle"></param>
        /// <param name="iTrackNumber"></param>
        /// <param name="bIgnorePositioning"></param>
        public void ConvertToAST(Subtitle subtitle, int iTrackNumber, bool bIgnorePositioning)
        {

            // Uses the same track-number rule as the other overload: 0 truncates the file and
            // higher numbers append, while a null subtitle leaves an empty file.
            if (subtitle == null)
            {
                if (this.OpenFile(false))
                {
                    this.CloseFile();
                }

            }
            else
            {
                if (this.OpenFile(iTrackNumber > 0))
                {
                    this.WriteGlobalTrackDetails(subtitle, iTrackNumber);

                    // Paragraphs that have both timecode offsets come first, ordered by the start
                    // and then the end string. OrderBy is stable, so paragraphs without them
                    // follow in their original order. The strings are compared as text, so
                    // "00:00:02:00" sorts before "00:00:10:00" only because the fields have fixed
                    // width.
                    foreach (Paragraph paragraph in (from o in subtitle.Paragraphs
                                                     orderby o.OffsetStartTC == null, o.OffsetEndTC == null, o.OffsetStartTC, o.OffsetEndTC
                                                     select o).ToList())
                    {
                        this.WriteCaption(paragraph, bIgnorePositioning, subtitle.UseSafeArea);
                    }

                    // The file is closed only after a successful open; when OpenFile fails,
                    // nothing is written.
                    this.CloseFile();
                }
            }

        }
    }
}
