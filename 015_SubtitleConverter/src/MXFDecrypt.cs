/*
 * Pulls a timed-text subtitle and its ancillary resources out of an MXF file by running three
 * external programs and parsing the text one of them prints. ProcessMXFFile runs the splitter in
 * the destination folder, then runs the dump program into a text file, then ParseMXFDumpFile walks
 * that dump with a chain of flags to map essence stream IDs to resource IDs and instance UIDs in
 * extractedEssenceIDs. When both maps have entries, DecrypFiles hands each split stream file to
 * the decrypter and, for each stream that decrypts without an exception, replaces the map value
 * with the decrypted file's path. Every step reports through the shared errorCode field, which
 * ProcessMXFFile resets to SUCCESS at the start and later steps overwrite on failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using IXVELIO.Util;

namespace SubtitleConverter
{
    /// <summary>
    /// One instance keeps the result of its latest run: each ProcessMXFFile call rewrites errorCode
    /// and, once the dump file opens, replaces extractedEssenceIDs.
    /// </summary>
    public class MXFDecrypt
    {
        /// <summary>
        /// SUCCESS is 0, the enum default. A run reports a single code, and because failures
        /// overwrite one another the one returned is the last failure set.
        /// </summary>
        public enum ERROR_CODES
        {
            SUCCESS,
            COULD_NOT_OPEN_MXF_DUMP_FILE,
            ERROR_READING_MXF_DUMP_FILE,
            MISSING_ANCILLARY_FILES,
            CANNOT_DECRYPT_FILE,
            CANNOT_EXTRACT_FROM_MXF_FILE,
            COULD_NOT_EXTRACT_MXFDUMP_FILE,
            FAILED_TO_PARSE_DUMP_FILE,
        }
        /// <summary>
        /// Both maps are keyed by the essence stream ID parsed as a decimal int. Values start as
        /// the ID text cut from the dump (the ancillary resource ID for image streams, the instance
        /// UID for subtitle streams) and become the decrypted file's full path once that stream
        /// decrypts without an exception.
        /// </summary>
        public class ExtractedEssenceIDs
        {
            public Dictionary<int, string> ImageEssenceStreamIDs { get; set; }
            public Dictionary<int, string> SubtitleEssenceStreamID { get; set; }

            public ExtractedEssenceIDs()
            {
                ImageEssenceStreamIDs = new Dictionary<int, string>();
                SubtitleEssenceStreamID = new Dictionary<int, string>();
            }
        }

        private ERROR_CODES errorCode;

        /// <summary>
        /// Lower-case prefixes tested with StartsWith against trimmed, lower-cased dump lines. Some
        /// are prefixes of others ("package" of "packages", "subdescriptor" of "subdescriptors",
        /// "essencecontainer" of "essencecontainerdata"), so the order of the branches and their
        /// flags in ParseMXFDumpFile decide which one a line counts as.
        /// </summary>
        private const string sHeaderMetadata = "header metadata:";
        private const string sPreface = "preface";
        private const string sContentStorage = "contentstorage";
        private const string sPackages = "packages";
        private const string sPackage = "package";
        private const string sSourcePackage = "sourcepackage";
        private const string sDescriptor = "descriptor";
        private const string sDCTimedTextDescriptor = "dctimedtextdescriptor";
        private const string sSubDescriptors = "subdescriptors";
        private const string sSubDescriptor = "subdescriptor";
        private const string sDCTimedTextResourceSubDescriptor = "dctimedtextresourcesubdescriptor";
        private const string sEssenceStreamID = "essencestreamid";
        private const string sEssenceContainerData = "essencecontainerdata";
        private const string sEssenceContainer = "essencecontainer";
        private const string sAncillaryResourceID = "ancillaryresourceid";
        private const string sInstanceUID = "instanceuid";

        /// <summary>
        /// Null until a first ParseMXFDumpFile call opens its dump file; public so the caller can
        /// read the decrypted paths after ProcessMXFFile returns.
        /// </summary>
        public ExtractedEssenceIDs extractedEssenceIDs;

        /// <summary>
        /// Runs the splitter on the MXF file with sDestinationDir as working directory and blocks
        /// until it exits. Only an exception from starting or waiting reaches ProcessMXFFile as an
        /// error; the program's exit code is not consulted.
        /// </summary>
        private void MXFSplit(string sMXFFilePath, string sMXFFile, string sDestinationDirectory)
        {
            Process _mxfExtractor = new Process();
            _mxfExtractor.StartInfo.WorkingDirectory = sDestinationDirectory;
            _mxfExtractor.StartInfo.Arguments = "\"" + FileUtil.PrependStringForLongFilenames(sMXFFile) + "\"";
            _mxfExtractor.StartInfo.FileName = sMXFFilePath;
            _mxfExtractor.StartInfo.CreateNoWindow = true;
            _mxfExtractor.StartInfo.UseShellExecute = false;
            _mxfExtractor.StartInfo.RedirectStandardOutput = true;
            _mxfExtractor.Start();
            // Output is redirected with no handler attached; reading it asynchronously still
            // drains the pipe, so the child cannot stall on a full output buffer while WaitForExit
            // waits.
            _mxfExtractor.BeginOutputReadLine();
            _mxfExtractor.WaitForExit();
        }

        /// <summary>
        /// Copies the dump program's standard output line by line into sDestinationFile, replacing
        /// any existing file of that name; empty lines are not written.
        /// </summary>
        private void MXFDump(string sMXFDumpPath, string sMXFFile, string sDestinationFile)
        {
            StreamWriter sw = new StreamWriter(sDestinationFile);

            Process _mxfDump = new Process();
            _mxfDump.StartInfo.WorkingDirectory = Path.GetDirectoryName(sDestinationFile);
            _mxfDump.StartInfo.Arguments = "\"" + FileUtil.PrependStringForLongFilenames(sMXFFile) + "\"";
            _mxfDump.StartInfo.FileName = sMXFDumpPath;
            _mxfDump.StartInfo.CreateNoWindow = true;
            _mxfDump.StartInfo.UseShellExecute = false;
            _mxfDump.StartInfo.RedirectStandardOutput = true;
            // Called once per output line on a background thread; e.Data is null when the stream
            // ends, and the emptiness check skips that call as well.
            _mxfDump.OutputDataReceived += new DataReceivedEventHandler((object sender, DataReceivedEventArgs e) => {
                if (!String.IsNullOrEmpty(e.Data))
                {
                    sw.WriteLine(e.Data);
                }
            });
            _mxfDump.Start();
            _mxfDump.BeginOutputReadLine();
            // The parameterless WaitForExit also waits for the asynchronous output handler to
            // reach end of stream, so every line has been written before sw is closed.
            _mxfDump.WaitForExit();

            sw.Close();
        }

        /// <summary>
        /// For each stream ID in each map, builds the split file name from the ID in lower-case hex
        /// padded to four digits plus "_00000000" when bLongFilename is true: ID 22 gives
        /// "_0016_00000000" in sSourceFilesDirectory, and IDs above 0xFFFF keep all their digits
        /// because PadLeft never truncates. Keys are copied into a list first because the loop body
        /// overwrites values in the same dictionary. A failure on one stream sets errorCode and
        /// moves on to the next instead of stopping, and the method returns whatever errorCode
        /// holds at the end.
        /// </summary>
        private ERROR_CODES DecrypFiles(string sDecrypterFilePath, string sDecryptKey, string sSourceFilesDirectory, bool bLongFilename)
        {
            // Extract image essence
            foreach(int i in new List<int>(extractedEssenceIDs.ImageEssenceStreamIDs.Keys))
            {
                string sourceFilePath = "_" + i.ToString("x").PadLeft(4, '0');
                if (bLongFilename)
                    sourceFilePath += "_00000000";
                sourceFilePath = Path.Combine(sSourceFilesDirectory, sourceFilePath);

                // Braces are stripped from the map value, so "{ab12}" becomes "ab12"; a result
                // that IsPlainFileName refuses sets CANNOT_DECRYPT_FILE and the stream is skipped,
                // so an accepted output name lands directly in sSourceFilesDirectory.
                string destFilePath = extractedEssenceIDs.ImageEssenceStreamIDs[i].Replace("{", "").Replace("}", "");
                if (!IsPlainFileName(destFilePath))
                {
                    errorCode = ERROR_CODES.CANNOT_DECRYPT_FILE;
                    continue;
                }
                destFilePath = Path.Combine(sSourceFilesDirectory, destFilePath);

                if (File.Exists(sourceFilePath))
                {
                    try
                    {
                        DecryptFile(sourceFilePath, destFilePath, sDecrypterFilePath, sDecryptKey);
                        // The map value is replaced as soon as DecryptFile returns without
                        // throwing; the existence check after it can still set
                        // CANNOT_DECRYPT_FILE, for example when the decrypter exits without
                        // writing its output.
                        extractedEssenceIDs.ImageEssenceStreamIDs[i] = destFilePath;
                    }
                    catch (Exception)
                    {
                        errorCode = ERROR_CODES.CANNOT_DECRYPT_FILE;
                    }
                    if (!File.Exists(destFilePath))
                    {
                        errorCode = ERROR_CODES.CANNOT_DECRYPT_FILE;
                    }
                }
                else
                {
                    // The split file for this stream ID is absent, so nothing is decrypted and the
                    // map keeps the resource ID text.
                    errorCode = ERROR_CODES.MISSING_ANCILLARY_FILES;
                }
            }
            // Extract subtitle essence
            foreach(int i in new List<int>(extractedEssenceIDs.SubtitleEssenceStreamID.Keys))
            {
                // Same naming and checks as the image loop, except that here the source path also
                // passes through FileUtil.PrependStringForLongFilenames before File.Exists and the
                // decrypter see it.
                string sourceFilePath = "_" + i.ToString("x").PadLeft(4, '0');
                if (bLongFilename)
                    sourceFilePath += "_00000000";
                sourceFilePath = FileUtil.PrependStringForLongFilenames(Path.Combine(sSourceFilesDirectory, sourceFilePath));

                string destFilePath = extractedEssenceIDs.SubtitleEssenceStreamID[i].Replace("{", "").Replace("}", "");
                if (!IsPlainFileName(destFilePath))
                {
                    errorCode = ERROR_CODES.CANNOT_DECRYPT_FILE;
                    continue;
                }
                destFilePath = Path.Combine(sSourceFilesDirectory, destFilePath);

                if (File.Exists(sourceFilePath))
                {
                    try
                    {
                        DecryptFile(sourceFilePath, destFilePath, sDecrypterFilePath, sDecryptKey);
                        extractedEssenceIDs.SubtitleEssenceStreamID[i] = destFilePath;
                    }
                    catch (Exception)
                    {
                        errorCode = ERROR_CODES.CANNOT_DECRYPT_FILE;
                    }
                    if (!File.Exists(destFilePath))
                    {
                        errorCode = ERROR_CODES.CANNOT_DECRYPT_FILE;
                    }
                }
                else
                {
                    errorCode = ERROR_CODES.MISSING_ANCILLARY_FILES;
                }
            }

            return errorCode;
        }

        /// <summary>
        /// True only for a non-empty name, other than "." or "..", with no character from
        /// Path.GetInvalidFileNameChars, a set that holds the directory separator; "ab12" passes,
        /// while "", ".." and "../x" fail.
        /// </summary>
        private static bool IsPlainFileName(string sName)
        {
            return !String.IsNullOrEmpty(sName)
                && sName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && sName != "."
                && sName != "..";
        }

        /// <summary>
        /// Runs the decrypter with three quoted arguments: key, source path, destination path.
        /// Double quotes are removed from the key and a null key becomes an empty quoted argument.
        /// It waits for the program to exit, and the caller judges the result only by whether the
        /// destination file then exists.
        /// </summary>
        private void DecryptFile(String sSourceFilePath, String sDestFilePath, string sDecrypterFilePath, string sDecryptKey)
        {
            Process _mxfAncilliaryDecrypter = new Process();
            _mxfAncilliaryDecrypter.StartInfo.WorkingDirectory = Path.GetDirectoryName(sSourceFilePath);
            _mxfAncilliaryDecrypter.StartInfo.Arguments = "\"" + (sDecryptKey ?? "").Replace("\"", "") + "\"" + " " + "\"" + sSourceFilePath + "\"" + " " + "\"" + sDestFilePath + "\"";
            _mxfAncilliaryDecrypter.StartInfo.FileName = sDecrypterFilePath;
            _mxfAncilliaryDecrypter.StartInfo.CreateNoWindow = true;
            _mxfAncilliaryDecrypter.StartInfo.UseShellExecute = false;
            _mxfAncilliaryDecrypter.StartInfo.RedirectStandardOutput = true;
            _mxfAncilliaryDecrypter.Start();
            _mxfAncilliaryDecrypter.BeginOutputReadLine();
            _mxfAncilliaryDecrypter.WaitForExit();
        }

        /// <summary>
        /// Reads the dump once from top to bottom, advancing a chain of boolean flags; for each
        /// line only the first else-if branch whose flags and prefix match does anything. The
        /// source-package chain pairs an ancillaryresourceid with the next essencestreamid in
        /// ImageEssenceStreamIDs and then resets to look for another subdescriptor; the
        /// essence-container chain maps following essencestreamid lines to the instanceuid in
        /// SubtitleEssenceStreamID. Decryption runs only when both maps have entries; otherwise the
        /// method returns errorCode as it stands, which can be SUCCESS even when nothing was found.
        /// </summary>
        private ERROR_CODES ParseMXFDumpFile(string sFilename, string sDecrypterFilePath, string sDecryptKey)
        {
            StreamReader oDumpResultsStreamReader = null;
            try
            {
                // A dump that cannot be opened sets COULD_NOT_OPEN_MXF_DUMP_FILE and skips
                // parsing, leaving extractedEssenceIDs as it was before this call.
                oDumpResultsStreamReader = new StreamReader(sFilename);
            }
            catch (Exception)
            {
                oDumpResultsStreamReader = null;
                errorCode = ERROR_CODES.COULD_NOT_OPEN_MXF_DUMP_FILE;
            }
            if (oDumpResultsStreamReader != null)
            {
                string sLine = null;
                bool bHeaderMetadataFound = false;
                bool bPrefaceMetadataFound = false;
                bool bContentStorageMetadataFound = false;
                bool bContentStorageMetadataHasLink = false;
                bool bSubContentPackageMetadataFound = false;
                bool bPackagesFound = false;
                bool bPackageFound = false;
                bool bPackageFoundHasLink = false;
                bool bSourcePackageFound = false;
                bool bDescriptorFound = false;
                bool bDescriptorHasLink = false;
                bool bDCTimedTextDescriptorFound = false;
                bool bSubDescriptorsFound = false;
                bool bSubDescriptorFound = false;
                bool bSubDescriptorHasLink = false;
                bool bDCTimedTextResourceSubDescriptorFound = false;
                bool bEssenceResourceFound = false;
                bool bEssenceStreamFound = false;
                bool bEssenceDataFound = false;
                bool bContainerFound = false;
                bool bContainerHasLink = false;
                bool bEssenceContainerDataFound = false;
                bool bInstanceUIDFound = false;
                // Fresh maps for each parse, so entries from an earlier run on this instance are
                // dropped.
                extractedEssenceIDs = new ExtractedEssenceIDs();
                string sEssenceResourceID = null;
                string sEssenceInstanceUID = null;
                while (true)
                {
                    try
                    {
                        // A read error ends the loop the same way as end of file: the entries
                        // gathered so far are kept, and decryption can still run on them, with the
                        // read error stored until a later failure overwrites it.
                        sLine = oDumpResultsStreamReader.ReadLine();
                    }
                    catch(Exception)
                    {
                        errorCode = ERROR_CODES.ERROR_READING_MXF_DUMP_FILE;
                        sLine = null;
                    }
                    if (sLine == null)
                        break;
                    // Matching uses this trimmed lower-case copy, while IDs are cut from the
                    // original line, so their case is kept.
                    string sLineLower = sLine.Trim().ToLower();

                    // structure is, in order introduced in dump file
                    // end of file marker: 00 00 00 00 00 00 00 00 
                    //
                    // header metadata:
                    //  preface
                    //    contentstorage = f8 07 00 
                    //    contentstorage
                    //      package = 24 07 00 
                    //        sourcepackage
                    //          descriptor = 16 07 01 
                    //            descriptor
                    //              dctimedtextdescriptor
                    //                subdescriptors
                    //                 subdescriptor = f7 07 2b 
                    //                   subdescriptor
                    //                     dctimedtextresourcesubdescriptor
                    //                       ancillaryresourceid = 18 07 00 
                    //                       essencestreamid = 04 0e 01 03 01 00 00 00 
                    //                       essencestreamid = 16 0e 01 03 01 00 00 00 
                    //      package
                    //       essencecontainerdata  = ac 07 00 
                    //        essencecontainer = 3b 09 00 
                    //       essencecontainer
                    //       essencecontainerdata = b7 07 2b 
                    //        instanceuid = b8 07 2b 
                    // header metadata:

                    if (!bHeaderMetadataFound && sLineLower.StartsWith(sHeaderMetadata))
                    {
                        bHeaderMetadataFound = true;
                    }
                    else if (bHeaderMetadataFound && !bPrefaceMetadataFound && sLineLower.StartsWith(sPreface))
                    {
                        bPrefaceMetadataFound = true;
                    }
                    else if (bPrefaceMetadataFound && !bContentStorageMetadataFound && sLineLower.StartsWith(sContentStorage))
                    {
                        // Each linked object appears first as "name = id" and then as "name ->
                        // id"; ExtractID with "=" or with "->" tells the two forms apart, since a
                        // separator that is not present leaves one field and returns null.
                        if (ExtractID(sLine, "=") != null)
                        {
                            bContentStorageMetadataFound = true;
                        }
                    }
                    else if (bContentStorageMetadataFound && !bContentStorageMetadataHasLink && sLineLower.StartsWith(sContentStorage))
                    {
                        if (ExtractID(sLine, "->") != null)
                        {
                            bContentStorageMetadataHasLink = true;
                        }
                    }
                    else if (bContentStorageMetadataHasLink && !bSubContentPackageMetadataFound && sLineLower.StartsWith(sContentStorage))
                    {
                        // The third contentstorage line, in any form, marks the start of its
                        // contents, after which the packages list is searched for.
                        bSubContentPackageMetadataFound = true;
                    }
                    else if (bSubContentPackageMetadataFound && !bPackagesFound && sLineLower.StartsWith(sPackages))
                    {
                        bPackagesFound = true;
                    }
                    else if (bPackagesFound && !bPackageFound && sLineLower.StartsWith(sPackage))
                    {
                        if (ExtractID(sLine, "=") != null)
                        {
                            bPackageFound = true;
                        }
                    }
                    else if (bPackageFound && !bPackageFoundHasLink && sLineLower.StartsWith(sPackage))
                    {
                        if (ExtractID(sLine, "->") != null)
                        {
                            bPackageFoundHasLink = true;
                        }
                    }
                    else if (bPackageFoundHasLink && !bSourcePackageFound)
                    {
                        // The line right after a linked package must start with sourcepackage; any
                        // other line clears both package flags, so the search restarts at the next
                        // "package =" line and only source packages reach the descriptor chain.
                        if (sLineLower.StartsWith(sSourcePackage))
                        {
                            bSourcePackageFound = true;
                        }
                        else
                        {
                            bPackageFound = false;
                            bPackageFoundHasLink = false;
                        }
                    }
                    else if (bSourcePackageFound && !bDescriptorFound && sLineLower.StartsWith(sDescriptor))
                    {
                        if (ExtractID(sLine, "=") != null)
                        {
                            bDescriptorFound = true;
                        }
                    }
                    else if (bDescriptorFound && !bDescriptorHasLink && sLineLower.StartsWith(sDescriptor))
                    {
                        if (ExtractID(sLine, "->") != null)
                        {
                            bDescriptorHasLink = true;
                        }
                    }
                    else if (bDescriptorHasLink && !bDCTimedTextDescriptorFound && sLineLower.StartsWith(sDCTimedTextDescriptor))
                    {
                        bDCTimedTextDescriptorFound = true;
                    }
                    else if (bDCTimedTextDescriptorFound && !bSubDescriptorsFound && sLineLower.StartsWith(sSubDescriptors))
                    {
                        bSubDescriptorsFound = true;
                    }
                    else if (bSubDescriptorsFound && !bSubDescriptorFound && sLineLower.StartsWith(sSubDescriptor))
                    {
                        if (ExtractID(sLine, "=") != null)
                        {
                            bSubDescriptorFound = true;
                        }
                    }
                    else if (bSubDescriptorFound && !bSubDescriptorHasLink && sLineLower.StartsWith(sSubDescriptor))
                    {
                        if (ExtractID(sLine, "->") != null)
                        {
                            bSubDescriptorHasLink = true;
                        }
                    }
                    else if (bSubDescriptorHasLink && !bDCTimedTextResourceSubDescriptorFound && sLineLower.StartsWith(sDCTimedTextResourceSubDescriptor))
                    {
                        bDCTimedTextResourceSubDescriptorFound = true;
                    }
                    else if (bDCTimedTextResourceSubDescriptorFound && !bEssenceResourceFound && sLineLower.StartsWith(sAncillaryResourceID))
                    {
                        // Remembers the resource ID until the next essencestreamid line, which is
                        // what pairs the two.
                        sEssenceResourceID = ExtractID(sLine, "=");
                        if (sEssenceResourceID != null)
                        {
                            bEssenceResourceFound = true;
                        }
                    }
                    else if (bEssenceResourceFound && !bEssenceStreamFound && sLineLower.StartsWith(sEssenceStreamID))
                    {
                        string sID = ExtractID(sLine, "=");
                        if (sID != null)
                        {
                            bEssenceStreamFound = true;

                            int imageEssenceStreamID = 0;
                            // TryParse accepts only a decimal integer, so "essencestreamid = 22"
                            // yields stream 22; a value that does not parse adds nothing, but the
                            // flags below are still reset.
                            if (Int32.TryParse(sID, out imageEssenceStreamID))
                            {
                                // The first resource ID seen for a stream ID is kept, and a later
                                // one for the same ID is ignored.
                                if (sEssenceResourceID != null && !extractedEssenceIDs.ImageEssenceStreamIDs.ContainsKey(imageEssenceStreamID))
                                {
                                    extractedEssenceIDs.ImageEssenceStreamIDs[imageEssenceStreamID] = sEssenceResourceID;
                                }
                            }
                            // Clearing the subdescriptor flags lets the next "subdescriptor ="
                            // line start another resource and stream pair, while the source
                            // package and descriptor flags stay set.
                            bSubDescriptorFound = false;
                            bSubDescriptorHasLink = false;
                            bDCTimedTextResourceSubDescriptorFound = false;
                            bEssenceStreamFound = false;
                            bEssenceResourceFound = false;
                            sEssenceResourceID = null;
                        }
                    }
                    else if (bPackageFound && !bEssenceDataFound && sLineLower.StartsWith(sEssenceContainerData))
                    {
                        // This chain needs bPackageFound still set and begins at the first
                        // essencecontainerdata line; being tested after the source-package
                        // branches, it acts only on lines those branches do not claim.
                        bEssenceDataFound = true;
                    }
                    else if (bEssenceDataFound && !bContainerHasLink && sLineLower.StartsWith(sEssenceContainer))
                    {
                        // The "=" line sets bContainerHasLink and the "->" line after it sets
                        // bContainerFound; then an essencecontainerdata line and an instanceuid
                        // line must follow before stream IDs are read.
                        if (ExtractID(sLine, "=") != null)
                        {
                            bContainerHasLink = true;
                        }
                    }
                    else if (bContainerHasLink && !bContainerFound && sLineLower.StartsWith(sEssenceContainer))
                    {
                        if (ExtractID(sLine, "->") != null)
                        {
                            bContainerFound = true;
                        }
                    }
                    else if (bContainerFound && !bEssenceContainerDataFound && sLineLower.StartsWith(sEssenceContainerData))
                    {
                        bEssenceContainerDataFound = true;
                    }
                    else if (bEssenceContainerDataFound && !bInstanceUIDFound && sLineLower.StartsWith(sInstanceUID))
                    {
                        sEssenceInstanceUID = ExtractID(sLine, "=");
                        if (sEssenceInstanceUID != null)
                        {
                            bInstanceUIDFound = true;
                        }
                    }
                    else if (bInstanceUIDFound && !bEssenceStreamFound)
                    {
                        if (sLineLower.StartsWith(sEssenceStreamID))
                        {
                            string sID = ExtractID(sLine, "=");
                            if (sID != null)
                            {
                                bEssenceStreamFound = true;

                                int subtitleEssenceStreamID = 0;
                                if (Int32.TryParse(sID, out subtitleEssenceStreamID))
                                {
                                    // As with image streams, the first entry for a stream ID wins
                                    // and repeats are ignored.
                                    if (!extractedEssenceIDs.SubtitleEssenceStreamID.ContainsKey(subtitleEssenceStreamID))
                                    {
                                        extractedEssenceIDs.SubtitleEssenceStreamID[subtitleEssenceStreamID] = sEssenceInstanceUID;
                                    }
                                }
                                // Resetting the container flags lets another essencecontainer pair
                                // be read, while bEssenceDataFound stays set, so no new opening
                                // essencecontainerdata line is needed.
                                bContainerFound = false;
                                bContainerHasLink = false;
                                bEssenceContainerDataFound = false;
                                bEssenceStreamFound = false;
                            }
                        }
                    }
                }
                oDumpResultsStreamReader.Close();
                if (extractedEssenceIDs.ImageEssenceStreamIDs.Count != 0 && extractedEssenceIDs.SubtitleEssenceStreamID.Count != 0)
                {
                    // Split files are looked for in the dump file's folder with the long
                    // "_XXXX_00000000" names, while MXFSplit runs in sDestinationDir; the two
                    // folders are the same only when the dump file is written into the destination
                    // folder.
                    return DecrypFiles(sDecrypterFilePath, sDecryptKey, Path.GetDirectoryName(sFilename), true);
                }
            }
            return errorCode;
        }

        /// <summary>
        /// Splits on the whole separator string and returns the trimmed second field only when
        /// there are exactly two fields; "package = 24 07 00" with "=" gives "24 07 00", the same
        /// line with "-&gt;" gives null, and a line holding the separator twice also gives null.
        /// </summary>
        private string ExtractID(string sText, string sSeparator)
        {
            string[] fields = sText.Split(new string[] { sSeparator }, StringSplitOptions.None);
            if (fields.Length == 2)
            {
                return fields[1].Trim();
            }
            return null;
        }

        /// <summary>
        /// Extract the subtitle and image essences, decrypt them and store their file names in extractedEssenceIDs.
        /// </summary>
        /// <param name="sMXFFile">The MXF file to extract subtitles and image essences</param>
        /// <param name="sDestinationDir">The destination directory to store these essences</param>
        public ERROR_CODES ProcessMXFFile(string sMXFSplitFilePath, string sMXFDumpFilePath, string sDumpResultsFilePath, string sMXFFile, string sDestinationDir, string sDecrypterFilePath, string sDecryptKey)
        {
            // Reset first, because this method and the ones it calls only ever store failure codes
            // in the shared field.
            errorCode = ERROR_CODES.SUCCESS;

            // Use the mxfsplit executable to extract the essences
            try
            {
                // Each later step runs only while errorCode is still SUCCESS, so a split that
                // throws skips both the dump and the parse.
                MXFSplit(sMXFSplitFilePath, sMXFFile, sDestinationDir);
            }
            catch(Exception)
            {
                errorCode = ERROR_CODES.CANNOT_EXTRACT_FROM_MXF_FILE;
            }

            // Use the mxfdump executable to dump the file's metadata
            if(errorCode == ERROR_CODES.SUCCESS)
            {
                try
                {
                    MXFDump(sMXFDumpFilePath, sMXFFile, sDumpResultsFilePath);
                }
                catch(Exception)
                {
                    errorCode = ERROR_CODES.COULD_NOT_EXTRACT_MXFDUMP_FILE;
                }
            }

            // Parse the mxfdump executable output file to find the essences and decrypt them
            if(errorCode == ERROR_CODES.SUCCESS)
            {
                try
                {
                    // The return value can be ignored because ParseMXFDumpFile and DecrypFiles
                    // already store their failures in errorCode, which is returned below; an
                    // exception thrown while parsing becomes FAILED_TO_PARSE_DUMP_FILE.
                    ParseMXFDumpFile(sDumpResultsFilePath, sDecrypterFilePath, sDecryptKey);
                }
                catch(Exception)
                {
                    errorCode = ERROR_CODES.FAILED_TO_PARSE_DUMP_FILE;
                }
            }

            return errorCode;
        }
    }
}
