/*
 * Runs an external MXF dump tool in the background on the MXF video files of the player's current
 * asset package, and turns any AS-11 descriptive metadata found in the dump text into the player's
 * asset metadata. A change of the controller's currentAssetPackage starts a run through
 * mxfDumpProcess, or cancels it when the package becomes null. The worker MXFDump filters the
 * package's video paths, calls the tool once per file and stores the texts on the package.
 * MXFDumpResultHandle then joins those texts, lets AS11Extracter rebuild the AS-11 sections as XML
 * and deserializes that XML into assetMetadata.as_11.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.IO;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.ProgramPattern.Tasks;
using IXVELIO.DataTypeHandle;
using IXVELIO.Util;
using IXVELIO.Object;
using System.Runtime.CompilerServices;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.resources;

namespace CommonControls.Code.MainPlayer.MXFDumpManager
{
    public class MXFDumpManager : INotifyPropertyChanged
    {
        #region Event
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler is copied to a local before the null check, so an unsubscribe on another
        /// thread between check and call cannot cause a null invocation.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var eventHandler = this.PropertyChanged;
            if (eventHandler != null)
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Property
        private AXPlayerController _axPlayerController;
        private AXPlayerController axPlayerController
        {
            get { return _axPlayerController; }
            // Equal values are ignored, so PropertyChanged fires only on a real change.
            set
            {
                if (object.Equals(_axPlayerController, value))
                    return;
                _axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }

        private MXFDumpProcess _mxfDumpProcess;
        public MXFDumpProcess mxfDumpProcess
        {
            get { return _mxfDumpProcess; }
            set
            {
                if (object.Equals(_mxfDumpProcess, value))
                    return;
                _mxfDumpProcess = value;
                OnPropertyChanged("mxfDumpProcess");
            }
        }
        #endregion

        #region 宣告
        /// <summary>
        /// Carries the package, now holding its dump data, from the worker to MXFDumpResultHandle.
        /// </summary>
        public class MXFDumpResult : TaskResult
        {
            public AssetPackage assetPackage = null;
        }

        /// <summary>
        /// Binds the worker delegate and the result callback to a task typed by this result and
        /// parameter.
        /// </summary>
        public class MXFDumpProcess : TaskProcessWithSingleRun<MXFDumpResult, MXFDumpParam>
        {
            public MXFDumpProcess(Func<CancellationToken, MXFDumpParam, MXFDumpResult> inAction, Action<MXFDumpResult> inResultCallback) : base(inAction, inResultCallback)
            {

            }
        }
        /// <summary>
        /// Input of one run: the package whose video files are dumped.
        /// </summary>
        public struct MXFDumpParam
        {
            public AssetPackage assetPackage;
        }

        #endregion

        #region Method
        public MXFDumpManager(AXPlayerController inAXPlayerController)
        {
            this.axPlayerController = inAXPlayerController;
            // The process is created before the event is hooked, because the handler uses it.
            this.mxfDumpProcess = new MXFDumpProcess(MXFDump, MXFDumpResultHandle);

            // Removing the handler before adding it keeps exactly one subscription of this handler
            // on the controller.
            this.axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
            this.axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;
        }

        /// <summary>
        /// Only currentAssetPackage changes matter: a non-null package starts a dump run with that
        /// package, and a null one cancels the run. The event raiser does not wait for the awaited
        /// run to finish.
        /// </summary>
        private async void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "currentAssetPackage")
            {
                if(axPlayerController.currentAssetPackage != null)
                {
                    await this.mxfDumpProcess.RunActionTaskAsync(new MXFDumpParam() { assetPackage = axPlayerController.currentAssetPackage });
                }
                else
                {
                    this.mxfDumpProcess.Cancel();
                }
            }
        }

        /// <summary>
        /// The worker dumps only the package's video paths, writes the list onto the package object
        /// itself and returns that package. The token is checked after the package is updated and
        /// before the status becomes Completed, the status MXFDumpResultHandle requires.
        /// </summary>
        private MXFDumpResult MXFDump(CancellationToken cancelToken, MXFDumpParam param)
        {
            return TaskHelper.WrapperForTaskResult<MXFDumpResult>
            (
                (rs) =>
                {
                    var assetPackage = param.assetPackage;

                    var assetMXFDumpDatas = GetMXFDumpForFiles(assetPackage.videos.Select(a => a.path));
                    assetPackage.mxfDumpDatas = assetMXFDumpDatas;
                    rs.assetPackage = assetPackage;

                    cancelToken.ThrowIfCancellationRequested();
                    rs.status = TaskResult.Status.Completed;
                }
            );
        }

        /// <summary>
        /// Keeps only paths whose extension is .mxf or .emxf in any letter case and drops exact
        /// duplicates, keeping first-seen order; each remaining file is then dumped in turn.
        /// Example: "A.MXF", "b.mov", "A.MXF" gives a single run, for "A.MXF". A null or empty dump
        /// adds no entry, while a failed run returns a non-empty failure message and is kept.
        /// </summary>
        public List<AssetPackage.MXFDumpData> GetMXFDumpForFiles(IEnumerable<string> filePaths,CancellationToken? cancelToken = null)
        {
            /*Get MXF Path List*/
            List<string> MXFDumpFileList = new List<string>();

            Action<string> addMXFDumpFileList = (path) => {
                string fileExtension = Path.GetExtension(path).ToLower();
                if (fileExtension != ".mxf" && fileExtension != ".emxf")
                    return;

                if (MXFDumpFileList.Contains(path))
                    return;

                MXFDumpFileList.Add(path);
            };
            filePaths.ForEach((p) => { addMXFDumpFileList(p); });

            List<AssetPackage.MXFDumpData> result = new List<AssetPackage.MXFDumpData>();
            foreach (var filename in MXFDumpFileList)
            {
                // The optional token is checked before each file, so a cancel stops before the
                // next tool run, not during one.
                if (cancelToken.HasValue)
                    cancelToken.Value.ThrowIfCancellationRequested();
                var text = DoMXFDump(filename);
                if (!text.IsNullOrEmpty())
                {
                    result.Add(new AssetPackage.MXFDumpData() { filePath = filename, dumpText = text});
                }
            }

            return result;
        }
        /// <summary>
        /// Runs the configured dump tool with "-u -x1" and the quoted path. It returns null for a
        /// null or empty name and the tool's output on exit code 0. In every other case it returns
        /// the localized failure message, built from the file name and arguments.
        /// </summary>
        private string DoMXFDump(string filename)
        {
            if (filename.IsNullOrEmpty())
                return null;

            var arguments = "-u -x1 \"" + FileUtil.PrependStringForLongFilenames(filename) + "\"";
            var output = "";
            try
            {
                var process = ProcessHelper.RunProcess(ApplicationSettings.Config.Paths.MXFdumpExe, arguments, null, false, 20000, false, true, null, null);
                if (process.exitCode == 0)
                {
                    output = process.output;
                }
                else
                {
                    // A non-zero exit code is routed into the catch, so it gets the same message
                    // as a failed launch.
                    throw new Exception();
                }
            }
            catch
            {
                output = String.Format(Strings.FileProperties_FailToExecute, filename, arguments);
            }

            return output;
        }

        /// <summary>
        /// Applies a result only when it completed, its package is still the controller's current
        /// one and it holds dump data, so a run that finished for an earlier package is dropped.
        /// All dump texts are joined with newlines and searched as one text.
        /// </summary>
        private void MXFDumpResultHandle(MXFDumpResult rs)
        {
            if (rs.status == TaskResult.Status.Completed)
            {
                var ap = rs.assetPackage;

                if (ap != null && ap == axPlayerController.currentAssetPackage && !ap.mxfDumpDatas.IsNullOrEmpty())
                {
                    string mxfText = ap.mxfDumpDatas.Select(md => md.dumpText).sJoin(System.Environment.NewLine);
                    var extracter = new AS11Extracter();
                    var as11Metadatatext = extracter.Extract(mxfText);

                    // The extractor returns null for a dump without the AS-11 scheme, which leaves
                    // the existing as_11 untouched.
                    if (!as11Metadatatext.IsNullOrEmpty())
                    {
                        AssetMetadata.AS_11 deserialized_as11 = AssetMetadataManager.DeserializeAS11Metadata(as11Metadatatext);
                        axPlayerController.assetMetadata.as_11 = deserialized_as11;
                        // as_11 is changed inside assetMetadata instead of assetMetadata being
                        // replaced, so the change is announced by hand.
                        axPlayerController.OnPropertyChanged("assetMetadata");
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Turns dump text into XML: it confirms the AS-11 core scheme in the header, then pulls
        /// out the core, segmentation and UKDPP framework blocks as elements.
        /// </summary>
        public class AS11Extracter
        {
            /// <summary>
            /// Three-step line scan: find "Header Metadata:", then a later "DMSchemes" line, then a
            /// later line naming the AS-11 core scheme. Any number of lines may lie between steps,
            /// and the scan ends at the last step's match or at end of text.
            /// </summary>
            private bool IsAS11File(string mxftext)
            {
                System.IO.StringReader reader = new System.IO.StringReader(mxftext);
                bool bisAs11 = false;
                int status = 0;
                string sLine;

                do
                {
                    sLine = reader.ReadLine();
                    if (sLine == null)
                        continue;

                    switch (status)
                    {
                        case 0:
                            {
                                if (sLine.Contains("Header Metadata:"))
                                    status = 1;
                                break;
                            }
                        case 1:
                            {
                                if (sLine.Contains("DMSchemes"))
                                    status = 2;
                                break;
                            }
                        case 2:
                            {
                                if (sLine.Contains("DMScheme = AS-11 core metadata scheme"))
                                {
                                    bisAs11 = true;
                                    // In a do-while, continue jumps to the loop condition, which
                                    // now ends the loop.
                                    continue;
                                }
                                break;
                            }
                    }

                } while (bisAs11 == false && sLine != null);

                return bisAs11;
            }
            /// <summary>
            /// Returns null when the AS-11 check fails; otherwise wraps the three framework
            /// sections in a Metadata element. A framework that is not found adds an empty string.
            /// </summary>
            public string Extract(string mxftext)
            {
                if (!IsAS11File(mxftext))
                    return null;

                string output = "       <Metadata>\r\n" +
                                extractMXFdump(mxftext, "AS_11_Core_Framework", "DMFramework -> Strong Reference to DM_AS_11_Core_Framework", "DM_AS_11_Core_Framework") +
                                extractMXFdump(mxftext, "AS_11_Segmentation_Framework", "DMFramework -> Strong Reference to DM_AS_11_Segmentation_Framework", "DM_AS_11_Segmentation_Framework") +
                                extractMXFdump(mxftext, "AS_11_UKDPP_Framework", "DMFramework -> Strong Reference to DM_AS_11_UKDPP_Framework", "DM_AS_11_UKDPP_Framework") +
                                "       </Metadata>\r\n";

                return output;
            }

            /// <summary>
            /// Locates a block by three consecutive lines: one containing firstkeywords, the next
            /// containing secondkeywords, and the next containing InstanceUID. Any mismatch sends
            /// the search back to the first step.
            /// </summary>
            private string extractMXFdump(string mxftext, string sectionHeader, string firstkeywords, string secondkeywords)
            {
                string output = string.Empty;
                System.IO.StringReader reader = new System.IO.StringReader(mxftext);
                int status = 0;
                string sLine;

                // Two keywords combination to locate which frame is to be managed and retrieved:
                // First Key Word to locate with all characters and eat space of sub lines.
                int nTempCount;
                int nSpaceCount = 0;

                do
                {
                    sLine = reader.ReadLine();
                    if (sLine == null)
                        continue;

                    switch (status)
                    {
                        case 0:
                            {
                                if (sLine.Contains(firstkeywords))
                                    status = 1;
                                break;
                            }
                        case 1:
                            {
                                if (sLine.Contains(secondkeywords))
                                    status = 2;
                                else
                                    status = 0;
                                break;
                            }
                        case 2:
                            {
                                if (sLine.Contains("InstanceUID"))
                                {
                                    // output is assigned, not appended, so if the three-line
                                    // sequence matches more than once only the last block is
                                    // returned.
                                    output = "              <" + sectionHeader + ">\r\n";
                                    
                                    // The indent of the InstanceUID line fixes the block's depth,
                                    // and only later lines with exactly this indent are read as
                                    // fields. Example: with 8 spaces before InstanceUID, an
                                    // 8-space line is a field, while the first line with 6 or 10
                                    // spaces, or the end of text, ends the block.
                                    nSpaceCount = sLine.TakeWhile(c => c == ' ').Count();

                                    do
                                    {
                                        sLine = reader.ReadLine();

                                        // Eat space of sub line
                                        nTempCount = sLine == null ? -1 : sLine.TakeWhile(c => c == ' ').Count();

                                        if (nSpaceCount == nTempCount)
                                        {
                                            if (sLine.Contains("="))
                                            {
                                                // Build XML for these tags
                                                output += outputMXFdumpLine(sLine);
                                            }
                                        }
                                        
                                    } while ((nSpaceCount == nTempCount) && sLine != null);

                                    // The line that ended the block has already been read and is
                                    // not checked again by the outer scan.
                                    output += "              </" + sectionHeader + ">\r\n";
                                }
                                else
                                    status = 0;
                                break;
                            }
                    }

                } while (sLine != null);

                return output;
            }

            /// <summary>
            /// Splits on the first '=' only, so values may contain '='. Example: "Title = A=B"
            /// gives &lt;title displayname="Title"&gt;A=B&lt;/title&gt;. A line whose key is blank
            /// yields an empty string.
            /// </summary>
            private string outputMXFdumpLine(string line)
            {
                string[] output = new string[2];
                string sNewOutput = string.Empty;

                output = line.Split(new[] { '=' }, 2);

                if (!string.IsNullOrEmpty(output[0].Trim()))
                {
                    // This key is rewritten without its trailing dot before it becomes the element
                    // name and the display name.
                    if (output[0].Trim() == "OtherIdentifiertype.")
                    {
                        output[0] = "OtherIdentifiertype";
                    }

                    // The element name is the lower-cased key and displayname keeps the original
                    // case; the value is inserted XML-escaped.
                    sNewOutput = "                     <" + output[0].Trim().ToLower() + " displayname=\"" + output[0].Trim() + "\">" + System.Security.SecurityElement.Escape(output[1].Trim()) + "</" + output[0].Trim().ToLower() + ">\r\n";
                }



                return sNewOutput;
            }
        }
    }
}
