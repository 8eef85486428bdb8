/*
 * Reads a DVD title-set IFO file into one shared DVDinfo object: audio and subtitle language
 * lists, a table of program chains with playback time, stream flags and a 16-colour palette each,
 * and the video size and aspect flags. Callers reach the object through Instance. Its first access
 * caches the shared Settings object, which ReadIFO later fills with the movie palette and a
 * background image path, so Instance must be read before ReadIFO runs. DetermineMovieIFO picks
 * which IFO to read by totalling VOB sizes per title set. ReadIFO then takes the longest program
 * chain as the movie, which MoviePlaybackTime and GetColorPaletteMovie read from.
 * Short2FullLanguageName turns two-letter language codes into display names for both the audio
 * list and the subtitle list.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace SubtitleCreator
{
    /// <summary>
    /// Collects DVD specific informations from a given IFO file.
    /// </summary>
    public class DVDinfo
    {
        #region IN.Serialization
        /// <summary>
        /// Holds the shared Settings object, filled lazily by the Instance getter. ReadIFO writes
        /// the movie palette and background path into it, so if this is still null those writes
        /// throw and end in ReadIFO's catch.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private static Settings mySettings;

        /// <summary>
        /// Created once when the type initializes; Instance returns this same object on every call.
        /// </summary>
        private static DVDinfo instance = new DVDinfo();

        /// <summary>
        /// Gets the one and only instance of this class (Singleton Pattern).
        /// </summary>
        /// <value>The instance.</value>
        [System.Xml.Serialization.XmlIgnore]
        public static DVDinfo Instance
        {
            get
            {
                // Settings.Instance is first fetched when a caller asks for DVDinfo, not when the
                // type loads.
                if (mySettings == null)
                {
                    mySettings = Settings.Instance;
                }
                return instance;
            }
        }
        #endregion


        /// <summary>
        /// Stores available subtitle languages.
        /// </summary>
        public ArrayList SubtitleDescriptions = new ArrayList(32);

        /// <summary>
        /// Stores a value indicating whether the DVD is in PAL
        /// </summary>
        public bool isPAL = true;

        #region IN.phantomati

        /// <summary>
        /// ReadIFO sets AutoPS and AutoLB to true and then clears them from bits 0 and 1 of the
        /// video attribute byte. [NonSerialized] only affects runtime binary serialization;
        /// XmlSerializer still sees these public fields.
        /// </summary>
        [NonSerialized]
        public bool AutoPS;
        [NonSerialized]
        public bool AutoLB;
        /// <summary>
        /// Letterboxed and IsAnamorphic come from the second video attribute byte read in ReadIFO;
        /// changing IsPAL does not recompute them.
        /// </summary>
        [NonSerialized]
        public bool Letterboxed;
        [NonSerialized]
        public bool IsAnamorphic;

        /// <summary>
        /// Stores a value indicating whether the DVD is in PAL
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsPAL
        {
            get
            {
                return isPAL;
            }
            // Setting the property, unlike writing isPAL directly, also resets VideoSizeX and
            // VideoSizeY to the full frame of the chosen system (720x576 or 720x480).
            set
            {
                isPAL = value;

                if (isPAL)
                {
                    SetPAL();
                }
                else
                {
                    SetNTSC();
                }
            }
        }
        #endregion

        /// <summary>
        /// Stores the PGC number of the main movie.
        /// </summary>
        [NonSerialized]
        public int MoviePGC;

        /// <summary>
        /// Horizontal video screen size in pixels.
        /// </summary>
        public int VideoSizeX;

        /// <summary>
        /// Vertical video screen size in pixels.
        /// </summary>
        public int VideoSizeY;

        /// <summary>
        /// DVD Aspect ratio.
        /// </summary>
        public float DAR = 1.0f;

        /// <summary>
        /// Stores all the available audio informations.
        /// </summary>
        [NonSerialized]
        public string[] audioDesc;

        /// <summary>
        /// Stores information about the program chain of the DVD.
        /// </summary>
        [NonSerialized]
        public PGC[] pgc;


        /// <summary>
        /// Returns the playback time of the main movie.
        /// </summary>
        /// <value>The playback time of the movie.</value>
        [System.Xml.Serialization.XmlIgnore]
        public DateTime MoviePlaybackTime
        {
            get
            {
                // pgc and MoviePGC are filled by ReadIFO, so this needs a successful read first.
                // The lookup sits outside the try, so a missing or empty table throws here instead
                // of giving the fallback time.
                uint pbc = pgc[MoviePGC].PlaybackTime;

                int iHours, iMinutes, iSeconds;
                DateTime dtDefault;

                // A nibble of A-F makes int.Parse throw, and hours above 23 or minutes or seconds
                // above 59 make the DateTime constructor throw; both cases end in the catch below.
                try
                {
                    // Each of the top three bytes holds two decimal digits packed as hex nibbles
                    // (BCD), so formatting the byte as hex and parsing it as decimal recovers the
                    // number. For 0x02154730 the bytes 0x02, 0x15 and 0x47 give 2 h 15 min 47 s;
                    // the low byte is ignored.
                    uint u1 = (pbc & 0xFF000000) >> 24;
                    iHours = int.Parse(u1.ToString("x"));

                    uint u2 = (pbc & 0x00FF0000) >> 16;
                    iMinutes = int.Parse(u2.ToString("x"));

                    uint u3 = (pbc & 0x0000FF00) >> 8;
                    iSeconds = int.Parse(u3.ToString("x"));

                    // Year, month and day are fixed at 1/1/1, so only the time-of-day part of the
                    // result carries meaning.
                    dtDefault = new DateTime(1, 1, 1, iHours, iMinutes, iSeconds);
                }
                catch
                {
                    //if an error occured, just make a time...
                    dtDefault = new DateTime(1, 1, 1, 1, 28, 2);
                }

                return dtDefault;
            }
        }


        /// <summary>
        /// Only allocates the array. ReadIFO writes fields of pgc[i] without creating each element,
        /// which works only while PGC is a value type whose array elements are edited in place.
        /// </summary>
        private void CreatePGCs(uint nPGCs)
        {
            pgc = new PGC[nPGCs];
        }

        /// <summary>
        /// Reads four bytes most significant first (big-endian), unlike BinaryReader.ReadUInt32,
        /// which is little-endian; bytes 00 00 01 2C give 300. ReadIFO uses it for the table
        /// sector, chain offsets, playback time and flag words.
        /// </summary>
        private static uint ReadUInt32(BinaryReader br)
        {
            uint uiReturn = ((uint)br.ReadByte()) << 24 | ((uint)br.ReadByte()) << 16 | ((uint)br.ReadByte()) << 8 | ((uint)br.ReadByte());
            return uiReturn;
        }

        /// <summary>
        /// SetNTSC and SetPAL are reached only through the IsPAL setter. ReadIFO derives the frame
        /// size from the file and writes isPAL directly, so these do not overwrite that size.
        /// </summary>
        private void SetNTSC()
        {
            //NTSC
            VideoSizeX = 720;
            VideoSizeY = 480;
        }

        private void SetPAL()
        {
            //PAL
            VideoSizeX = 720;
            VideoSizeY = 576;
        }

        /// <summary>
        /// Picks the movie's title set by grouping VOB files on their first seven filename
        /// characters, summing each group's file sizes and keeping the largest group. Characters
        /// 4-5 of that group's prefix form the returned VTS_nn_0.IFO path.
        /// </summary>
        public string DetermineMovieIFO(string inputPath)
        {
            // An empty result makes vobs[0] throw below, and a name shorter than seven characters
            // makes Substring throw; this method catches neither.
            string[] vobs = Directory.GetFiles(inputPath, "vts*.vob");

            string FilePrefix, FilePrefix_Org;

            FilePrefix_Org = Path.GetFileName(vobs[0]).Substring(0, 7);
            long Max_FileLength = 0, FilePrefix_FileLength = 0;
            string movieTitleSet = "01";

            // The sums are correct only when the files of one title set come back next to each
            // other, because a group is closed as soon as a different prefix appears.
            foreach (string strVob in vobs)
            {
                FilePrefix = Path.GetFileName(strVob).Substring(0, 7);
                if (FilePrefix.Equals(FilePrefix_Org))
                {
                    FilePrefix_FileLength += new FileInfo(strVob).Length;
                }
                else
                {
                    // A group is compared only when the next prefix starts, and the strict > keeps
                    // the earlier group on a tie. Example: VTS_01_0 (10 MB) and VTS_01_1 (1 GB)
                    // close at 1.01 GB when VTS_02_1 (500 MB) appears, so 01 is recorded.
                    if (FilePrefix_FileLength > Max_FileLength)
                    {
                        Max_FileLength = FilePrefix_FileLength;
                        movieTitleSet = FilePrefix_Org.Substring(4, 2);
                    }

                    FilePrefix_Org = FilePrefix;
                    FilePrefix_FileLength = new FileInfo(strVob).Length;
                }
            }

            // The last group never meets a different prefix, so it is compared here. In the
            // example, 500 MB does not beat 1.01 GB and the result stays 01. If every file is
            // empty, the default 01 remains.
            if (FilePrefix_FileLength > Max_FileLength)
            {
                movieTitleSet = FilePrefix_Org.Substring(4, 2);
            }

            // The IFO name is built in upper case, whatever case the VOB names had.
            return inputPath + Path.DirectorySeparatorChar + "VTS_" + movieTitleSet + "_0.IFO";
        }

        /// <summary>
        /// Returns a color of the default color palette of the main movie at a specific index.
        /// </summary>
        public Color GetColorPaletteMovie(int ColorIndex)
        {
            // Valid only after ReadIFO has filled pgc. ColorIndex must be 0-15, since each palette
            // holds 16 colours.
            return (pgc[MoviePGC].Colors[ColorIndex]);
        }


        /// <summary>
        /// Reads the information from a given IFO file.
        /// </summary>
        /// <remarks>
        /// Remarks to IFO file analysis
        /// 
        /// On the End of Video Profile (Position 512):
        /// VGY:  
        /// 
        /// XXXX|xxxx
        /// 
        /// ||||_______		00 602x576 (PAL)
        /// 				01 602x480 (NTSC)
        /// 
        /// XXXX|xxxx	
        /// 	
        /// xxxx|XXxx	
        /// 	
        /// ||___________	00 4:3
        /// ||				01 16:9(Anamorphic)
        /// 
        ///  						
        /// xxxx|xxXX						
        /// 					
        /// |||_____________	00  Standard 4:3    NTSC          PAL			EVP
        /// |||				01  Standard 16:9   HV720x480		HV720X576	EVP
        /// |||				10  Standard 16:9	HV352x480		HV352x576	EVP
        /// |||				11  Standard 16:9	H-Half352x240	H-Half352x288	EVP
        /// 
        /// xxX|Xxxx	
        /// 	
        /// X__________	Title display control
        /// 
        /// Part 2 from position 513:
        /// Xxxx|xxxx
        /// 
        /// _________		Source PicSize (SrcPicSize)
        /// 
        /// xxXx|Xxxx
        /// 
        /// |||			Pan scan/Letter Button Status
        /// |||  
        /// ||+-----		Pan scan   0-Permitted  1-Invalid
        /// ||				
        /// |+------		Letter     0-Permitted  1-Invalid
        /// ||				
        /// +-------		Source PicSize (SrcPicSize)
        /// 0 				Normal
        /// 1				16:9
        /// 				
        /// </remarks>
        /// <param name="Filename">The IFO file to read from.</param>
        public void ReadIFO(string Filename)
        {
            string sValue;
            byte[] bytValue = new byte[2];
            byte bytFlags=0;

            // Clearing first keeps a second ReadIFO from appending to the previous disc's entries.
            // If an exception occurs below, the entries added before it stay in the list.
            SubtitleDescriptions.Clear();

            //read information from the IFO file
            try
            {
                FileStream fs = new FileStream(Filename, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fs);
                Stream s = br.BaseStream;

                //loads the audio information
                s.Seek(0x203, SeekOrigin.Begin);
                // The byte at 0x203 is taken as the audio stream count and capped at 8; the capped
                // value also sizes audioDesc.
                bytFlags = br.ReadByte();
                if (bytFlags > 8)
                    bytFlags = 8;

                audioDesc = new string[bytFlags];

                // Moves on to 0x206, where the first audio entry is read. Each entry takes 8
                // bytes: two language characters, then the 6 bytes skipped at the end of the loop.
                s.Seek(2, SeekOrigin.Current);

                for (int i = 0; i < bytFlags; i++)
                {
                    br.Read(bytValue, 0, 2);
                    sValue = string.Format("{0}{1}", (char)bytValue[0], (char)bytValue[1]);
                    // Each entry is shown as "code - name"; an unknown code gives "xx - " followed
                    // by nothing, because Short2FullLanguageName returns an empty string.
                    audioDesc[i] = sValue + " - " + Short2FullLanguageName(sValue);
                    s.Seek(6, SeekOrigin.Current);
                }

                //loads the subtitle language information
                s.Seek(0x255, SeekOrigin.Begin);
                // The subtitle count at 0x255 is capped at 32, which matches the 32 subpicture
                // status words read for each program chain later.
                bytFlags = br.ReadByte();
                if (bytFlags > 32)
                    bytFlags = 32;


                // Subtitle entries start at 0x258 and take 6 bytes each: two language characters,
                // one skipped byte, the extension byte, and the two bytes skipped at the end of
                // the loop.
                s.Seek(0x258, SeekOrigin.Begin);
                for (int i = 0; i < bytFlags; i++)
                {
                    SubtitleDescription subDesc = new SubtitleDescription();

                    br.Read(bytValue, 0, 2);
                    subDesc.ShortLanguageCode = string.Format("{0}{1}", (char)bytValue[0], (char)bytValue[1]);
                    s.Seek(1, SeekOrigin.Current);
                    bytValue[0] = br.ReadByte();

                    // Extension values not listed here, including 0, leave Desc unset.
                    switch (bytValue[0])
                    {
                        case 0x01:
                            subDesc.Desc = "(caption/normal size char)";
                            break;
                        case 0x02:
                            subDesc.Desc = "(caption/large size char)";
                            break;
                        case 0x03:
                            subDesc.Desc = "(caption for children)";
                            break;
                        case 0x05:
                            subDesc.Desc = "(closed caption/normal size char)";
                            break;
                        case 0x06:
                            subDesc.Desc = "(closed caption/large size char)";
                            break;
                        case 0x07:
                            subDesc.Desc = "(closed caption for children)";
                            break;
                        case 0x09:
                            subDesc.Desc = "(forced caption)";
                            break;
                        case 0x0D:
                            subDesc.Desc = "(director comments/normal size char)";
                            break;
                        case 0x0E:
                            subDesc.Desc = "(director comments/large size char)";
                            break;
                        case 0x0F:
                            subDesc.Desc = "(director comments for children)";
                            break;
                    }

                    // Every entry starts as absent; the values at 0x01C and the subpicture words
                    // of each chain decide presence later.
                    subDesc.IsPresent = false;
                    // A zero extension is stored as 1, but only after the switch, so that entry
                    // gets no Desc text.
                    if (bytValue[0] == 0)
                        bytValue[0] = 1;

                    subDesc.LanguageExtension = bytValue[0];
                    subDesc.Language = Short2FullLanguageName(subDesc.ShortLanguageCode);

                    SubtitleDescriptions.Add(subDesc);

                    s.Seek(2, SeekOrigin.Current);
                }

                // mark the available languages
                s.Seek(0x01C, SeekOrigin.Begin);
                // Reads one 4-byte value per subtitle entry from 0x01C onward, and any non-zero
                // value marks that entry present. BinaryReader.ReadInt32 is little-endian, which
                // does not matter for a zero test.
                for (int i = 0; i < SubtitleDescriptions.Count; i++)
                {
                    int sum = br.ReadInt32();
                    if (sum != 0)
                    {
                        ((SubtitleDescription)SubtitleDescriptions[i]).IsPresent = true;
                    }
                }

                // get the locations of the PGC tables
                // 1. check pgc_commands at 0xCC
                s.Seek(0xCC, SeekOrigin.Begin);
                // The big-endian value at 0xCC is a sector number; multiplying it by 2048, the DVD
                // sector size, gives the byte offset of the program chain table.
                uint pgc_commands = ReadUInt32(br);
                // Seeking one byte past the table start lands on the byte read as NumPGCs, and
                // offset1 steps back to the table start, which every chain pointer below is
                // relative to. Example: sector 0x10 puts the table at 32768 and the count at
                // 32769.
                s.Seek(2048 * pgc_commands + 1, SeekOrigin.Begin);
                long offset1 = s.Position - 1;
                // store the number of pgc's
                byte NumPGCs = br.ReadByte();
                // The count is a single byte, so at most 255 chains are read.
                CreatePGCs(NumPGCs);

                // get all the pointers to the pgc's
                for (int i = 0; i < NumPGCs; i++)
                {
                    // 2. now get the pgc start address
                    s.Seek(offset1 + 12 + i * 8, SeekOrigin.Begin);
                    pgc_commands = ReadUInt32(br);
                    // The program and cell counts come two bytes past the chain start. Everything
                    // up to the palette is then read in sequence with no further seeks, so the
                    // order of reads below must match the file layout exactly.
                    s.Seek(offset1 + pgc_commands + 2, SeekOrigin.Begin);

                    // 3. now we are at offset (initial offset + pgc_start_addr + 2)
                    //              and read mumber of programs and number of total cells.
                    pgc[i].Programs = br.ReadByte();
                    pgc[i].Cells = br.ReadByte();
                    // Kept as the raw big-endian BCD word; MoviePlaybackTime decodes it, and the
                    // movie search below compares it directly.
                    pgc[i].PlaybackTime = ReadUInt32(br);
                    // 4. get the user operations, the first 25 bits in the 32 bits are used as flags
                    pgc[i].ProhibitedUserOperations = ReadUInt32(br);

                    // 4a. get all the audio streams, 8 streams with 2 bytes per stream
                    // store the values of all streams into the audiostreamstatus array
                    pgc[i].AudioStreamStatus = new short[8];
                    // Eight 16-bit audio words, 16 bytes in all, read with BinaryReader's
                    // little-endian order.
                    for (int j = 0; j < 8; j++)
                    {
                        pgc[i].AudioStreamStatus[j] = br.ReadInt16();
                    }

                    pgc[i].SubpictureStreamStatus = new uint[32];
                    // 5. Get the subtitle block...

                    for (int j = 0; j < 32; j++)
                    {
                        pgc[i].SubpictureStreamStatus[j] = ReadUInt32(br);
                        // Subpicture word j is matched by position to subtitle entry j. If the
                        // list holds fewer entries, the index throws and the empty catch skips
                        // that word. SubtitleDescription is a class, so changes made through
                        // subDesc update the list entry, and a later chain can overwrite what an
                        // earlier chain set.
                        if (pgc[i].SubpictureStreamStatus[j] > 0)
                        {
                            try
                            {
                                SubtitleDescription subDesc = (SubtitleDescription)SubtitleDescriptions[j];
                                uint NewSUPFlg = pgc[i].SubpictureStreamStatus[j];
                                // If the top bit is clear, the stream is marked absent even when
                                // the value at 0x01C marked it present.
                                if ((NewSUPFlg & 0x80000000) == 0)
                                {
                                    subDesc.IsPresent = false;
                                }
                                else
                                {
                                    // The first non-zero field, checked in the order bits 24-30,
                                    // 16-23, 8-15, 0-7, sets the screen type and is added to 0x20
                                    // to form the file number. Example: 0x81000000 gives
                                    // FourByThree and Subpictures_21.sup, and 0x80000300 gives
                                    // Letterbox and Subpictures_23.sup. 0x80000000 leaves
                                    // ScreenType unchanged and gives Subpictures_20.sup.
                                    byte pgc_Filenr = 0x20;
                                    bytFlags = (byte)((NewSUPFlg & 0x7F000000) >> 24);
                                    if (bytFlags > 0)
                                    {
                                        subDesc.ScreenType = ScreenType.FourByThree;
                                        pgc_Filenr += bytFlags;
                                    }
                                    else
                                    {
                                        bytFlags = (byte)((NewSUPFlg & 0x00FF0000) >> 16);
                                        if (bytFlags > 0)
                                        {
                                            subDesc.ScreenType = ScreenType.Wide;
                                            // The byte sum wraps past 0xFF. The first field is at
                                            // most 0x7F, but a lower field of 0xF0 gives file
                                            // number 0x10.
                                            pgc_Filenr += bytFlags;
                                        }
                                        else
                                        {
                                            bytFlags = (byte)((NewSUPFlg & 0x00FF00) >> 8);
                                            if (bytFlags > 0)
                                            {
                                                subDesc.ScreenType = ScreenType.Letterbox;
                                                pgc_Filenr += bytFlags;
                                            }
                                            else
                                            {
                                                bytFlags = (byte)(NewSUPFlg & 0x0000FF);
                                                if (bytFlags > 0)
                                                {
                                                    subDesc.ScreenType = ScreenType.PanScan;
                                                    pgc_Filenr += bytFlags;
                                                }
                                            }
                                        }
                                    }

                                    // ToString("X") writes the number in upper-case hex with no
                                    // padding.
                                    subDesc.Filename = "Subpictures_" + pgc_Filenr.ToString("X") + ".sup";
                                    subDesc.IsPresent = true;
                                }
                            }
                            catch { }
                        }
                    }

                    // The next, previous and up chain numbers are read with
                    // BinaryReader.ReadInt16, which is little-endian, unlike the ReadUInt32
                    // helper.
                    pgc[i].nextPGCnumber = br.ReadInt16();
                    pgc[i].prevPGCnumber = br.ReadInt16();
                    pgc[i].GoUpPGCnumber = br.ReadInt16();
                    pgc[i].PGCPlaybackMode = br.ReadByte();
                    pgc[i].StillTimeInSeconds = br.ReadByte();

                    // 6. Get the color palette for the PGC...

                    pgc[i].Colors = new Color[16];
                    // Sixteen 4-byte palette entries follow directly. The first byte of each is
                    // skipped, and the other three are converted from one luma and two chroma
                    // values to RGB.
                    for (int j = 0; j < 16; j++)
                    {
                        br.ReadByte();

                        // Luma is offset by 16 and both chroma bytes by 128, then the standard
                        // studio-range YCbCr-to-RGB formula is applied, with the second byte as Cr
                        // and the third as Cb.
                        int nValue1 = br.ReadByte() - 0x10;
                        int nValue2 = br.ReadByte() - 128;
                        int nValue3 = br.ReadByte() - 128;

                        // Each channel is rounded and clamped to 0-255. Example: bytes 16, 128,
                        // 128 give black, and 235, 128, 128 give 1.1644 × 219 ≈ 255 on every
                        // channel, which is white.
                        pgc[i].Colors[j] = Color.FromArgb(
                            (int)Math.Min(Math.Max(Math.Round(1.1644f * nValue1 + 1.5960f * nValue2), 0), 255),
                            (int)Math.Min(Math.Max(Math.Round(1.1644f * nValue1 - 0.813f * nValue2 - 0.391f * nValue3), 0), 255),
                            (int)Math.Min(Math.Max(Math.Round(1.1644f * nValue1 + 2.0180f * nValue3), 0), 255));
                    }
                }

                // find out the correct pgc for the main attraction
                MoviePGC = 0;
                // The movie is the chain with the largest raw PlaybackTime. Hours, minutes and
                // seconds sit in descending bytes as BCD, so the unsigned comparison orders the
                // chains by duration. On a tie the lower index wins, and with zero chains the
                // pgc[0] access below throws into the catch.
                for (int i = 1; i < NumPGCs; i++)
                {
                    if (pgc[i].PlaybackTime > pgc[MoviePGC].PlaybackTime)
                        MoviePGC = i;
                }

                // Copies the movie palette into the shared Settings colours, replacing the values
                // that were there.
                for (int j = 0; j < 16; j++)
                {
                    mySettings.Colors[j] = pgc[MoviePGC].Colors[j];
                }

                s.Seek(0x200, SeekOrigin.Begin);
                // In the video attribute byte at 0x200, bits 4-5 give the height (0 means 480,
                // otherwise 576) and bits 2-3 give the aspect ratio (0 means 4:3, otherwise 16:9).
                // Bit 0 clears AutoPS and bit 1 clears AutoLB. Example: 0x0D gives 480, 16:9,
                // AutoPS false and AutoLB true.
                bytFlags = br.ReadByte();
                if (((bytFlags & 0x30) >> 4) == 0)
                    VideoSizeY = 480;
                else
                    VideoSizeY = 576;

                if (((bytFlags & 12) >> 2) == 0)
                {
                    DAR = 4f / 3f;
                }
                else
                {
                    DAR = 16f / 9f;
                }

                AutoPS = true;
                AutoLB = true;
                if ((bytFlags & 0x01) > 0)
                    AutoPS = false;
                if ((bytFlags & 0x02) > 0)
                    AutoLB = false;

                // In the next byte (0x201), bit 2 clears Letterboxed, a clear bit 1 means
                // anamorphic, and bits 2-3 pick the width, so bit 2 affects both Letterboxed and
                // VideoSizeX.
                bytFlags = br.ReadByte();

                Letterboxed = true;
                if ((bytFlags & 0x04) > 0)
                    Letterboxed = false;

                if (((bytFlags & 0x02) >> 1) == 0)
                    IsAnamorphic = true;
                else
                    IsAnamorphic = false;

                switch ((bytFlags & 0x0C) >> 2)
                {
                    case 0: VideoSizeX = 720; break;
                    case 1: VideoSizeX = 704; break;
                    case 2: VideoSizeX = 352; break;
                    // Width code 3 also halves the height read above, giving 240 or 288.
                    case 3: VideoSizeX = 352; VideoSizeY /= 2; break;
                }

                //load default backgound file
                if (VideoSizeY == 480)
                {
                    mySettings.backgndFile = Path.GetDirectoryName(Application.ExecutablePath) +
                    Path.DirectorySeparatorChar + "Data" + Path.DirectorySeparatorChar + "NTSC720x480.JPG";
                    // Writes the field rather than IsPAL, so the sizes just read from the file are
                    // kept instead of being reset by SetPAL or SetNTSC.
                    this.isPAL = false;
                }
                else
                {
                    mySettings.backgndFile = Path.GetDirectoryName(Application.ExecutablePath) +
                    Path.DirectorySeparatorChar + "Data" + Path.DirectorySeparatorChar + "Pal720x576.JPG";
                    this.isPAL = true;
                }
            }
            catch
            {
                // Any failure, from a missing file to a short read or a null Settings, ends the
                // parse here with an error dialog naming the file. Fields assigned before the
                // failure keep their new values.
                MessageBox.Show("在 DVDinfo.ReadIFO() 中有错误：" + Filename, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Maps a two-letter language code to a Chinese display name, ignoring case. Unknown codes
        /// return an empty string, and a null argument throws on ToLower.
        /// </summary>
        public static string Short2FullLanguageName(string ShortLanguageName)
        {
            string FullLanguageName = "";

            switch (ShortLanguageName.ToLower())
            {
                case "aa":
                    FullLanguageName = "阿法尔语";
                    break;
                case "ab":
                    FullLanguageName = "阿布哈兹语";
                    break;
                case "af":
                    FullLanguageName = "南非荷兰语";
                    break;
                case "am":
                    FullLanguageName = "阿姆哈拉语";
                    break;
                case "ar":
                    FullLanguageName = "阿拉伯语";
                    break;
                case "as":
                    FullLanguageName = "阿萨姆语";
                    break;
                case "ay":
                    FullLanguageName = "艾马拉语";
                    break;
                case "az":
                    FullLanguageName = "阿塞拜疆语";
                    break;
                case "ba":
                    FullLanguageName = "巴什基尔语";
                    break;
                case "be":
                    FullLanguageName = "白俄罗斯语";
                    break;
                case "bg":
                    FullLanguageName = "保加利亚语";
                    break;
                case "bh":
                    FullLanguageName = "比哈尔语";
                    break;
                case "bi":
                    FullLanguageName = "比斯拉玛语";
                    break;
                case "bn":
                    FullLanguageName = "孟加拉语";
                    break;
                case "bo":
                    FullLanguageName = "藏语";
                    break;
                case "br":
                    FullLanguageName = "布列塔尼语";
                    break;
                case "ca":
                    FullLanguageName = "加泰罗尼亚语";
                    break;
                case "co":
                    FullLanguageName = "科西嘉语";
                    break;
                case "cs":
                    FullLanguageName = "捷克语";
                    break;
                case "cy":
                    FullLanguageName = "威尔士语";
                    break;
                case "da":
                    FullLanguageName = "丹麦语";
                    break;
                case "de":
                    FullLanguageName = "德语";
                    break;
                case "dz":
                    FullLanguageName = "不丹语";
                    break;
                case "el":
                    FullLanguageName = "希腊语";
                    break;
                case "en":
                    FullLanguageName =  "英语";
                    break;
                case "eo":
                    FullLanguageName =  "世界语";
                    break;
                case "es":
                    FullLanguageName = "西班牙语";
                    break;
                case "et":
                    FullLanguageName = "爱沙尼亚语";
                    break;
                case "eu":
                    FullLanguageName = "巴斯克语";
                    break;
                case "fa":
                    FullLanguageName = "波斯语";
                    break;
                case "fi":
                    FullLanguageName = "芬兰语";
                    break;
                case "fj":
                    FullLanguageName = "斐济语";
                    break;
                case "fo":
                    FullLanguageName = "法罗语";
                    break;
                case "fr":
                    FullLanguageName = "法语";
                    break;
                case "fy":
                    FullLanguageName = "弗里斯兰语";
                    break;
                case "ga":
                    FullLanguageName = "爱尔兰语";
                    break;
                case "gd":
                    FullLanguageName = "苏格兰盖尔语";
                    break;
                case "gl":
                    FullLanguageName = "加利西亚语";
                    break;
                case "gn":
                    FullLanguageName = "瓜拉尼语";
                    break;
                case "gu":
                    FullLanguageName = "古吉拉特语";
                    break;
                case "ha":
                    FullLanguageName = "豪萨语";
                    break;
                case "he":
                    FullLanguageName = "希伯来语 (前称 iw)";
                    break;
                case "hi":
                    FullLanguageName = "印地语";
                    break;
                case "hr":
                    FullLanguageName = "克罗地亚语";
                    break;
                case "hu":
                    FullLanguageName = "匈牙利语";
                    break;
                case "hy":
                    FullLanguageName = "亚美尼亚语";
                    break;
                case "ia":
                    FullLanguageName = "国际语";
                    break;
                case "id":
                    FullLanguageName = "印度尼西亚语 (前称 in)";
                    break;
                // Shares its display name with "ia", so the two codes cannot be told apart by the
                // returned name alone.
                case "ie":
                    FullLanguageName = "国际语";
                    break;
                case "ik":
                    FullLanguageName = "伊帕语";
                    break;
                case "is":
                    FullLanguageName = "冰岛语";
                    break;
                case "it":
                    FullLanguageName = "意大利语";
                    break;
                case "iu":
                    FullLanguageName = "因纽特语";
                    break;
                case "ja":
                    FullLanguageName = "日语";
                    break;
                case "jw":
                    FullLanguageName = "爪哇语";
                    break;
                case "ka":
                    FullLanguageName = "格鲁吉亚语";
                    break;
                case "kk":
                    FullLanguageName = "哈萨克语";
                    break;
                case "kl":
                    FullLanguageName = "格陵兰语";
                    break;
                case "km":
                    FullLanguageName = "柬埔寨语";
                    break;
                case "kn":
                    FullLanguageName = "卡纳达语";
                    break;
                case "ko":
                    FullLanguageName = "朝鲜语";
                    break;
                case "ks":
                    FullLanguageName = "克什米尔语";
                    break;
                case "ku":
                    FullLanguageName = "库尔德语";
                    break;
                case "ky":
                    FullLanguageName = "吉尔吉斯语";
                    break;
                case "la":
                    FullLanguageName = "拉丁语";
                    break;
                case "ln":
                    FullLanguageName = "林加拉语";
                    break;
                case "lo":
                    FullLanguageName = "老挝语";
                    break;
                case "lt":
                    FullLanguageName = "立陶宛语";
                    break;
                case "lv":
                    FullLanguageName = "拉脱维亚语、列托语";
                    break;
                case "mg":
                    FullLanguageName = "马达加斯加语";
                    break;
                case "mi":
                    FullLanguageName = "毛利语";
                    break;
                case "mk":
                    FullLanguageName = "马其顿语";
                    break;
                case "ml":
                    FullLanguageName = "马拉雅拉姆语";
                    break;
                case "mn":
                    FullLanguageName = "蒙古语";
                    break;
                case "mo":
                    FullLanguageName = "摩尔达维亚语";
                    break;
                case "mr":
                    FullLanguageName = "马拉地语";
                    break;
                case "ms":
                    FullLanguageName = "马来语";
                    break;
                case "mt":
                    FullLanguageName = "马耳他语";
                    break;
                case "my":
                    FullLanguageName = "缅甸语";
                    break;
                case "na":
                    FullLanguageName = "瑙鲁语";
                    break;
                case "ne":
                    FullLanguageName = "尼泊尔语";
                    break;
                case "nl":
                    FullLanguageName = "荷兰语";
                    break;
                case "no":
                    FullLanguageName = "挪威语";
                    break;
                case "oc":
                    FullLanguageName = "奥克西唐语";
                    break;
                case "om":
                    FullLanguageName = "(阿芳)奥洛莫语";
                    break;
                case "or":
                    FullLanguageName = "奥里雅语";
                    break;
                case "pa":
                    FullLanguageName = "旁遮普语";
                    break;
                case "pl":
                    FullLanguageName = "波兰语";
                    break;
                case "ps":
                    FullLanguageName = "普什图语";
                    break;
                case "pt":
                    FullLanguageName = "葡萄牙语";
                    break;
                case "qu":
                    FullLanguageName = "克丘亚语";
                    break;
                case "rm":
                    FullLanguageName = "拉托-罗马语";
                    break;
                case "rn":
                    FullLanguageName = "基隆迪语";
                    break;
                case "ro":
                    FullLanguageName = "罗马尼亚语";
                    break;
                case "ru":
                    FullLanguageName = "俄语";
                    break;
                case "rw":
                    FullLanguageName = "卢旺达语";
                    break;
                case "sa":
                    FullLanguageName = "梵语";
                    break;
                case "sd":
                    FullLanguageName = "信德语";
                    break;
                case "sg":
                    FullLanguageName = "桑戈语";
                    break;
                case "sh":
                    FullLanguageName = "克罗地亚-塞尔维亚语";
                    break;
                case "si":
                    FullLanguageName = "僧伽罗语";
                    break;
                case "sk":
                    FullLanguageName = "斯洛伐克语";
                    break;
                case "sl":
                    FullLanguageName = "斯洛文尼亚语";
                    break;
                case "sm":
                    FullLanguageName = "萨摩亚语";
                    break;
                case "sn":
                    FullLanguageName = "绍纳语";
                    break;
                case "so":
                    FullLanguageName = "索马里语";
                    break;
                case "sq":
                    FullLanguageName = "阿尔巴尼亚语";
                    break;
                case "sr":
                    FullLanguageName = "塞尔维亚语";
                    break;
                case "ss":
                    FullLanguageName = "史瓦济语";
                    break;
                case "st":
                    FullLanguageName = "巴索托语";
                    break;
                case "su":
                    FullLanguageName = "巽他语";
                    break;
                case "sv":
                    FullLanguageName = "瑞典语";
                    break;
                case "sw":
                    FullLanguageName = "斯瓦希里语";
                    break;
                case "ta":
                    FullLanguageName = "泰米尔语";
                    break;
                case "te":
                    FullLanguageName =  "泰卢固语";
                    break;
                case "tg":
                    FullLanguageName = "塔吉克语";
                    break;
                case "th":
                    FullLanguageName = "泰语";
                    break;
                case "ti":
                    FullLanguageName = "提格里尼亚语";
                    break;
                case "tk":
                    FullLanguageName = "土库曼语";
                    break;
                case "tl":
                    FullLanguageName = "塔加路语";
                    break;
                case "tn":
                    FullLanguageName = "茨瓦纳语";
                    break;
                case "to":
                    FullLanguageName = "汤加语";
                    break;
                case "tr":
                    FullLanguageName = "土耳其语";
                    break;
                case "ts":
                    FullLanguageName = "聪加语";
                    break;
                case "tt":
                    FullLanguageName = "鞑靼语";
                    break;
                case "tw":
                    FullLanguageName = "契维语";
                    break;
                case "ug":
                    FullLanguageName = "维吾尔语";
                    break;
                case "uk":
                    FullLanguageName = "乌克兰语";
                    break;
                case "ur":
                    FullLanguageName = "乌尔都语";
                    break;
                case "uz":
                    FullLanguageName = "乌兹别克语";
                    break;
                case "vi":
                    FullLanguageName = "越南语";
                    break;
                case "vo":
                    FullLanguageName = "沃拉普克语";
                    break;
                case "wo":
                    FullLanguageName = "沃洛夫语";
                    break;
                case "xh":
                    FullLanguageName = "班图语";
                    break;
                case "yi":
                    FullLanguageName = "意第绪语 (前称 ji)";
                    break;
                case "yo":
                    FullLanguageName = "约鲁巴语";
                    break;
                case "za":
                    FullLanguageName = "壮语";
                    break;
                case "zh":
                    FullLanguageName = "中文";
                    break;
                case "zu":
                    FullLanguageName = "祖鲁语";
                    break;
            }
            return FullLanguageName;
        }
    }
}
