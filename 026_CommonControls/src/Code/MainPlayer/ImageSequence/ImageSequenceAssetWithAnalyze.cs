/*
 * Extends an image sequence asset with an enable flag and an Analyze result that Parser fills in
 * when scanning a folder. Analyze holds the verdict (status, file counts, messages, last file
 * name) plus a pattern parsed from the start file name that describes its frame numbering.
 * Properties raise PropertyChanged only when the value actually changes, which suits data binding.
 * The constructor creates Analyze, and Analyze creates its own children, so the parser can write
 * to them at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CommonControls.Code.MainPlayer.ImageSequence
{
    public class ImageSequenceAssetWithAnalyze : CommonControls.Code.MainPlayer.Data.AssetPackage.ImageSequenceAsset
    {
        private bool _enable;
        /// <summary>
        /// DefaultValue is metadata only and does not set the field, so _enable starts false;
        /// Parser.GetImageSequenceAssets drops entries whose enable is false.
        /// </summary>
        [DefaultValue(true)]
        public bool enable
        {
            get { return this._enable; }
            set
            {
                if (this._enable == value)
                {
                    return;
                }

                this._enable = value;
                this.OnPropertyChanged("enable");
            }
        }

        private Analyze _analyze;
        public Analyze analyze
        {
            get { return this._analyze; }
            set
            {
                // object.Equals falls back to reference equality for Analyze, so assigning a
                // different instance always notifies.
                if (object.Equals(this._analyze, value))
                {
                    return;
                }

                this._analyze = value;
                this.OnPropertyChanged("analyze");
            }
        }



        public ImageSequenceAssetWithAnalyze()
        {
            // Created here so callers can use analyze without a null check.
            analyze = new Analyze();
        }

        public class Analyze : INotifyPropertyChanged
        {

            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            public enum Status
            {
                VALID,
                WARNING,
                ERROR
            }
            /// <summary>
            /// As filled by Parser: total counts image files in the folder, expected counts numbers
            /// from the start number to the last one found, and valid counts files before the first
            /// gap.
            /// </summary>
            public class NoOfFiles : INotifyPropertyChanged
            {

                public event PropertyChangedEventHandler PropertyChanged;
                public virtual void OnPropertyChanged(string propertyName)
                {
                    var handler = PropertyChanged;
                    if (handler != null)
                    {
                        handler(this, new PropertyChangedEventArgs(propertyName));
                    }
                }
                
                private int _total;
                public int total
                {
                    get { return this._total; }
                    set
                    {
                        if (this._total == value)
                        {
                            return;
                        }

                        this._total = value;
                        this.OnPropertyChanged("total");
                    }
                }
                private int _expected;
                public int expected
                {
                    get { return this._expected; }
                    set
                    {
                        if (this._expected == value)
                        {
                            return;
                        }

                        this._expected = value;
                        this.OnPropertyChanged("expected");
                    }
                }

                private int _valid;
                public int valid
                {
                    get { return this._valid; }
                    set
                    {
                        if (this._valid == value)
                        {
                            return;
                        }

                        this._valid = value;
                        this.OnPropertyChanged("valid");
                    }
                }
            }
            public class AnalyzeStringPatternData : INotifyPropertyChanged
            {

                public event PropertyChangedEventHandler PropertyChanged;
                public virtual void OnPropertyChanged(string propertyName)
                {
                    var handler = PropertyChanged;
                    if (handler != null)
                    {
                        handler(this, new PropertyChangedEventArgs(propertyName));
                    }
                }
                /// <summary>
                /// Plain fields, so changing them raises no PropertyChanged even though the class
                /// has the event.
                /// </summary>
                public string strFormat;
                public int startNumber;
                public bool isValid;
                public string suffix;
                public string prefix;
                public string numberingFormat;
                /// <summary>
                /// Takes the last run of digits in the file name, ignoring folders and extension,
                /// as the frame number. For "C:\seq\shot_0012_v.png" the name is "shot_0012_v", the
                /// run "0012" spans indexes 5 to 8, so prefix is "shot_", suffix "_v.png",
                /// startNumber 12, strFormat "shot_%04d_v.png" and numberingFormat "{0:0000}". With
                /// no digits isValid stays false and the other fields keep their earlier values.
                /// </summary>
                public void Parse(string text)
                {

                   
                    isValid = false;
                    var extension = System.IO.Path.GetExtension(text);
                    text = System.IO.Path.ChangeExtension(text, null);
                    string mid = "";
                    var items = text.Split(new char[] { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar });
                    int c = items.Count();
                    if (c > 0)
                    {
                        var text2 = items[c - 1];
                        char[] chars = text2.ToCharArray();
                        int no = chars.Count();
                        int firstDigit = -1;
                        // Scanning from the end makes the last digit group win, so "cam2_0012"
                        // yields 12, not 2.
                        for (var i = no - 1; i >= 0; i--)
                        {
                            if (chars[i] >= '0' && chars[i] <= '9')
                            {
                                firstDigit = i;
                                int startDigit = 0;
                                // If digits reach the start of the name, no break happens and
                                // startDigit stays 0.
                                for (var j = firstDigit - 1; j >= 0; j--)
                                {
                                    if (chars[j] < '0' || chars[j] > '9')
                                    {
                                        startDigit = j + 1;
                                        break;
                                    }
                                }
                                mid = text2.Substring(startDigit, (firstDigit - startDigit + 1));
                                var first = text2.Substring(0, startDigit);
                                var last = text2.Substring(firstDigit + 1);
                                var strLen = mid.Length;
                                // A printf-style width pattern; Parser copies strFormat into the
                                // asset's FFmpeg data.
                                var numberingText = "%0" + strLen + "d";
                                var atPos = text.Length - text2.Length;

                                text = text.Substring(0, atPos);
                                text = text + first + numberingText + last;

                                prefix = first;
                                suffix = last + extension;
                                // A digit run too large for int makes Convert.ToInt32 throw
                                // OverflowException out of Parse.
                                startNumber = Convert.ToInt32(mid);
                                strFormat = first + numberingText + last + extension ;
                                string zeros = "";
                                for (int r = 0; r < mid.Length; r++)
                                {
                                    zeros += "0";
                                }
                                // A .NET zero-pad format of the same width, so 12 prints as
                                // "0012"; numbers wider than the run print in full, e.g. 12345
                                // stays "12345".
                                numberingFormat = "{0:" + zeros + "}";
                                isValid = true;
                                break;
                            }
                        }
                    }
                    
                }
                
            }

            /// <summary>
            /// Starts as VALID, the enum's first value.
            /// </summary>
            private Status _status;
            public Status status
            {
                get { return this._status; }
                set
                {
                    if (this._status == value)
                    {
                        return;
                    }

                    this._status = value;
                    this.OnPropertyChanged("status");
                }
            }
            private NoOfFiles _noOfFiles;
            public NoOfFiles noOfFiles
            {
                get { return this._noOfFiles; }
                set
                {
                    if (object.Equals(this._noOfFiles, value))
                    {
                        return;
                    }

                    this._noOfFiles = value;
                    this.OnPropertyChanged("noOfFiles");
                }
            }
            /// <summary>
            /// A plain List, so adding messages to it raises no notification; only replacing the
            /// list does.
            /// </summary>
            private List<string> _errMsgs;
            public List<string> errMsgs
            {
                get { return this._errMsgs; }
                set
                {
                    if (object.Equals(this._errMsgs, value))
                    {
                        return;
                    }

                    this._errMsgs = value;
                    this.OnPropertyChanged("errMsgs");
                }
            }
            private AnalyzeStringPatternData _stringPattern;
            public AnalyzeStringPatternData stringPattern
            {
                get { return this._stringPattern; }
                set
                {
                    if (object.Equals(this._stringPattern, value))
                    {
                        return;
                    }

                    this._stringPattern = value;
                    this.OnPropertyChanged("stringPattern");
                }
            }

            private string _lastFilename;
            public string lastFilename
            {
                get { return this._lastFilename; }
                set
                {
                    if (string.Equals(this._lastFilename, value))
                    {
                        return;
                    }

                    this._lastFilename = value;
                    this.OnPropertyChanged("lastFilename");
                }
            }

            public Analyze()
            {
                noOfFiles = new NoOfFiles();
                errMsgs = new List<string>();
                stringPattern = new AnalyzeStringPatternData();
            }
        }

    }
}
