/*
 * Holds one asset package's identity and report content: its id and name, custom metadata, two
 * separate annotation lists, priority color descriptions and a string for data detection types.
 * Every setter skips both the assignment and OnPropertyChanged when the new value equals the
 * current one. For the lists this is a reference check, so adding to or removing from a list in
 * place raises no notification.
 */
using IXVELIO.Object;
using System.Collections.Generic;

using BaseNode = CommonControls.Code.MainPlayer.Data.BaseNode;
using WorkspaceDetailsSettings = CommonControls.Code.MainPlayer.Data.WorkspaceDetails.Settings;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data
{
    public class AssetPackageInfo : ObjectWithApplyDefaultValue
    {
        private int assetPackageId;
        public int AssetPackageId
        {
            get => assetPackageId;
            set
            {
                if (assetPackageId == value)
                    return;

                assetPackageId = value;
                OnPropertyChanged(nameof(AssetPackageId));
            }
        }

        private string packageName;
        public string PackageName
        {
            get => packageName;
            set
            {
                // string.Equals is ordinal and case-sensitive, and it treats two nulls as equal,
                // so a change in letter case alone still notifies.
                if (string.Equals(packageName, value))
                    return;

                packageName = value;
                OnPropertyChanged(nameof(PackageName));
            }
        }

        private List<BaseNode.ProjectCustomMetadata> customMetadata;
        public List<BaseNode.ProjectCustomMetadata> CustomMetadata
        {
            get => customMetadata;
            set
            {
                // List<T> does not override Equals, so only a different list instance counts as a
                // change.
                if (Equals(customMetadata, value))
                    return;

                customMetadata = value;
                OnPropertyChanged(nameof(CustomMetadata));
            }
        }

        private List<Annotation> annotations;
        public List<Annotation> Annotations
        {
            get => annotations;
            set
            {
                if (Equals(annotations, value))
                    return;

                annotations = value;
                OnPropertyChanged(nameof(Annotations));
            }
        }

        /// <summary>
        /// Kept apart from Annotations; the constructor gives each property its own list, so
        /// filling one leaves the other empty.
        /// </summary>
        private List<Annotation> annotationsWithSegmentData;
        public List<Annotation> AnnotationsWithSegmentData
        {
            get => annotationsWithSegmentData;
            set
            {
                if (Equals(annotationsWithSegmentData, value))
                    return;

                annotationsWithSegmentData = value;
                OnPropertyChanged(nameof(AnnotationsWithSegmentData));
            }
        }

        private List<WorkspaceDetailsSettings.ColorCode> priorityColorDescriptions;
        public List<WorkspaceDetailsSettings.ColorCode> PriorityColorDescriptions
        {
            get => priorityColorDescriptions;
            set
            {
                if (Equals(priorityColorDescriptions, value))
                    return;

                priorityColorDescriptions = value;
                OnPropertyChanged(nameof(PriorityColorDescriptions));
            }
        }


        /// <summary>
        /// Stored as an opaque string that nothing here parses or checks. It stays null until set.
        /// </summary>
        private string dataDetectionTypesInJsonString;
        public string DataDetectionTypesInJsonString
        {
            get => dataDetectionTypesInJsonString;
            set
            {
                if (string.Equals(dataDetectionTypesInJsonString, value))
                    return;

                dataDetectionTypesInJsonString = value;
                OnPropertyChanged(nameof(DataDetectionTypesInJsonString));
            }
        }


        /// <summary>
        /// Starts the four list properties empty so callers can add to them without null checks.
        /// PackageName and DataDetectionTypesInJsonString stay null and AssetPackageId stays 0. The
        /// assignments go through the setters, so OnPropertyChanged runs once for each list.
        /// </summary>
        public AssetPackageInfo()
        {
            Annotations = new List<Annotation>();
            AnnotationsWithSegmentData = new List<Annotation>();
            PriorityColorDescriptions = new List<WorkspaceDetailsSettings.ColorCode>();
            CustomMetadata = new List<BaseNode.ProjectCustomMetadata>();
        }
    }
}
