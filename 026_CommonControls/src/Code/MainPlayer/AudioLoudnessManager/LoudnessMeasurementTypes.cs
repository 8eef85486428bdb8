/*
 * Names the supported loudness measurement types as string constants and maps each one to a
 * display label. GetAllTypes discovers the constants by reflection, so adding a public const
 * string to this class adds it to that list. Measurement types outside that list make
 * LoudnessMeasurementAlgorithm treat its profile as custom.
 */
using System;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.AudioLoudnessManager
{
    public class LoudnessMeasurementTypes
    {
        public const string EBU_R128 = "EBU_R128";
        public const string A85_BS1770_1 = "A85_BS1770_1";
        public const string A85_BS1770_2 = "A85_BS1770_2";
        public const string A85_BS1770_3_OR_4 = "A85_BS1770_3_OR_4";
        public const string DDI_WITH_BS1770_1 = "DDI_WITH_BS1770_1";
        public const string DDI_WITH_BS1770_2 = "DDI_WITH_BS1770_2";
        public const string DDI_WITH_LEQA = "DDI_WITH_LEQA";

        /// <summary>
        /// This table holds labels for all seven constants. Types without an entry are shown by
        /// GetDescription as their raw string.
        /// </summary>
        public static Dictionary<string, string> Descriptions = new Dictionary<string, string>()
        {
            { EBU_R128, "EBU-R128" },
            { A85_BS1770_1, "A85 BS1770-1" },
            { A85_BS1770_2, "A85 BS1770-2" },
            { A85_BS1770_3_OR_4, "A85 BS1770-3/BS1770-4" },
            { DDI_WITH_BS1770_1, "BS1770-1 + Dolby Dialogue Intelligence" },
            { DDI_WITH_BS1770_2, "BS1770-2/BS1770-3/BS1770-4 + Dolby Dialogue Intelligence" },
            { DDI_WITH_LEQA, "Leq(A) + Dolby Dialogue Intelligence" },
        };

        /// <summary>
        /// Only the four non-Dolby types are listed here; the three types that combine with Dolby
        /// Dialogue Intelligence are left out.
        /// </summary>
        public static List<string> TypesForStandard = new List<string>()
        {
            EBU_R128,
            A85_BS1770_1,
            A85_BS1770_2,
            A85_BS1770_3_OR_4
        };

        public static string GetDescription(string Type)
        {
            // An unknown type falls back to the type string itself. A null argument throws from
            // ContainsKey.
            if (Descriptions.ContainsKey(Type)) return Descriptions[Type];
            return Type;
        }

        public static List<string> GetAllTypes()
        {
            var result = new List<string>();
            // GetFields without flags returns only public fields. The filter keeps compile-time
            // string constants, which are literal and not readonly, so the static Descriptions and
            // TypesForStandard fields are skipped.
            var fields = typeof(LoudnessMeasurementTypes).GetFields();
            foreach (var field in fields)
            {
                if (field.IsLiteral && !field.IsInitOnly && field.FieldType == typeof(string))
                result.Add((string)field.GetValue(null)); 
            }
            return result;
        }
    }
}
