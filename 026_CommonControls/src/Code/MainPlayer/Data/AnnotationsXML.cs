/*
 * Parses annotation XML into a parseAnnotationXMLResult that holds the imported annotations and,
 * when the document has them, the grouped segment types. The XML can come from a file path, a
 * string or an XDocument that is already loaded, and all three end in parseXMLIntoAnnotations. The
 * file and string variants turn any load or parse exception into a failed result with the
 * exception message appended. The XDocument variant fails only when the root is missing or not
 * named annotations. Each annotation element becomes an ImportedAnnotation, and its timing is kept
 * as frame numbers or as rebuilt timecode or time strings. DataDetectionTypes holds the map from
 * group to types, with helpers to add, count and search types, to show them as a grouped WPF view
 * and to compare two such views.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Xml.Linq;
using CommonControls.resources;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Reads the annotation XML that Annotations.GenerateXMLFromAnnotations2 writes: an
    /// &lt;annotations&gt; root with an optional &lt;segmentTypeList&gt; of named groups and one
    /// &lt;annotation&gt; per entry (messages, priority, segmentType, timing in frames, timecode or
    /// time).
    /// </summary>
    public class AnnotationsXML
    {
        /// <summary>
        /// The segment (data detection) types of a project, by group; stored as JSON in the
        /// project's data_detection_list.
        /// </summary>
        public class DataDetectionTypes
        {
            /// <summary>
            /// The map from group name to its types. The setter is public, so the map or any of its
            /// lists can be null, and every member below treats null as empty.
            /// </summary>
            public Dictionary<string, List<string>> groupToDataDetectionType { get; set; } = new Dictionary<string, List<string>>();

            /// <summary>
            /// Creates the map, or the group's list, when it is null or absent. A type already in
            /// that group is not added again, but the same type can sit in several groups. For
            /// example, adding ("A","x") twice and then ("B","x") leaves A:[x] and B:[x], and Count
            /// is 2.
            /// </summary>
            public void AddDataDetectionType(string sGroup, string sType)
            {
                if (groupToDataDetectionType == null)
                    groupToDataDetectionType = new Dictionary<string, List<string>>();

                List<string> types;
                if (!groupToDataDetectionType.TryGetValue(sGroup, out types) || types == null)
                {
                    types = new List<string>();
                    groupToDataDetectionType[sGroup] = types;
                }
                if (!types.Contains(sType))
                    types.Add(sType);
            }

            // How many types there are over all groups; callers store the list only when it is
            // above 0. Not part of the stored JSON.
            [Newtonsoft.Json.JsonIgnore]
            public int Count
            {
                // Sums the list sizes over all groups and counts a null list as 0. For example,
                // A:[x,y] and B:null give 2.
                get { return groupToDataDetectionType == null ? 0 : groupToDataDetectionType.Values.Sum(types => types == null ? 0 : types.Count); }
            }

            /// <summary>
            /// Searches every group with List.Contains, which uses default string equality and is
            /// therefore case-sensitive.
            /// </summary>
            public bool DataDetectionTypeExists(string sType)
            {
                return groupToDataDetectionType != null &&
                    groupToDataDetectionType.Values.Any(types => types != null && types.Contains(sType));
            }

            /// <summary>
            /// The types as a view of Annotations.DataDetectionTypeAndGroup grouped by their group,
            /// as the tree list of segment types shows them.
            /// </summary>
            public static ListCollectionView SetAsCollection(DataDetectionTypes dataDetectionTypes)
            {
                // A null input gives null, not an empty view.
                if (dataDetectionTypes == null)
                    return null;

                // Flattens the map into one row per group and type pair. Groups whose list is null
                // add no rows.
                var list = new List<Annotations.DataDetectionTypeAndGroup>();
                if (dataDetectionTypes.groupToDataDetectionType != null)
                {
                    foreach (var kvp in dataDetectionTypes.groupToDataDetectionType)
                    {
                        if (kvp.Value == null)
                            continue;
                        foreach (var type in kvp.Value)
                            list.Add(new Annotations.DataDetectionTypeAndGroup { dataDetectionGroup = kvp.Key, dataDetectionType = type });
                    }
                }

                var view = new ListCollectionView(list);
                // Rows are grouped on the member named by this string, so the string must keep
                // matching the dataDetectionGroup member of DataDetectionTypeAndGroup.
                view.GroupDescriptions.Add(new PropertyGroupDescription("dataDetectionGroup"));
                return view;
            }

            /// <summary>
            /// Compares two views item by item in each view's current order. Two nulls are equal,
            /// but one null is not equal to a view. The same pairs in a different order count as
            /// different.
            /// </summary>
            public static bool CompareGroupedSegments(ListCollectionView groupedSegments1, ListCollectionView groupedSegments2)
            {
                if (groupedSegments1 == null || groupedSegments2 == null)
                    return groupedSegments1 == groupedSegments2;

                // Cast needs every item of the view to be a DataDetectionTypeAndGroup and throws
                // on any other item.
                var list1 = groupedSegments1.Cast<Annotations.DataDetectionTypeAndGroup>().ToList();
                var list2 = groupedSegments2.Cast<Annotations.DataDetectionTypeAndGroup>().ToList();
                if (list1.Count != list2.Count)
                    return false;

                for (int i = 0; i < list1.Count; i++)
                {
                    if (list1[i].dataDetectionGroup != list2[i].dataDetectionGroup ||
                        list1[i].dataDetectionType != list2[i].dataDetectionType)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// One annotation read from the XML (or wrapped from the database), with its first segment
        /// type and its messages.
        /// </summary>
        public class ImportedAnnotation
        {
            /// <summary>
            /// The annotation is created eagerly, so parsing can set Priority, type and timing
            /// without null checks.
            /// </summary>
            public Annotation annotation { get; set; } = new Annotation();
            /// <summary>
            /// Holds the segment type name, and is set only for DATA_DETECTION entries.
            /// </summary>
            public string DataDetection { get; set; }
            public Annotation.ANNOTATION_TYPE type { get; set; }
            /// <summary>
            /// Stays null when the element has no messages child. It is an empty list when messages
            /// has no message children.
            /// </summary>
            public List<string> messages { get; set; }
        }

        public class parseAnnotationXMLResult
        {
            public bool success { get; set; }
            public string errorMsg { get; set; }
            public List<ImportedAnnotation> annotations { get; set; }
            /// <summary>
            /// Stays null when the document has no segmentTypeList element.
            /// </summary>
            public DataDetectionTypes dataDetectionsTypes { get; set; }
        }

        public class DataDetectionAnnotationsAndList
        {
            public ObservableCollection<ImportedAnnotation> dataDetectionAnnotations { get; set; }
            public List<string> dataDetectionList { get; set; }
        }

        /// <summary>
        /// File-not-found, IO and XML errors all end in a failed result instead of an exception.
        /// </summary>
        public static parseAnnotationXMLResult parseXMLIntoAnnotationsFromFile(string sXMLFile)
        {
            try
            {
                return parseXMLIntoAnnotations(XDocument.Load(sXMLFile));
            }
            catch (Exception ex)
            {
                return new parseAnnotationXMLResult { success = false, errorMsg = Strings.FailedToParseXMLFile + " " + ex.Message };
            }
        }

        public static parseAnnotationXMLResult parseXMLIntoAnnotationsFromString(string sXML)
        {
            try
            {
                return parseXMLIntoAnnotations(XDocument.Parse(sXML));
            }
            catch (Exception ex)
            {
                return new parseAnnotationXMLResult { success = false, errorMsg = Strings.FailedToParseXMLFile + " " + ex.Message };
            }
        }

        public static parseAnnotationXMLResult parseXMLIntoAnnotations(XDocument doc)
        {
            var result = new parseAnnotationXMLResult();
            var root = doc?.Root;
            // Only the local name is compared, so an annotations root in any namespace is
            // accepted. A null document also fails here.
            if (root == null || root.Name.LocalName != "annotations")
            {
                result.success = false;
                result.errorMsg = Strings.FailedToParseXMLFile;
                return result;
            }

            var segmentTypeList = root.Element("segmentTypeList");
            if (segmentTypeList != null)
            {
                result.dataDetectionsTypes = new DataDetectionTypes();
                foreach (var group in segmentTypeList.Elements("group"))
                {
                    // A group without a name attribute is filed under
                    // sUncategorizedDataDetectionGroup. Segment type values are added as written,
                    // and that includes empty strings.
                    string sGroup = (string)group.Attribute("name") ?? Annotations.sUncategorizedDataDetectionGroup;
                    foreach (var segmentType in group.Elements("segmentType"))
                        result.dataDetectionsTypes.AddDataDetectionType(sGroup, segmentType.Value);
                }
            }

            result.annotations = new List<ImportedAnnotation>();
            foreach (var element in root.Elements("annotation"))
            {
                // Every entry starts as STANDARD and changes only when a segmentType element is
                // found below.
                var imported = new ImportedAnnotation { type = Annotation.ANNOTATION_TYPE.STANDARD };

                var messages = element.Element("messages");
                if (messages != null)
                    imported.messages = messages.Elements("message").Select(m => m.Value).ToList();

                int iPriority;
                // A priority that is missing or not an integer leaves Priority at the Annotation
                // default. The cast gives null for a missing element, and TryParse then fails.
                if (int.TryParse((string)element.Element("priority"), out iPriority))
                    imported.annotation.Priority = iPriority;

                var segmentType = element.Element("segmentType");
                if (segmentType != null)
                {
                    imported.type = Annotation.ANNOTATION_TYPE.DATA_DETECTION;
                    // An empty segmentType element still makes the entry DATA_DETECTION, with
                    // sUndefinedDataDetectionType as its type.
                    imported.DataDetection = string.IsNullOrEmpty(segmentType.Value) ? Annotations.sUndefinedDataDetectionType : segmentType.Value;
                }
                // Keeps the annotation's own type in step with the wrapper's type.
                imported.annotation.type = imported.type;

                var timing = element.Element("timing");
                if (timing != null)
                {
                    var frames = timing.Element("frames");
                    var timeCode = timing.Element("timeCode");
                    var time = timing.Element("time");
                    // Only the first of frames, timeCode and time that is present is used, in that
                    // order of precedence. Without timing, positionReferenceType keeps its
                    // default.
                    if (frames != null)
                    {
                        imported.annotation.positionReferenceType = Annotations.AnnotationTimeReference.FRAME;
                        // A missing or non-numeric frameNumber gives null, so one end of the range
                        // can be set and the other not.
                        imported.annotation.frameNumber = ParseFrame(frames.Element("startTime"));
                        imported.annotation.frameNumber_end = ParseFrame(frames.Element("endTime"));
                    }
                    else if (timeCode != null)
                    {
                        // A drop-frame timecode has ';' before its frames, as the export reads it.
                        bool bDropFrame = string.Equals((string)timeCode.Element("droppedFrame"), "true", StringComparison.OrdinalIgnoreCase);
                        // droppedFrame counts only when its text is true, in any letter case.
                        // Parts are joined as written, without zero padding: hours 1, minutes 2,
                        // seconds 3 and frames 4 give "1:2:3;4" as drop-frame and "1:2:3:4"
                        // otherwise.
                        imported.annotation.positionReferenceType = Annotations.AnnotationTimeReference.TIMECODE;
                        imported.annotation.timecode = JoinTimeParts(timeCode.Element("startTime"), "frames", bDropFrame ? ";" : ":");
                        imported.annotation.timecode_end = JoinTimeParts(timeCode.Element("endTime"), "frames", bDropFrame ? ";" : ":");
                    }
                    else if (time != null)
                    {
                        imported.annotation.positionReferenceType = Annotations.AnnotationTimeReference.TIME;
                        // For example, hours 0, minutes 1, seconds 5 and milliseconds 250 give
                        // "0:1:5.250".
                        imported.annotation.time = JoinTimeParts(time.Element("startTime"), "milliseconds", ".");
                        imported.annotation.time_end = JoinTimeParts(time.Element("endTime"), "milliseconds", ".");
                    }
                }

                result.annotations.Add(imported);
            }

            result.success = true;
            return result;
        }

        /// <summary>
        /// Reads the frameNumber child of a startTime or endTime element. It returns null when the
        /// element or its number is missing or the text is not a long.
        /// </summary>
        private static long? ParseFrame(XElement point)
        {
            long lFrame;
            if (point != null && long.TryParse((string)point.Element("frameNumber"), out lFrame))
                return lFrame;
            return null;
        }

        /// <summary>
        /// hours, minutes and seconds joined by ':', then the last unit after its own separator;
        /// null when a part is missing.
        /// </summary>
        private static string JoinTimeParts(XElement point, string sLastUnitName, string sLastSeparator)
        {
            if (point == null)
                return null;

            // Reads the four children in a fixed order. The cast to string gives null for any
            // child that is missing, and a null part makes the whole result null.
            var parts = new[] { "hours", "minutes", "seconds", sLastUnitName }.Select(n => (string)point.Element(n)).ToArray();
            if (parts.Any(p => p == null))
                return null;

            return parts[0] + ":" + parts[1] + ":" + parts[2] + sLastSeparator + parts[3];
        }
    }
}
