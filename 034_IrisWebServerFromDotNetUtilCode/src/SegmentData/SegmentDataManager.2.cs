/*
 * Takes a JSON request listing annotation XML file paths, parses each file through
 * AnnotationsXML.parseXMLIntoAnnotations, and collects the results in path order. The request is
 * deserialized by the nested params type, which returns null instead of throwing. The loop stops
 * at the first file that fails.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;

namespace IrisWebServerFromDotNetUtil.Code.SegmentData
{
    public class SegmentDataManager
    {
        public class ParseSegmentDataXmlFilesParams
        {
            public List<string> filePaths { get; set; }

            /// <summary>
            /// Any JSON error is swallowed and reported as null. Json.NET also returns null for the
            /// literal text null, so the caller's single null check covers both cases.
            /// </summary>
            public static ParseSegmentDataXmlFilesParams Deserialize(string str) {
                try {
                    return JsonConvert.DeserializeObject<ParseSegmentDataXmlFilesParams>(str);
                }
                catch (Exception) { }

                return null;
            }
        }

        public class ParseSegmentDataXmlFilesResult
        {
           public bool Success { get; set; }
            /// <summary>
            /// Holds the results of files parsed before any failure, so it can be non-empty while
            /// Success is false.
            /// </summary>
            public List<CommonControls.Code.MainPlayer.Data.AnnotationsXML.parseAnnotationXMLResult> Datas = new List<CommonControls.Code.MainPlayer.Data.AnnotationsXML.parseAnnotationXMLResult>();
            public List<string> ErrorMsgs = new List<string>();
        }

        public static ParseSegmentDataXmlFilesResult ParseSegmentDataXmlFiles(string paramInJsonString) {
            var result = new ParseSegmentDataXmlFilesResult();

            ParseSegmentDataXmlFilesParams param = null;
            try {
                param = ParseSegmentDataXmlFilesParams.Deserialize(paramInJsonString);
            }
            catch (Exception) {
            }

            if (param == null) {
                result.ErrorMsgs.Add("Cannot deserialize param json string");
                return result;
            }

            var filePaths = param.filePaths;
            if (filePaths.IsNullOrEmpty()) {
                result.ErrorMsgs.Add("Please provided segment data xml file paths");
                return result;
            }

            try {
                for (int i = 0; i < filePaths.Count; i++) {
                    // The prefix uses the zero-based position; for example, the third path reports
                    // as "Item 2 - ".
                    var messagePrefix = "Item " + i.ToString() + " - ";
                    var filePath = filePaths[i];

                    try {
                        var data = CommonControls.Code.MainPlayer.Data.AnnotationsXML.parseXMLIntoAnnotations(filePath);

                        // A null result, a result with success false and a thrown exception all
                        // end the whole run at this file, and later paths are never parsed.
                        if (data == null) {
                            result.ErrorMsgs.Add(messagePrefix + "Failed to import the xml file");
                            return result;
                        }

                        if (data.success == false) {
                            result.ErrorMsgs.Add(messagePrefix + data.errorMsg);
                            return result;
                        }

                        result.Datas.Add(data);
                    }
                    catch (Exception) {
                        result.ErrorMsgs.Add(messagePrefix + "Failed to import the xml file");
                        return result;
                    }
                }

                // Reached only when every path parsed, so Success true means Datas holds one entry
                // per path in the same order.
                result.Success = true;
            }
            catch (Exception) { }

            return result;
        }
    }
}
