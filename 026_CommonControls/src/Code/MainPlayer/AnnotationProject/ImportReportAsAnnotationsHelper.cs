/*
 * Finds macros in report text, written as JSON between iris_macro tags, and replaces each one with
 * text produced by a caller-supplied evaluator. GetMacroString builds a macro from a MacroData
 * instance. ProcessMacro runs the regex over a string, deserializes each macro body and passes it
 * to the evaluator. Bodies that cannot be parsed are dropped. The two ProcessMacroIris overloads
 * plug in evaluators that turn the macro's frameNo into a timecode string, one through the player
 * controller and one from an explicit frame rate and drop-frame flag. Neither evaluator checks the
 * macro's type.
 */
using System;
using System.Text.RegularExpressions;
using IXVELIO.DataTypeHandle;
using CommonControls.Code.MainPlayer.Data;
using System.Xml.XPath;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using Newtonsoft.Json;
using IXVELIO.Object;
using Npgsql;
using System.Data.Common;
using IXVELIO.Util;
using IXVELIO.Windows;

namespace CommonControls.Code.MainPlayer.AnnotationProject
{
    public class ImportReportAsAnnotationsHelper
    {
        private const string MACRO_REGEX_STR_PREFIX = "<iris_macro>";
        private const string MACRO_REGEX_STR_SUFFIX = "</iris_macro>";

        /// <summary>
        /// The lazy group stops at the first closing tag, so adjacent macros match separately. `.`
        /// excludes newlines, so a body spread over several lines is not matched. An empty body is
        /// not matched either and stays in the text.
        /// </summary>
        private static string MACRO_REGEX_STR =
            MACRO_REGEX_STR_PREFIX +
            "(?<iris_macro>.+?)" +
            MACRO_REGEX_STR_SUFFIX.Replace("/", @"\/");

        /// <summary>
        /// e.g. <iris_macro>{"type":"Timecode"}</iris_macro>
        /// </summary>
        private static Regex MACRO_REGEX = new Regex(MACRO_REGEX_STR);

        public class MacroData
        {
            /// <summary>
            /// StringEnumConverter writes the enum by name, e.g. "Timecode", rather than by its
            /// number.
            /// </summary>
            [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
            public Type? type { get; set; }
            public long? frameNo { get; set; }

            public string Serialize()
            {
                return JsonConvert.SerializeObject(this);
            }

            /// <summary>
            /// Malformed JSON returns null instead of throwing. ProcessMacro treats that null as a
            /// macro to delete.
            /// </summary>
            public static MacroData Deserialize(string str)
            {
                try
                {
                    return JsonConvert.DeserializeObject<MacroData>(str);
                }
                catch (Exception ex)
                {
                    return null;
                }
            }

            public enum Type
            {
                Timecode
            }
        }

        /// <summary>
        /// With default settings nulls are written too, e.g. frameNo 1 gives
        /// &lt;iris_macro&gt;{"type":"Timecode","frameNo":1}&lt;/iris_macro&gt;.
        /// </summary>
        public static string GetMacroString(MacroData data)
        {
            return MACRO_REGEX_STR_PREFIX + data.Serialize() + MACRO_REGEX_STR_SUFFIX;
        }

        /// <summary>
        /// Builds a string with four timecode macros (frames 1 to 4) and runs it through an
        /// evaluator that returns each raw JSON body, so each tagged span is replaced by its inner
        /// JSON.
        /// </summary>
        public static void example()
        {
            ProcessMacro($"abc 1 {GetMacroString(new MacroData { type = MacroData.Type.Timecode, frameNo=1})} sajdflabc 2 {GetMacroString(new MacroData { type = MacroData.Type.Timecode, frameNo = 2 })} sajdflabc 3 {GetMacroString(new MacroData { type = MacroData.Type.Timecode, frameNo = 3 })} sajdflabc 4 {GetMacroString(new MacroData { type = MacroData.Type.Timecode, frameNo = 4 })} sajdfl",
                (MacroData md, string match_str_value, Match m) =>
                {
                    long? frameNo = md.frameNo;
                    return match_str_value;
                }
            );
        }

        /// <summary>
        /// Receives the parsed macro, its raw JSON body and the regex match. The returned string
        /// replaces the whole tagged span, tags included.
        /// </summary>
        public delegate string ProcessMacroEvaluator(MacroData md, string match_str_value, Match m);

        /// <summary>
        /// str can have this format:
        /// for <iris_macro>{"type":"Timecode","frameNo":0}</iris_macro>
        /// where each macro is replaced with the value returned by pme.
        /// Macros that cannot be read are removed.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="pme"></param>
        public static string ProcessMacro(string str, ProcessMacroEvaluator pme)
        {
            // A string flagged by the IsNullOrEmpty(true) check is returned unchanged, so the
            // regex never runs on null.
            if (str.IsNullOrEmpty(true)) return str;

            return MACRO_REGEX.Replace(str, (Match m) =>
            {
                // The pattern has one capturing group, the named one, so index 1 is the JSON body
                // between the tags.
                string match_str_value = m.Groups[1].Value;
                MacroData md = MacroData.Deserialize(match_str_value);
                // An unreadable body makes the whole macro, tags included, disappear from the
                // output.
                if (md == null) return string.Empty;

                return pme(md, match_str_value, m);
            });
        }

        public static string ProcessMacroIris(AXPlayerController axPlayerController, string str)
        {
            return ImportReportAsAnnotationsHelper.ProcessMacro(str, (MacroData md, string match_str_value, Match m) =>
            {
                long? frameNo = md.frameNo;
                if (frameNo != null)
                {
                    // For example, a macro with frameNo 2 is replaced by whatever timecode text
                    // the controller gives for frame 2. A macro without frameNo becomes an empty
                    // string.
                    return axPlayerController.GetCurrentTimecodeString(frameNo.Value, false);
                }
                else
                {
                    return ""; // doesn't suppose to be here because in this method, frameNo must be specified and not null
                }
            });
        }

        /// <summary>
        /// str can have this format:
        /// for <iris_macro>{"type":"Timecode","frameNo":0}</iris_macro>
        /// where each macro is replaced with the timecode of its frameNo.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="frameRate"></param>
        /// <param name="isDropFrame"></param>
        public static string ProcessMacroIris(string str, double frameRate, bool isDropFrame)
        {
            return ImportReportAsAnnotationsHelper.ProcessMacro(str, (MacroData md, string match_str_value, Match m) =>
            {
                long? frameNo = md.frameNo;
                if (frameNo != null)
                {
                    // The timecode here comes only from the given frame rate and drop-frame flag,
                    // with no player needed. A missing frameNo again yields an empty string.
                    return VideoMaths.ConvertFrameToTimecode(frameNo.Value, frameRate, isDropFrame);
                }
                else
                {
                    return ""; // doesn't suppose to be here because in this method, frameNo must be specified and not null
                }
            });
        }
    }
}
