/*
 * Merges annotations from a segment data XML file into a caller-supplied set of existing
 * annotations. Parameters are read as JSON from a file, and the existing annotations are converted
 * from their PHP-side shape into Annotation objects before CommonControls'
 * MergeAnnotationsFromXMLFile runs. Once the parameters have parsed and passed validation, the
 * whole result, including any errors, is serialized to outputFilePath, and the returned object
 * then has its Data cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using CommonControls.Code.MainPlayer.Data;
using IrisWebServerFromDotNetUtil.Code.Annotations;
using System.IO;

namespace IrisWebServerFromDotNetUtil.Code.SegmentData
{
    public class SegmentDataManager
    {
        public class ParseSegmentDataXmlFileParams
        {
            public class ParseSegmentDataXmlFileWithOptions
            {
                public string filePath { get; set; }

                public AnnotationMergeOptions importOptions { get; set; }
            }

            public ParseSegmentDataXmlFileWithOptions filePathWithOptions { get; set; }

            /// <summary>
            /// Annotations already stored, in the field layout used by
            /// AnntatationsManager.AnnotationFromPhpCode; they are mapped to Annotation objects
            /// before merging.
            /// </summary>
            public List<AnntatationsManager.AnnotationFromPhpCode> existingAnnotations { get; set; }

            /// <summary>
            /// Optional JSON for the data detection types; when it is null or empty, null is passed
            /// to the merge.
            /// </summary>
            public string segmentDataTypesJson { get; set; }

            public string outputFilePath { get; set; }

            public static ParseSegmentDataXmlFileParams Deserialize(string str)
            {
                try
                {
                    return JsonConvert.DeserializeObject<ParseSegmentDataXmlFileParams>(str);
                }
                catch (Exception e)
                {

                }

                return null;
            }
        }

        public class ParseSegmentDataXmlFilesResult
        {
            public bool Success { get; set; }

            public List<string> ErrorMsgs { get; set; } = new List<string>();

            public AnnotationMergeApiResult Data { get; set; }
        }

        /// <summary>
        /// Takes the path of a JSON file, not a JSON string. Failures found before the merge starts
        /// return without writing any output file.
        /// </summary>
        public static ParseSegmentDataXmlFilesResult ParseSegmentDataXmlFile(string paramFilePath)
        {
            ParseSegmentDataXmlFilesResult ret = new ParseSegmentDataXmlFilesResult();

            ParseSegmentDataXmlFileParams param = null;
            try
            {
                // A missing parameter file leaves param null and is reported as a deserialization
                // failure.
                if (File.Exists(paramFilePath))
                {
                    param = ParseSegmentDataXmlFileParams.Deserialize(File.ReadAllText(paramFilePath));
                }
            }
            catch (Exception e) { }

            if (param == null)
            {
                ret.ErrorMsgs.Add("Cannot deserialize param json string");
                return ret;
            }

            if (param.filePathWithOptions == null || param.filePathWithOptions.filePath.IsNullOrEmpty(false))
            {
                ret.ErrorMsgs.Add("Please provided segment data xml file path");
                return ret;
            }

            // Required because the full result is delivered through this file.
            if (param.outputFilePath.IsNullOrEmpty(false))
            {
                ret.ErrorMsgs.Add("Please provided output file path");
                return ret;
            }

            try
            {
                List<Annotation> existingAnnotations = new List<Annotation>();
                if (param.existingAnnotations.IsNullOrEmpty() == false)
                {
                    // Only the position, time, timecode, ID and type fields are copied; an empty
                    // segment_data gives null DataDetections instead of being deserialized.
                    existingAnnotations = param.existingAnnotations.Select(ea => new Annotation
                    {
                        AnnotationID = ea.id,
                        frameNumber = ea.frame_number,
                        frameNumber_end = ea.frame_number_end,
                        time = ea.time,
                        time_end = ea.time_end,
                        timecode = ea.timecode,
                        timecode_end = ea.timecode_end,
                        DataDetections = ea.segment_data.IsNullOrEmpty(false) ? null : Annotation.DataDetection.Deserialise(ea.segment_data),
                        type = ea.type
                    }).ToList();
                }

                var dataDetectionTypes = param.segmentDataTypesJson.IsNullOrEmpty(false) ? null : JsonConvert.DeserializeObject<AnnotationsXML.DataDetectionTypes>(param.segmentDataTypesJson);

                AnnotationMergeOptions importOptions = param.filePathWithOptions.importOptions;

                AnnotationMergeApiResult result = CommonControls.Code.MainPlayer.Data.Annotations.MergeAnnotationsFromXMLFile(param.filePathWithOptions.filePath, existingAnnotations, dataDetectionTypes, importOptions);

                // Returning from inside the try still runs the finally block, so these failures
                // are also written to outputFilePath.
                if (result == null)
                {
                    ret.ErrorMsgs.Add("Failed to import the xml file");
                    return ret;
                }

                if (result.Success == false)
                {
                    ret.ErrorMsgs.Add(result.ErrorMessage);
                    return ret;
                }

                ret.Data = result;
                ret.Success = true;
            }
            catch (Exception e)
            {
                ret.ErrorMsgs.Add("Failed to import the xml file");
            }
            finally
            {
                try
                {
                    // Runs on success, on failure and after an exception alike; an error while
                    // writing the file is swallowed so it cannot replace the result being
                    // returned.
                    if (param != null && param.outputFilePath.IsNullOrEmpty(false) == false)
                    {
                        File.WriteAllText(param.outputFilePath, JsonConvert.SerializeObject(ret));
                    }
                }
                catch(Exception e)
                {

                }

                // Cleared after serialization, so the merge data reaches the caller only through
                // the output file.
                ret.Data = null;
            }

            return ret;
        }
    }
}
