/*
 * Command-line tool with two modes. Given an MXF file and an output path, it runs an external
 * splitter into a working folder and parses every XML document found there. It sorts those
 * documents by root element into global data and frame data, then writes one combined metadata XML
 * whose layout depends on the version read from the global data. Given only a metadata file to
 * validate, it runs a Validation pass and prints the grouped messages. The builder helpers all
 * take the output XmlDocument so that created and imported nodes belong to it. Most of them report
 * problems by appending to one shared list of strings, which ProcessFiles prints at the end
 * instead of throwing.
 */
using CommandLine;
using CommandLine.Text;
using DoviXML.Resources;
using IXVELIO;
using IXVELIO.Util;
using IXVELIO.XML;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace DoviXML
{
    /// <summary>
    /// Holds only constants and static methods and keeps no fields. State moves between methods
    /// through parameters: the output XmlDocument, the parent element being filled, and the shared
    /// message list.
    /// </summary>
    class Program
    {
        /// <summary>
        /// ProgramName and the company constant below fill the Software and Author elements that
        /// AddRevision writes into every revision record.
        /// </summary>
        const string ProgramName = "DoviXML";
        const string DorsaDex = "DorsaDex, Inc.";
        /// <summary>
        /// Root element names compared exactly, and case-sensitively, with each parsed document's
        /// DocumentElement.Name in ProcessFiles. A document whose root matches neither name is
        /// counted as an error.
        /// </summary>
        const string DolbyVisionFrameData = "DolbyVisionFrameData";
        const string DolbyVisionGlobalData = "DolbyVisionGlobalData";
        /// <summary>
        /// The two schema namespaces are written as xmlns:xsd and xmlns:xsi attributes, and only on
        /// the root of the Common.Version205 output.
        /// </summary>
        const string xsdSchema = @"http://www.w3.org/2001/XMLSchema";
        const string xslSchemaInstance = @"http://www.w3.org/2001/XMLSchema-instance";
        /// <summary>
        /// Default namespaces for the DolbyLabsMDF root in BuildDoviMetadata402. Each is picked by
        /// an exact match of the version string against Common.Version402, Version500 or
        /// Version510.
        /// </summary>
        const string xmlns402 = @"http://www.dolby.com/schemas/dvmd/4_0_2";
        const string xmlns500 = @"http://www.dolby.com/schemas/dvmd/5_0_0";
        const string xmlns510 = @"http://www.dolby.com/schemas/dvmd/5_1_0";

        /// <summary>
        /// Keys of the dictionary that ProcessFiles fills and both builders read. A key is present
        /// only if at least one document with that root element was found.
        /// </summary>
        enum DoviXMLDocType
        {
            DolbyVisionGlobalData,
            DolbyVisionFrameData
        }

        /// <summary>
        /// Bound by the CommandLine parser with case-insensitive option names, as set in Main.
        /// Every option is a string, so Debug and GMRawResults are on only when given exactly the
        /// value 1.
        /// </summary>
        class Options
        {
            [Option("file", HelpText = @"MXF input file to process")]
            public string file { get; set; }

            [Option("outMD", HelpText = @"XML output file of the MXF metadata file to be generated")]
            public string outMD { get; set; }

            [Option("validateMetadata", HelpText = @"Specifies XML metadata file to validate")]
            public string validateMetadata { get; set; }

            [Option("GMRawResults", HelpText = @"Generates output in DorsaDex Raw results format")]
            public string GMRawResults { get; set; }

            [Option("TempDir", HelpText = @"Temporary folder to hold extracted files from MXF")]
            public string TempDir { get; set; }

            [Option("Debug", HelpText = @"Enable debug mode")]
            public string debug { get; set; }
        }

        /// <summary>
        /// Chooses a mode from the parsed options. The file and outMD options together run
        /// extraction. Otherwise validateMetadata runs validation. If neither applies, or parsing
        /// failed, the auto-built help text is printed.
        /// </summary>
        static void Main(string[] args)
        {
            // CaseSensitive = false lets, for example, --FILE or --debug match the declared option
            // names.
            Parser parser = new Parser(settings =>
            {
                settings.CaseSensitive = false;
            });

            bool bDebug = false;
            bool bRawResults = false;
            bool bDisplayUsage = false;

            StringBuilder outputText = new StringBuilder();

            Options opt = null;

            // WithParsed runs only on success, so opt stays null only when parsing fails. That
            // null is what switches on the usage display below. With no arguments at all, parsing
            // succeeds with every option null, and usage is reached later through the missing
            // validateMetadata instead.
            ParserResult<Options> parserResults = parser.ParseArguments<Options>(args)
                        .WithParsed(o =>
                        {
                            opt = o;
                        });

            if(opt == null)
            {
                bDisplayUsage = true;
                outputText.Append(Strings.NoArgsSpecified + Environment.NewLine);
            }

            if(!bDisplayUsage)
            {
                string sFilename = opt.file;
                string sOutMD = opt.outMD;
                string sOutProps = null;

                // Extraction mode needs both paths. The properties path is passed as null here,
                // and a null TempDir makes ProcessFiles create and later delete a random folder
                // under the system temp path.
                if (sFilename != null && sOutMD != null)
                {
                    ProcessFiles(sFilename, sOutMD, sOutProps, opt.TempDir);
                }
                else
                {
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.BackgroundColor = ConsoleColor.Black;

                    string sDebug = opt.debug;
                    string sGMRaw = opt.GMRawResults;
                    string sValidateMetadata = opt.validateMetadata;
                    string sMXFProperties = null;
                    string sCPLProperties = null;

                    // Compared as exact strings: only "1" turns the flag on, and any other value,
                    // such as "true", leaves it off.
                    if (sDebug != null && sDebug == @"1")
                    {
                        bDebug = true;
                    }

                    if (sGMRaw != null && sGMRaw == @"1")
                    {
                        bRawResults = true;
                    }

                    if(sValidateMetadata == null)
                    {
                        bDisplayUsage = true;
                    }
                    else
                    {
                        // The raw-results flag goes to the validator and is also used below to
                        // choose between tagged and plain labels.
                        Validation validation = new Validation(bRawResults);
                        MXFProperties mxfProperties = new MXFProperties();

                        if (sMXFProperties != null && mxfProperties.OpenXMLDocument(sMXFProperties))
                        {
                            validation.AddMXFProperties(mxfProperties);
                        }

                        CPLProperties cplProperties = new CPLProperties();

                        if (sCPLProperties != null && cplProperties.OpenXMLDocument(sCPLProperties))
                        {
                            validation.AddCPLProperties(cplProperties);
                        }

                        // Every OutputType that the printing loop and the final verdict read is
                        // seeded with an empty list before ProcessXML receives the dictionary.
                        // Indexing the ERROR and ERRORWITHMETAFIERSUGGESTION lists later therefore
                        // cannot throw KeyNotFoundException.
                        Dictionary<OutputType, List<string>> errors = new Dictionary<OutputType, List<string>>();

                        errors[OutputType.TRACE] = new List<string>();
                        errors[OutputType.INFO] = new List<string>();
                        errors[OutputType.WARNING] = new List<string>();
                        errors[OutputType.ERROR] = new List<string>();
                        errors[OutputType.WARNINGPROPERTIESFILE] = new List<string>();
                        errors[OutputType.ERRORWITHMETAFIERSUGGESTION] = new List<string>();

                        validation.ProcessXML(sValidateMetadata, sMXFProperties, errors);

                        // Each non-empty group is printed line by line and followed by a blank
                        // line. Empty groups print nothing at all.
                        foreach (KeyValuePair<OutputType, List<string>> item in errors)
                        {
                            if (item.Value.Count > 0)
                            {
                                foreach (string sStr in item.Value)
                                {
                                    // Only warnings and both error kinds get a label prefix;
                                    // TRACE, INFO and WARNINGPROPERTIESFILE lines print bare. For
                                    // example, an ERROR entry "bad value" prints as "ERROR: bad
                                    // value" in plain mode and "<ERROR>ERROR</ERROR>: bad value"
                                    // in raw mode.
                                    if (item.Key == OutputType.WARNING || item.Key == OutputType.ERROR || item.Key == OutputType.ERRORWITHMETAFIERSUGGESTION)
                                    {
                                        if(bRawResults)
                                        {
                                            AddColourTagsForGMRaw(item.Key.ToString());
                                        }
                                        else
                                        {
                                            Console.Write(item.Key.ToString());
                                        }
                                        // In plain mode the suggestion variant prints its full
                                        // enum name as the label. It then appends " - " and the
                                        // MalformedXMLInMXF resource text after the message.
                                        if(item.Key == OutputType.ERRORWITHMETAFIERSUGGESTION)
                                        {
                                            Console.WriteLine(@": " + sStr + @" - " + Strings.MalformedXMLInMXF);
                                        }
                                        else
                                        {
                                            Console.WriteLine(@": " + sStr);
                                        }
                                    }
                                    else
                                    {
                                        Console.WriteLine(sStr);
                                    }
                                }

                                Console.WriteLine();
                            }
                        }

                        Console.WriteLine();

                        // The verdict counts only the two error groups, so a run that produced
                        // only warnings still prints NoIssuesFound.
                        if (errors[OutputType.ERROR].Count + errors[OutputType.ERRORWITHMETAFIERSUGGESTION].Count > 0)
                        {
                            Console.WriteLine(Strings.ErrorInvalidMetadata);
                        }
                        else
                        {
                            Console.WriteLine(Strings.NoIssuesFound);
                        }

                        // Debug mode waits for a key press before exiting. Console.ReadKey needs
                        // an interactive console and throws InvalidOperationException when input
                        // is redirected.
                        if (bDebug)
                        {
                            Console.WriteLine();
                            Console.WriteLine(@"This only appears in DEBUG mode. Press any key to continue...");
                            Console.ReadKey();
                        }
                    }
                }
            }

            if (bDisplayUsage)
            {
                // The identity lambdas leave the default help text and examples unchanged. The
                // false argument turns off the verb index, and 80 is the maximum display width.
                string helptext = HelpText.AutoBuild<Options>(parserResults, h => { return h; }, f => { return f; }, false, 80);
                Console.WriteLine(helptext);
            }
        }

        /// <summary>
        /// Word-wraps text so every printed line starts with indentSpaces spaces and, with its
        /// trailing space allowance, stays within Console.WindowWidth. Words are split on single
        /// spaces, so runs of spaces produce empty words that each still add a separator.
        /// </summary>
        private static void WriteIndented(string text, int indentSpaces)
        {
            string indent = new string(' ', indentSpaces);
            int width = Console.WindowWidth - indentSpaces;
            string[] words = text.Split(' ');

            var line = new StringBuilder(indent);
            foreach (string word in words)
            {
                // The wrap limit works out to indent plus width, which is WindowWidth. For
                // example, with a width of 40 and a 4-space indent, a line of length 35 plus a
                // 5-letter word plus 1 gives 41, so the line is printed first and the word starts
                // the next one. A single word longer than the limit is still appended whole and
                // overflows.
                if (line.Length + word.Length + 1 > indent.Length + width)
                {
                    Console.WriteLine(line.ToString());
                    line.Clear();
                    line.Append(indent);
                }
                // A space is added only after at least one word is on the line, so each line
                // begins directly after the indent.
                if (line.Length > indent.Length)
                {
                    line.Append(' ');
                }
                line.Append(word);
            }

            // Flushes the last partial line. A text that produced no words beyond the indent
            // prints nothing here.
            if (line.Length > indent.Length)
            {
                Console.WriteLine(line.ToString());
            }
        }

        /// <summary>
        /// Writes the label wrapped in a tag pair of the same name, with the suggestion variant
        /// reduced to a plain ERROR tag. Any other text writes nothing, so the caller's ": message"
        /// is then printed with no label.
        /// </summary>
        private static void AddColourTagsForGMRaw(string sText)
        {
            if(sText == @"WARNING")
            {
                Console.Write(@"<WARNING>WARNING</WARNING>");
            }
            else if(sText == @"ERROR" || sText == @"ERRORWITHMETAFIERSUGGESTION")
            {
                Console.Write(@"<ERROR>ERROR</ERROR>");
            }
        }

        /// <summary>
        /// Creates the output folder and starts the splitter executable that sits next to this
        /// assembly, passing the folder to RunProcess. It returns the running process without
        /// waiting, so the caller must wait for exit before listing the folder. Any exception, for
        /// example from creating the folder or starting the process, is recorded in errors and null
        /// is returned.
        /// </summary>
        private static Process ExtractDoviMetadata(string sFilename, string sOutputDirectory, List<string> errors)
        {
            Process proc = null;

            try
            {
                Directory.CreateDirectory(sOutputDirectory);

                string sModulePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                // The input path is first adjusted by FileUtil.PrependStringForLongFilenames and
                // then wrapped in quotes, so paths containing spaces reach the executable as a
                // single argument.
                string sArgument = @"-1 -q " + @"""" + FileUtil.PrependStringForLongFilenames(sFilename) + @"""";

                proc = RunExternalProcess.RunProcess(Path.Combine(sModulePath, @"mxfsplit.exe"), sOutputDirectory, sArgument);
            }
            catch (Exception ex)
            {
                errors.Add(ex.Message);
            }

            return proc;
        }

        /// <summary>
        /// Follows the same pattern as ExtractDoviMetadata for the dump executable. The arguments
        /// are the dictionary file from the assembly folder after -m, the output file after -o,
        /// then the input, each adjusted and quoted. The process is returned unwaited, and null is
        /// returned with the message recorded on failure.
        /// </summary>
        private static Process ExtractMXFProperties(string sFilename, string sOutputFile, List<string> errors)
        {
            Process proc = null;

            try
            {
                string sModulePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string sXMLDictionaryFile = Path.Combine(sModulePath, "dict.xml");

                // The argument order is fixed: the -m pair, then the -o pair, then the input file
                // last.
                string sArguments = @"-m " + @"""" + FileUtil.PrependStringForLongFilenames(sXMLDictionaryFile) + @"""" + @" -o " + @"""" + FileUtil.PrependStringForLongFilenames(sOutputFile) + @"""" + @" " + @"""" + FileUtil.PrependStringForLongFilenames(sFilename) + @"""";

                proc = RunExternalProcess.RunProcess(Path.Combine(sModulePath, @"mxfDUMP.exe"), null, sArguments);
            }
            catch (Exception ex)
            {
                errors.Add(ex.Message);
            }

            return proc;
        }

        /// <summary>
        /// Runs the whole extraction path in order: start the extractors, wait for all of them,
        /// parse every file in the working folder, then build the output only if no message was
        /// recorded so far. Every collected message is printed at the end. A temp folder made here
        /// is deleted in finally, but a caller-supplied TempDir is left in place with its extracted
        /// files.
        /// </summary>
        private static void ProcessFiles(string sFilename, string sOutMD, string sOutProps, string sTempDir)
        {
            string sWorkingDirectory = sTempDir;

            if (sWorkingDirectory == null)
            {
                // GetRandomFileName only produces a name and creates nothing on disk;
                // ExtractDoviMetadata creates the folder.
                sWorkingDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            }

            List<string> errors = new List<string>();

            try
            {
                List<Process> procs = new List<Process>();

                Process proc = ExtractDoviMetadata(sFilename, sWorkingDirectory, errors);

                if (proc != null)
                {
                    procs.Add(proc);
                }

                if (errors == null)
                {
                    errors = new List<string>();
                }

                if (sOutProps != null)
                {
                    Process procMXFProperties = ExtractMXFProperties(sFilename, sOutProps, errors);

                    if(procMXFProperties != null)
                    {
                        procs.Add(procMXFProperties);
                    }
                }

                // The extractors may run at the same time and are all awaited here, before the
                // folder is read. An exception from one process object is ignored so the remaining
                // processes are still awaited.
                foreach (Process procObj in procs)
                {
                    try
                    {
                        if (!procObj.HasExited)
                        {
                            procObj.WaitForExit();
                        }
                    }
                    catch (Exception) { };
                }

                // Each list holds root elements in the order GetFiles returned the files and the
                // documents appeared within them. That order decides shot grouping in
                // AddDoviFrameData.
                Dictionary<DoviXMLDocType, List<XmlElement>> elementsXMLDocuments = new Dictionary<DoviXMLDocType, List<XmlElement>>();

                // Every file in the folder is treated as XML. If ExtractDoviMetadata failed before
                // creating the folder, GetFiles throws and control goes to the outer catch, which
                // prints the collected messages and the exception message.
                string[] files = Directory.GetFiles(sWorkingDirectory);

                foreach (string sFile in files)
                {
                    try
                    {
						StringBuilder sb = new StringBuilder();
						using (StreamReader sr = new StreamReader(sFile))
						{
							sb.Append(sr.ReadToEnd());
						}

                        // One file may hold several concatenated XML documents, so the text is
                        // split on the declaration start and each piece gets the prefix back. For
                        // example, "<?xml version="1.0"?><A/><?xml version="1.0"?><B/>" splits
                        // into "", "version="1.0"?><A/>" and "version="1.0"?><B/>". The empty
                        // first piece is skipped and the other two load as separate documents. If
                        // any piece fails to load, its message is recorded and the rest of that
                        // file is skipped.
                        string[] splitFileContents = sb.ToString().Split(new[] { @"<?xml " }, StringSplitOptions.None);

                        if (splitFileContents != null && splitFileContents.Length > 0)
                        {
                            foreach (string xmlDoc in splitFileContents)
                            {
                                if (!string.IsNullOrEmpty(xmlDoc))
                                {
                                    string sXMLDoc = "<?xml " + xmlDoc;

                                    XmlDocument document = new XmlDocument();

                                    // Later lookups use bare names with SelectNodes, which in
                                    // XPath match only elements in no namespace.
                                    string sXMLDocNoNameSpace = sXMLDoc.StripNamespace();

                                    document.LoadXml(sXMLDocNoNameSpace);

                                    XmlElement xmlRoot = document.DocumentElement;

                                    // Only the two known root names are kept. Any other root
                                    // records UnknownXMLType, and that message alone stops the
                                    // build below.
                                    if (xmlRoot.Name == DolbyVisionFrameData)
                                    {
                                        if (!elementsXMLDocuments.ContainsKey(DoviXMLDocType.DolbyVisionFrameData))
                                        {
                                            elementsXMLDocuments[DoviXMLDocType.DolbyVisionFrameData] = new List<XmlElement>();
                                        }

                                        elementsXMLDocuments[DoviXMLDocType.DolbyVisionFrameData].Add(xmlRoot);
                                    }
                                    else if (xmlRoot.Name == DolbyVisionGlobalData)
                                    {
                                        if (!elementsXMLDocuments.ContainsKey(DoviXMLDocType.DolbyVisionGlobalData))
                                        {
                                            elementsXMLDocuments[DoviXMLDocType.DolbyVisionGlobalData] = new List<XmlElement>();
                                        }

                                        elementsXMLDocuments[DoviXMLDocType.DolbyVisionGlobalData].Add(xmlRoot);
                                    }
                                    else
                                    {
                                        errors.Add(Strings.UnknownXMLType);
                                    }
                                }
                            }
                        }
                        else
                        {
                            errors.Add(Strings.UnableToExtractXML);
                        }
                    }
                    catch (Exception exc)
                    {
                        errors.Add(exc.Message);
                    }
                }

                // The build runs only when no message was recorded, so any extraction or parsing
                // problem suppresses the output file entirely. A count of 2 or more means both
                // keys are present, since the enum defines only two.
                if (errors == null || errors.Count == 0)
                {
                    if (elementsXMLDocuments != null)
                    {
                        if (elementsXMLDocuments.Count >= 2)
                        {
                            BuildDoviMetadata(elementsXMLDocuments, sOutMD, errors);
                        }
                        else
                        {
                            errors.Add(Strings.UnableToExtractXML);
                        }
                    }
                    else
                    {
                        errors.Add(Strings.UnableToExtractXML);
                    }
                }

                // Messages recorded by the build are printed here as well, because
                // BuildDoviMetadata and its helpers report through this same list.
                if (errors != null)
                {
                    foreach (string sError in errors)
                    {
                        Console.WriteLine(sError);
                    }
                }

            }
            catch (Exception exc)
            {
                // Reached on an unexpected exception, such as a missing working folder or an
                // exception thrown by the build. Messages collected up to that point are printed
                // before the exception text.
                foreach (string sError in errors)
                {
                    Console.WriteLine(sError);
                }

                Console.WriteLine(exc.Message);
            }
            finally
            {
                // Deletes the folder recursively only when this method chose it. A failed delete,
                // for example because a file is still open, is ignored.
                if (sTempDir == null)
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(sWorkingDirectory);

                    try
                    {
                        directoryInfo.Delete(true);
                    }
                    catch (Exception) { };
                }
            }
        }

        /// <summary>
        /// Reads the version from the first global-data document and dispatches on it. A value
        /// exactly equal to Common.Version205 goes to BuildDoviMetadata205; any other value goes to
        /// BuildDoviMetadata402. The UTF-8 declaration is placed in the output document here,
        /// before either builder appends the root.
        /// </summary>
        private static void BuildDoviMetadata(Dictionary<DoviXMLDocType, List<XmlElement>> xmlDocs, string sOutputFile, List<string> sOutput)
        {
            //Create document to put xml output into
            XmlDocument outputDoc = new XmlDocument();

            //Create declaration
            XmlDeclaration xmldecl = outputDoc.CreateXmlDeclaration(@"1.0", @"UTF-8", null);

            // DocumentElement is null on a new document, and InsertBefore with a null reference
            // node appends, so the declaration becomes the first child.
            XmlElement root = outputDoc.DocumentElement;

            //Insert xml declaration prior to added element
            outputDoc.InsertBefore(xmldecl, root);

            if (xmlDocs.ContainsKey(DoviXMLDocType.DolbyVisionGlobalData) &&
                xmlDocs[DoviXMLDocType.DolbyVisionGlobalData] != null &&
                xmlDocs[DoviXMLDocType.DolbyVisionGlobalData].Count > 0)
            {
                XmlElement globalDataElement = xmlDocs[DoviXMLDocType.DolbyVisionGlobalData][0];

                //Default to 2.0.5 as no version specified
                string sVersion = Common.Version205;

                //Find version number from DoviGlobalData element
                if (globalDataElement.HasAttribute(@"version"))
                {
                    // A version attribute takes priority; a Version child element is consulted
                    // only when the attribute is absent.
                    sVersion = globalDataElement.GetAttribute(@"version");
                }
                else if (globalDataElement.HasChildNodes)
                {
                    // The first Version child's first child node supplies the value. An empty
                    // <Version/> records CannotFindVersionNumberInXML but keeps the
                    // Common.Version205 default, so the build still continues.
                    XmlNodeList versionList = globalDataElement.SelectNodes(@"Version");

                    if (versionList != null && versionList.Count > 0)
                    {
						if (versionList[0].ChildNodes != null && versionList[0].ChildNodes.Count > 0)
						{
							sVersion = versionList[0].ChildNodes[0].Value;
						}
						else
						{
							sOutput.Add(Strings.CannotFindVersionNumberInXML);
						}
					}
                }

                // sVersion becomes null when the first node inside Version is not text, because an
                // element's Value is null. That stops the build with a message.
                if (sVersion != null)
                {
                    if (sVersion == Common.Version205)
                    {
                        BuildDoviMetadata205(sVersion, xmlDocs, outputDoc, sOutputFile, sOutput);
                    }
                    else
                    {
                        BuildDoviMetadata402(sVersion, xmlDocs, outputDoc, sOutputFile, sOutput);
                    }
                }
                else
                {
                    sOutput.Add(Strings.CannotFindVersionNumberInXML);
                }
            }
            else
            {
                sOutput.Add(Strings.DolbyVisionGlobalDataMissing);
            }
        }

        /// <summary>
        /// Groups the frame-data documents into Shot elements under destParent by their Record In
        /// and Duration pair. Consecutive documents with the same pair share one Shot, and a change
        /// opens a new one. For each document that has FrameData, a Frame is added to the current
        /// Shot with EditOffset equal to FrameNumber minus In. For example, documents with In 100,
        /// Duration 3 and FrameNumber 100, 101, 102 give one Shot with offsets 0, 1, 2; a next
        /// document with In 103 opens a second Shot.
        /// </summary>
        private static void AddDoviFrameData(string sParentID, string sVersion, XmlDocument outputDoc, List<XmlElement> doviFrameData, XmlElement destParent, List<string> sErrors)
        {
            if (outputDoc != null && destParent != null)
            {
                if (doviFrameData != null && doviFrameData.Count > 0)
                {
                    string sLastRecordIn = null;
                    string sLastRecordDuration = null;
                    XmlElement elementShot = null;

                    for (int iIndex = 0; iIndex < doviFrameData.Count; iIndex++)
                    {
                        XmlElement doviFrameDataItem = doviFrameData[iIndex];

                        XmlNodeList recordNodeList = doviFrameDataItem.SelectNodes(@"Record");

                        if (recordNodeList != null && recordNodeList.Count > 0)
                        {
                            if (recordNodeList[0].ChildNodes != null && recordNodeList[0].ChildNodes.Count > 0)
                            {
                                string sRecordIn = null;
                                string sRecordDuration = null;

                                // Scans every child of the first Record and keeps only In and
                                // Duration, taking the first child node's value of each. A child
                                // with no content, such as an empty <In/>, records CannotFindNode
                                // for Record.
                                for (int iClipIndex = 0; iClipIndex < recordNodeList[0].ChildNodes.Count; iClipIndex++)
                                {
                                    if (recordNodeList[0].ChildNodes[iClipIndex].ChildNodes != null && recordNodeList[0].ChildNodes[iClipIndex].ChildNodes.Count > 0)
                                    {
                                        string sName = recordNodeList[0].ChildNodes[iClipIndex].Name;
                                        string sValue = recordNodeList[0].ChildNodes[iClipIndex].ChildNodes[0].Value;

                                        if (sName == @"In")
                                        {
                                            sRecordIn = sValue;
                                        }
                                        else if (sName == @"Duration")
                                        {
                                            sRecordDuration = sValue;
                                        }
                                    }
                                    else
                                    {
                                        sErrors.Add(string.Format(Strings.CannotFindNode, "Record"));
                                    }
                                }

                                // A document missing either value adds no Shot or Frame here and
                                // does not update the last pair, so the next document is compared
                                // with the previous complete one.
                                if (sRecordIn != null && sRecordDuration != null)
                                {
                                    XmlNodeList frameData = doviFrameDataItem.SelectNodes(@"FrameData");

                                    bool bCanAddFrameInfo = false;

                                    if (frameData != null && frameData.Count > 0)
                                    {
                                        bCanAddFrameInfo = true;
                                    }

                                    // The comparison is on raw strings, so "0100" and "100" are
                                    // treated as different shots. The first complete document
                                    // always opens a Shot, because the last pair starts out null.
                                    if(sRecordIn != sLastRecordIn || sRecordDuration != sLastRecordDuration)
                                    {
                                        elementShot = outputDoc.CreateElement(string.Empty, @"Shot", string.Empty);

                                        AddShot(sParentID, sVersion, outputDoc, doviFrameDataItem, elementShot, destParent, sErrors);
                                    }

                                    if (bCanAddFrameInfo)
                                    {
                                        if(elementShot != null)
                                        {
                                            XmlNodeList frameSequenceNodeList = doviFrameDataItem.SelectNodes(@"FrameNumber");

                                            if (frameSequenceNodeList != null && frameSequenceNodeList.Count > 0)
                                            {
                                                if (frameSequenceNodeList[0].ChildNodes != null && frameSequenceNodeList[0].ChildNodes.Count > 0)
                                                {
                                                    string sFrameNumber = frameSequenceNodeList[0].ChildNodes[0].Value;
                                                    int iFrameNumber;
                                                    // Both numbers are parsed with TryParse. A bad frame
                                                    // number is reported before a bad In, and either
                                                    // failure drops only this Frame, not the Shot.
                                                    bool bParsedFrameInfo = Int32.TryParse(sFrameNumber, out iFrameNumber);

                                                    int iRecordIn;
                                                    bool bParsedRecordIn = Int32.TryParse(sRecordIn, out iRecordIn);

                                                    if (!bParsedFrameInfo)
                                                    {
                                                        sErrors.Add(string.Format(Strings.InvalidFrameNumber, sFrameNumber));
                                                    }
                                                    else if (!bParsedRecordIn)
                                                    {
                                                        sErrors.Add(string.Format(Strings.InvalidFrameIn, sRecordIn));
                                                    }
                                                    else
                                                    {
                                                        // There is no range check, so a FrameNumber below In
                                                        // gives a negative EditOffset. For example, 98 minus
                                                        // 100 is -2.
                                                        AddFrameData(sVersion, outputDoc, doviFrameDataItem, elementShot, iFrameNumber - iRecordIn, sErrors);
                                                    }
                                                }
                                                else
                                                {
                                                    sErrors.Add(string.Format(Strings.CannotFindNode, "FrameNumber"));
                                                }
                                            }
                                            else
                                            {
                                                sErrors.Add(string.Format(Strings.CannotFindNode, "FrameNumber"));
                                            }
                                        }
                                    }

                                    sLastRecordIn = sRecordIn;
                                    sLastRecordDuration = sRecordDuration;
                                }
                            }
                            else
                            {
                                sErrors.Add(string.Format(Strings.CannotFindNode, "Record"));
                            }
                        }
                        else
                        {
                            sErrors.Add(string.Format(Strings.CannotFindNode, "Record"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one Frame with EditOffset first and then the payload, and appends it to the Shot.
        /// For Common.Version205, the children of all FrameData elements are merged into one new
        /// PluginNode. If there is no FrameData, existing PluginNode elements are copied as they
        /// are, and CannotFindNode is recorded if those are missing too. Other versions put the
        /// merged FrameData children into DVDynamicData inside a new PluginNode.
        /// </summary>
        private static void AddFrameData(string sVersion, XmlDocument outputDoc, XmlElement sourceParent, XmlElement elementShot, int iEditOffset, List<string> sErrors)
        {
            XmlElement frame = outputDoc.CreateElement(string.Empty, @"Frame", string.Empty);

            AddNodeToElement(outputDoc, iEditOffset.ToString(), frame, @"EditOffset");

            if (sVersion == Common.Version205)
            {
                if (!AddNodesToElement(outputDoc, sourceParent, frame, @"FrameData", @"PluginNode"))
                {
                    AddNodesToElement(outputDoc, sourceParent, frame, @"PluginNode", sErrors);
                }
            }
            else
            {
                XmlElement pluginNodeElement = outputDoc.CreateElement(string.Empty, @"PluginNode", string.Empty);

                frame.AppendChild(pluginNodeElement);

                AddNodesToElement(outputDoc, sourceParent, pluginNodeElement, @"FrameData", @"DVDynamicData");
            }

            elementShot.AppendChild(frame);
        }

        /// <summary>
        /// Fills a new Shot with a fresh random UniqueID. For Common.Version205 it then adds a
        /// Source block whose ParentID points at the SourceList entry and whose In is fixed at 0.
        /// After that come copies of the frame document's Record and PluginNode, and the Shot is
        /// attached to destParent. AddTracks passes a null parent ID, which is only reached on the
        /// other branch, where no Source block is built.
        /// </summary>
        private static void AddShot(string sParentID, string sVersion, XmlDocument outputDoc, XmlElement sourceParent, XmlElement elementShot, XmlElement destParent, List<string> sErrors)
        {
            Guid uidShot = Guid.NewGuid();

            AddNodeToElement(outputDoc, uidShot.ToString(), elementShot, @"UniqueID");

            if (sVersion == Common.Version205)
            {
                XmlElement elementSource = outputDoc.CreateElement(string.Empty, @"Source", string.Empty);

                if(sParentID != null)
                {
                    AddNodeToElement(outputDoc, sParentID, elementSource, @"ParentID");
                    AddNodeToElement(outputDoc, @"0", elementSource, @"In");
                    elementShot.AppendChild(elementSource);
                }
                else
                {
                    sErrors.Add(Strings.CannotFindParentID);
                }
            }

            AddNodesToElement(outputDoc, sourceParent, elementShot, @"Record", sErrors);
            AddNodesToElement(outputDoc, sourceParent, elementShot, @"PluginNode", sErrors);

            destParent.AppendChild(elementShot);
        }

        /// <summary>
        /// Used by BuildDoviMetadata402 and runs in order. It first writes NumberVideoTracks, set
        /// to the count of sNodeName children, and the two aspect ratios. Then it creates one Track
        /// per sNodeName child, all under a single Video element. Each Track gets its name, a new
        /// UniqueID, EditRate, ColorEncoding, Level6, a rebuilt PluginNode and the shots. Every
        /// track receives the same frame-data list, so with two track names the shots and frames
        /// appear under both.
        /// </summary>
        private static void AddTracks(string sVersion, List<XmlElement> doviFrameData, XmlDocument outputDoc, XmlElement sourceParent, XmlElement destParent, string sNodeName, List<string> sErrors)
        {
            XmlNodeList nodeList = sourceParent.SelectNodes(sNodeName);

            string sTrackName = null;

            if (nodeList != null && nodeList.Count > 0)
            {
                AddNodeToElement(outputDoc, nodeList.Count.ToString(), destParent, @"NumberVideoTracks");
                AddNodeToElement(outputDoc, sourceParent, destParent, @"CanvasAspectRatio", sErrors);
                AddNodeToElement(outputDoc, sourceParent, destParent, @"ImageAspectRatio", sErrors);

                XmlElement elementVideo = outputDoc.CreateElement(string.Empty, @"Video", string.Empty);

                destParent.AppendChild(elementVideo);

                for (int iIndex = 0; iIndex < nodeList.Count; iIndex++)
                {
                    //Track
                    XmlElement elementTrack = outputDoc.CreateElement(string.Empty, @"Track", string.Empty);

                    elementVideo.AppendChild(elementTrack);

                    if (nodeList[iIndex].ChildNodes != null && nodeList[iIndex].ChildNodes.Count > 0)
                    {
                        // The track name is the first child node's value of that TrackName
                        // element. It is written under an element named sNodeName, so the output
                        // keeps the input's element name.
                        sTrackName = nodeList[iIndex].ChildNodes[0].Value;

                        //TrackName
                        XmlElement elementTrackName = outputDoc.CreateElement(string.Empty, sNodeName, string.Empty);
                        XmlText textTrackName = outputDoc.CreateTextNode(sTrackName);
                        elementTrackName.AppendChild(textTrackName);

                        elementTrack.AppendChild(elementTrackName);
                    }
                    else
                    {
                        sErrors.Add(string.Format(Strings.CannotFindNode, sNodeName));
                    }

                    Guid uidTrack = Guid.NewGuid();
                    AddNodeToElement(outputDoc, uidTrack.ToString(), elementTrack, @"UniqueID");

                    //EditRate
                    AddNodeToElement(outputDoc, sourceParent, elementTrack, @"EditRate", sErrors);

                    //ColorEncoding
                    AddNodesToElement(outputDoc, sourceParent, elementTrack, @"ColorEncoding", sErrors);

                    //L6
                    AddNodesToElement(outputDoc, sourceParent, elementTrack, @"Level6", sErrors);

                    //PluginNode
                    XmlElement elementPluginNode = outputDoc.CreateElement(string.Empty, @"PluginNode", string.Empty);

                    XmlNodeList pluginNodeList = sourceParent.SelectNodes(@"PluginNode");

                    if (pluginNodeList != null && pluginNodeList.Count > 0 && pluginNodeList[0].ChildNodes != null)
                    {
                        // Copies the first PluginNode's children one name at a time. A
                        // DVGlobalData child is rebuilt from its Characteristics children: their
                        // contents and attributes go into a new DVGlobalData, so the
                        // Characteristics wrapper itself is dropped. If there are no
                        // Characteristics, nothing is added and no message is recorded.
                        for(int iDVChildNode = 0; iDVChildNode < pluginNodeList[0].ChildNodes.Count; iDVChildNode++)
                        {
                            XmlNode pluginNodeChild = pluginNodeList[0].ChildNodes[iDVChildNode];

                            if (pluginNodeChild.Name == @"DVGlobalData")
                            {
                                AddNodesToElement(outputDoc, pluginNodeChild as XmlElement, elementPluginNode, @"Characteristics", @"DVGlobalData", bSetAttribute: true);
                            }
                            else
                            {
                                AddNodesToElement(outputDoc, pluginNodeList[0] as XmlElement, elementPluginNode, pluginNodeChild.Name, sErrors);
                            }
                        }

						elementTrack.AppendChild(elementPluginNode);
					}
                    else
                    {
                        sErrors.Add(string.Format(Strings.CannotFindNode, "PluginNode"));
                    }

                    // Every track gets the full shot list. With no frame data, the track is left
                    // without shots and CannotFindDoviFrameData is recorded once per track.
                    if(doviFrameData != null && doviFrameData.Count > 0)
                    {
                        AddDoviFrameData(null, sVersion, outputDoc, doviFrameData, elementTrack, sErrors);
                    }
                    else
                    {
                        sErrors.Add(Strings.CannotFindDoviFrameData);
                    }
                }
            }
            else
            {
                sErrors.Add(string.Format(Strings.CannotFindNode, sNodeName));
            }
        }

        /// <summary>
        /// Copies the text of the first sNodeName child of sourceParent into a new element with the
        /// same name. When the node or its content is missing, CannotFindNode is recorded and the
        /// element is still written empty, so the output always keeps that element.
        /// </summary>
        private static void AddNodeToElement(XmlDocument outputDoc, XmlElement sourceParent, XmlElement destParent, string sNodeName, List<string> sErrors)
        {
            XmlNodeList nodeList = sourceParent.SelectNodes(sNodeName);

            string sText = null;

            if (nodeList != null && nodeList.Count > 0)
            {
                if (nodeList[0].ChildNodes != null && nodeList[0].ChildNodes.Count > 0)
                {
                    sText = nodeList[0].ChildNodes[0].Value;
                }
                else
                {
                    sErrors.Add(string.Format(Strings.CannotFindNode, sNodeName));
                }
            }
            else
            {
                sErrors.Add(string.Format(Strings.CannotFindNode, sNodeName));
            }

            XmlElement element = outputDoc.CreateElement(string.Empty, sNodeName, string.Empty);
            XmlText text = outputDoc.CreateTextNode(sText);
            element.AppendChild(text);

            destParent.AppendChild(element);
        }

        /// <summary>
        /// Deep-imports every direct sNodeName child into outputDoc and appends the copies.
        /// ImportNode is required because a node owned by one XmlDocument cannot be appended to
        /// another.
        /// </summary>
        private static void AddNodesToElement(XmlDocument outputDoc, XmlElement sourceParent, XmlElement destParent, string sNodeName, List<string> sErrors)
        {
            XmlNodeList nodeList = sourceParent.SelectNodes(sNodeName);

            if (nodeList != null && nodeList.Count > 0)
            {
                for (int iIndex = 0; iIndex < nodeList.Count; iIndex++)
                {
                    XmlNode node = nodeList[iIndex];

                    XmlNode importNode = outputDoc.ImportNode(node, true);

                    destParent.AppendChild(importNode);
                }
            }
            else
            {
                sErrors.Add(string.Format(Strings.CannotFindNode, sNodeName));
            }
        }

        /// <summary>
        /// Merges the children of every matching node into one new element named sNewNodeName. It
        /// returns whether any match existed, and with no match it adds nothing and records
        /// nothing, leaving that to the caller. For example, two &lt;FrameData&gt; elements with
        /// one child each give one new element holding both children. Appending the same element
        /// once per match only moves it, so destParent gains a single child.
        /// </summary>
        private static bool AddNodesToElement(XmlDocument outputDoc, XmlElement sourceParent, XmlElement destParent, string sNodeName, string sNewNodeName, bool bSetAttribute = false)
        {
            bool bNodeExists = false;

            XmlNodeList nodeList = sourceParent.SelectNodes(sNodeName);

            if (nodeList != null && nodeList.Count > 0)
            {
                XmlElement destNodeParentElement = outputDoc.CreateElement(string.Empty, sNewNodeName, string.Empty);

                for (int indexNodeList = 0; indexNodeList < nodeList.Count; indexNodeList++)
                {
                    if(nodeList[indexNodeList].ChildNodes != null && nodeList[indexNodeList].ChildNodes.Count > 0)
                    {
                        for (int indexChildNode = 0; indexChildNode < nodeList[indexNodeList].ChildNodes.Count; indexChildNode++)
                        {
                            XmlNode childNode = nodeList[indexNodeList].ChildNodes[indexChildNode];

                            // Attributes are copied only when bSetAttribute is set, and only from
                            // matches that have children. LocalName is used, so an attribute
                            // prefix is dropped, and a later match's value overwrites an earlier
                            // one of the same name.
                            if(nodeList[indexNodeList].Attributes != null && nodeList[indexNodeList].Attributes.Count > 0 && bSetAttribute)
                            {
                                foreach (XmlAttribute attribute in nodeList[indexNodeList].Attributes)
                                {
                                    destNodeParentElement.SetAttribute(attribute.LocalName, attribute.Value);
                                }
                            }

                            XmlNode importNode = outputDoc.ImportNode(childNode, true);

                            destNodeParentElement.AppendChild(importNode);
                        }
                    }

                    destParent.AppendChild(destNodeParentElement);
                }

                bNodeExists = true;
            }

            return bNodeExists;
        }

        /// <summary>
        /// Appends a new element whose only content is sText. It is used for generated values such
        /// as GUIDs, counts and EditOffset, and records nothing.
        /// </summary>
        private static void AddNodeToElement(XmlDocument outputDoc, string sText, XmlElement destParent, string sNodeName)
        {
            XmlElement element = outputDoc.CreateElement(string.Empty, sNodeName, string.Empty);
            XmlText text = outputDoc.CreateTextNode(sText);
            element.AppendChild(text);

            destParent.AppendChild(element);
        }

        /// <summary>
        /// Builds a Revision element in outputDoc holding a UTC timestamp, the author, the program
        /// name, the entry assembly version and an empty Comment. It then imports that element into
        /// the source document and appends it to node, which is a source RevisionHistory. The
        /// callers import the history afterwards, so the new Revision ends up in the output and the
        /// source tree is changed as well.
        /// </summary>
        private static void AddRevision(XmlNode node, XmlDocument outputDoc, XmlDocument importFromDocument)
        {
            XmlNode revisionNode = outputDoc.CreateElement(string.Empty, @"Revision", string.Empty);

            XmlNode dateNode = outputDoc.CreateElement(string.Empty, @"DateTime", string.Empty);
            // The "o" round-trip format on a UTC value includes fractional seconds and ends with
            // Z.
            string sDate = DateTime.UtcNow.ToString(@"o", CultureInfo.InvariantCulture);
            XmlText dateText = outputDoc.CreateTextNode(sDate);
            dateNode.AppendChild(dateText);
            revisionNode.AppendChild(dateNode);

            XmlNode authorNode = outputDoc.CreateElement(string.Empty, @"Author", string.Empty);
            XmlText authorText = outputDoc.CreateTextNode(DorsaDex);
            authorNode.AppendChild(authorText);
            revisionNode.AppendChild(authorNode);
            
            XmlNode softwareNode = outputDoc.CreateElement(string.Empty, @"Software", string.Empty);
            XmlText softwareText = outputDoc.CreateTextNode(ProgramName);
            softwareNode.AppendChild(softwareText);
            revisionNode.AppendChild(softwareNode);

            System.Version softwareVersion = Assembly.GetEntryAssembly().GetName().Version;

            XmlNode softwareVersionNode = outputDoc.CreateElement(string.Empty, @"SoftwareVersion", string.Empty);
            XmlText softwareVersionText = outputDoc.CreateTextNode(softwareVersion.ToString());
            softwareVersionNode.AppendChild(softwareVersionText);
            revisionNode.AppendChild(softwareVersionNode);

            XmlNode commentNode = outputDoc.CreateElement(string.Empty, @"Comment", string.Empty);
            XmlText commentText = outputDoc.CreateTextNode(null);
            commentNode.AppendChild(commentText);
            revisionNode.AppendChild(commentNode);

            // The Revision must belong to the source document before it can be appended to a
            // source node, which is why it is imported the opposite way from the other helpers.
            XmlNode importNode = importFromDocument.ImportNode(revisionNode, true);

            node.AppendChild(importNode);
        }

        /// <summary>
        /// Builds the namespaced layout for every version other than Common.Version205. The root
        /// comes first, then Version, the revision histories and one Output containing
        /// CompositionName, a UniqueID and the tracks from AddTracks. The result is written through
        /// TidyUpXML. Global data and frame data must both be present, otherwise CannotParseXML is
        /// recorded, and only the first global-data document is used.
        /// </summary>
        private static void BuildDoviMetadata402(string sVersion, Dictionary<DoviXMLDocType, List<XmlElement>> xmlDocs, XmlDocument outputDoc, string sOutputFile, List<string> sErrors)
        {
            if (xmlDocs.ContainsKey(DoviXMLDocType.DolbyVisionGlobalData) &&
                xmlDocs[DoviXMLDocType.DolbyVisionGlobalData] != null &&
                xmlDocs[DoviXMLDocType.DolbyVisionGlobalData].Count > 0 &&
                xmlDocs.ContainsKey(DoviXMLDocType.DolbyVisionFrameData) &&
                xmlDocs[DoviXMLDocType.DolbyVisionFrameData] != null &&
                xmlDocs[DoviXMLDocType.DolbyVisionFrameData].Count > 0)
            {
                XmlElement globalDataElement = xmlDocs[DoviXMLDocType.DolbyVisionGlobalData][0];

                XmlElement rootElement = null;

                if (sVersion == Common.Version402)
                {
                    rootElement = outputDoc.CreateElement(string.Empty, @"DolbyLabsMDF", xmlns402);
                }
                else if (sVersion == Common.Version500)
                {
                    rootElement = outputDoc.CreateElement(string.Empty, @"DolbyLabsMDF", xmlns500);
                }
                else if (sVersion == Common.Version510)
                {
                    rootElement = outputDoc.CreateElement(string.Empty, @"DolbyLabsMDF", xmlns510);
                }

                if (rootElement != null)
                {
                    outputDoc.AppendChild(rootElement);
                }

                // Version is appended first under the root, ahead of the revision histories and
                // Outputs, which follow in the order they are appended below.
                AddNodeToElement(outputDoc, globalDataElement, outputDoc.DocumentElement, @"Version", sErrors);

                // Everything after Version, including the file write, runs only when the global
                // data has child nodes; otherwise no file is written.
                if (globalDataElement.HasChildNodes)
                {
                    XmlNodeList versionList = globalDataElement.SelectNodes(@"RevisionHistory");

                    if (versionList != null && versionList.Count > 0)
                    {
                        for(int indexRevisions = 0; indexRevisions < versionList.Count; indexRevisions++)
                        {
                            XmlNode revisionNode = versionList[indexRevisions];

                            // AddRevision runs before the import so the new Revision is included
                            // in the copied history.
                            AddRevision(revisionNode, outputDoc, globalDataElement.OwnerDocument);

                            XmlNode importNode = outputDoc.ImportNode(revisionNode, true);
                            outputDoc.DocumentElement.AppendChild(importNode);
                        }
                    }

                    XmlElement outputsElement = outputDoc.CreateElement(string.Empty, @"Outputs", string.Empty);

                    XmlElement outputElement = outputDoc.CreateElement(string.Empty, @"Output", string.Empty);

                    AddNodeToElement(outputDoc, globalDataElement, outputElement, @"CompositionName", sErrors);

                    Guid outputUniqueID = Guid.NewGuid();

                    AddNodeToElement(outputDoc, outputUniqueID.ToString(), outputElement, @"UniqueID");

                    // Track names come from the TrackName children of the global data, and every
                    // track receives all of the frame data.
                    AddTracks(sVersion, xmlDocs[DoviXMLDocType.DolbyVisionFrameData], outputDoc, globalDataElement, outputElement, @"TrackName", sErrors);

					outputsElement.AppendChild(outputElement);
					outputDoc.DocumentElement.AppendChild(outputsElement);

                    try
                    {
                        // TidyUpXML serialises, cleans and re-indents the document. The resulting
                        // string is written with StreamWriter's default UTF-8 encoding, and an
                        // existing file is overwritten.
                        string sXML = TidyUpXML(outputDoc, sVersion);

                        using (StreamWriter streamWriter = new StreamWriter(sOutputFile))
                        {
                            streamWriter.WriteLine(sXML);
                        }
                    }
                    catch (Exception exc)
                    {
                        sErrors.Add(exc.Message);
                    }
                }
            }
            else
            {
                sErrors.Add(Strings.CannotParseXML);
            }
        }

        /// <summary>
        /// Serialises the document and, for the three namespaced versions, removes every xmlns=""
        /// by plain text replacement. It then re-indents through beautify and, for
        /// Common.Version510 only, upper-cases the encoding name in the declaration. Child elements
        /// were created with an empty namespace under a root in a default namespace, so the writer
        /// declares xmlns="" on them. Once the text is removed, reparsing in beautify places them
        /// in the root's namespace.
        /// </summary>
        private static string TidyUpXML(XmlDocument xmlDoc, string sVersion)
        {
            string sXML = XMLDocumentToString(xmlDoc);

            //For some reason, .NET XML document output is adding xmlns="" in the middle of the XML
            //This is doing a simple string replace to remove it. Edge case that for a given element, xmlns="" is valid in the XML, but
            //we're not using this anywhere in the XML doc so replacing it is OK for our requirements. 
            if (sVersion == Common.Version510 ||
                sVersion == Common.Version500 ||
                sVersion == Common.Version402)
            {
                sXML = sXML.Replace(@"xmlns=""""", string.Empty);
            }

            sXML = beautify(sXML);

            // beautify writes the encoding name in lower case, so only the Common.Version510
            // output gets the upper-case form.
            if(sVersion == Common.Version510)
            {
                sXML = sXML.Replace(@"encoding=""utf-8""", @"encoding=""UTF-8""");
            }
            
            return sXML;
        }

        /// <summary>
        /// Writes the whole document, declaration included, through an XmlWriter with default
        /// settings into a StringWriter. It flushes the writer before reading the buffer, so no
        /// buffered text is lost.
        /// </summary>
        private static string XMLDocumentToString(XmlDocument xmlDoc)
        {
            using (StringWriter sw = new StringWriter())
            using (XmlWriter xw = XmlWriter.Create(sw))
            {
                xmlDoc.WriteTo(xw);
                xw.Flush();
                return sw.GetStringBuilder().ToString();
            }
        }

        /// <summary>
        /// Reparses the text and writes it with two-space indentation and the platform newline. It
        /// returns the bytes decoded as UTF-8. UTF8Encoding(false) keeps a byte order mark out of
        /// the buffer, so the returned string starts with the declaration and not with an invisible
        /// U+FEFF.
        /// </summary>
        private static string beautify(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = "  ",
                NewLineChars = Environment.NewLine,
                NewLineHandling = NewLineHandling.Replace,
                Encoding = new UTF8Encoding(false)
            };

            using (var ms = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(ms, settings))
                {
                    doc.Save(writer);

                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// Builds the layout used for Common.Version205. The root carries a version attribute and
        /// the xsd and xsi prefixes, followed by the revision histories. Next comes one SourceList
        /// entry whose UniqueID becomes every shot's ParentID. Then comes one Output with a single
        /// track holding copies of Rate, ColorEncoding, Level6 and PluginNode, plus the shots.
        /// Unlike the other builder, it writes straight through an indenting XmlWriter without
        /// TidyUpXML.
        /// </summary>
        private static void BuildDoviMetadata205(string sVersion, Dictionary<DoviXMLDocType, List<XmlElement>> xmlDocs, XmlDocument outputDoc, string sOutputFile, List<string> sErrors)
        {
            if (xmlDocs.ContainsKey(DoviXMLDocType.DolbyVisionGlobalData) &&
                xmlDocs[DoviXMLDocType.DolbyVisionGlobalData] != null &&
                xmlDocs[DoviXMLDocType.DolbyVisionGlobalData].Count > 0 &&
                xmlDocs.ContainsKey(DoviXMLDocType.DolbyVisionFrameData) &&
                xmlDocs[DoviXMLDocType.DolbyVisionFrameData] != null &&
                xmlDocs[DoviXMLDocType.DolbyVisionFrameData].Count > 0)
            {
                XmlElement globalDataElement = xmlDocs[DoviXMLDocType.DolbyVisionGlobalData][0];
                
                XmlElement rootElement = outputDoc.CreateElement(string.Empty, @"DolbyLabsMDF", string.Empty);
                // The namespace prefixes are set as ordinary attributes on a root that has no
                // namespace. Elements created later with an empty namespace therefore need no
                // xmlns="", and no text clean-up follows.
                rootElement.SetAttribute(@"version", sVersion);
                rootElement.SetAttribute(@"xmlns:xsd", xsdSchema);
                rootElement.SetAttribute(@"xmlns:xsi", xslSchemaInstance);

                outputDoc.AppendChild(rootElement);

                if (globalDataElement.HasChildNodes)
                {
                    XmlNodeList versionList = globalDataElement.SelectNodes(@"RevisionHistory");

                    if (versionList != null && versionList.Count > 0)
                    {
                        for(int indexRevisions = 0; indexRevisions < versionList.Count; indexRevisions++)
                        {
                            XmlNode node = versionList[indexRevisions];

                            AddRevision(node, outputDoc, globalDataElement.OwnerDocument);

                            XmlNode importNode = outputDoc.ImportNode(node, true);
                            outputDoc.DocumentElement.AppendChild(importNode);
                        }
                    }

                    XmlElement sourceList = outputDoc.CreateElement(string.Empty, @"SourceList", string.Empty);

                    XmlElement sourceElement = outputDoc.CreateElement(string.Empty, @"Source", string.Empty);

                    Guid sourceID = Guid.NewGuid();
                    AddNodeToElement(outputDoc, sourceID.ToString(), sourceElement, @"UniqueID");

                    sourceList.AppendChild(sourceElement);

                    outputDoc.DocumentElement.AppendChild(sourceList);

                    XmlElement outputsElement = outputDoc.CreateElement(string.Empty, @"Outputs", string.Empty);

                    XmlElement outputElement = outputDoc.CreateElement(string.Empty, @"Output", string.Empty);
                    // The Output name here and the Track name below are fixed literals, not values
                    // taken from the input.
                    outputElement.SetAttribute("name", "Domestic Digital Cinema");

                    Guid outputID = Guid.NewGuid();
                    AddNodeToElement(outputDoc, outputID.ToString(), outputElement, @"UniqueID");

                    //Only one video track is written
                    AddNodeToElement(outputDoc, "1", outputElement, @"NumberVideoTracks");

                    //No audio tracks are written
                    AddNodeToElement(outputDoc, "0", outputElement, @"NumberAudioTracks");

                    AddNodeToElement(outputDoc, globalDataElement, outputElement, @"CanvasAspectRatio", sErrors);
                    AddNodeToElement(outputDoc, globalDataElement, outputElement, @"ImageAspectRatio", sErrors);

                    XmlElement videoElement = outputDoc.CreateElement(string.Empty, @"Video", string.Empty);

                    outputElement.AppendChild(videoElement);

                    XmlElement trackElement = outputDoc.CreateElement(string.Empty, @"Track", string.Empty);
                    trackElement.SetAttribute(@"name", @"Main Layer");

                    videoElement.AppendChild(trackElement);

                    Guid videoTrackID = Guid.NewGuid();
                    AddNodeToElement(outputDoc, videoTrackID.ToString(), trackElement, @"UniqueID");

                    AddNodesToElement(outputDoc, globalDataElement, trackElement, @"Rate", sErrors);

                    AddNodesToElement(outputDoc, globalDataElement, trackElement, @"ColorEncoding", sErrors);

                    AddNodesToElement(outputDoc, globalDataElement, trackElement, @"Level6", sErrors);

                    AddNodesToElement(outputDoc, globalDataElement, trackElement, @"PluginNode", sErrors);

                    // The string passed here is the same GUID written into the Source UniqueID
                    // above, which ties each shot's ParentID to that entry.
                    AddDoviFrameData(sourceID.ToString(), sVersion, outputDoc, xmlDocs[DoviXMLDocType.DolbyVisionFrameData], trackElement, sErrors);

                    outputsElement.AppendChild(outputElement);
                    outputDoc.DocumentElement.AppendChild(outputsElement);

                    try
                    {
                        XmlWriterSettings settings = new XmlWriterSettings();
                        settings.Indent = true;
                        settings.Encoding = new UTF8Encoding(false);

                        // An existing output file is overwritten, and a failure while creating or
                        // writing it is recorded as a message rather than thrown.
                        using (XmlWriter xw = XmlWriter.Create(sOutputFile, settings))
                        {
                            outputDoc.Save(xw);
                        }
                    }
                    catch (Exception exc)
                    {
                        sErrors.Add(exc.Message);
                    }
                }
            }
            else
            {
                sErrors.Add(Strings.CannotParseXML);
            }
        }
    }
}
