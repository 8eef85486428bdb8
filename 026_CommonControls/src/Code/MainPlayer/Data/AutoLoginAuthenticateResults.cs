/*
 * Plain result and data carrier types for sign-in, messages, workspaces, projects, folders, and
 * annotation import and merging. They have no behaviour beyond property defaults: page numbers
 * start at 1, each pending annotation insert gets a fresh Guid key, and merge result lists start
 * empty so callers can add to them directly.
 */
using System;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.Data
{
    public class DeleteMessageResult
    {
        public bool success { get; set; }
		public string errorMsg { get; set; }
    }

    public class UpdateMessageResult
    {
        public bool success { get; set; }
        public string errorMsg { get; set; }
    }


    /// <summary>
    /// Carries the ELOGINRESULT code next to a success flag, error text and the resulting user, so
    /// one return value holds both the coded outcome and the user.
    /// </summary>
    public class AutoLoginAuthenticateResults
    {
        public Annotations.ELOGINRESULT result { get; set; }
		public bool success { get; set; }
		public string errorMsg { get; set; }
		public IrisUser user { get; set; }
	}

	public class WorkOnlineResult
	{
		public bool success { get; set; }
		public double dblDaysTillExpiry { get; set; }
	}

    public class IATreeChanges
    {
        public List<WorkspaceDetails.IANodeDetails> addedNodes { get; set; }
        public List<WorkspaceDetails.IANodeDetails> changedNodes { get; set; }
        public List<WorkspaceDetails.IANodeDetails> deletedNodes { get; set; }
    }
    public class WorkspaceAndProjectIDs
    {
        public int folderID { get; set; }
        public int workspaceID { get; set; }
        public int projectID { get; set; }
    }

    /// <summary>
    /// Adds workspace and project page numbers to the ID triple. Both default to 1, so pages the
    /// caller never sets mean the first page.
    /// </summary>
    public class WorkspaceAndProjectSettingsForIA : WorkspaceAndProjectIDs
    {
        public int WorkspacePage { get; set; } = 1;
        public int ProjectPage { get; set; } = 1;
    }
    public class LoadAnnotationsXMLResults
	{
		public bool success { get; set; }
		public string errorMessage { get; set; }
		public AnnotationsXML.DataDetectionTypes groupedDataDetectionsTypes { get; set; }
		public List<AnnotationsXML.ImportedAnnotation> annotations { get; set; }
	}

    public class AnnotationMergeOptions
    {
        public bool AllowIdenticalTiming { get; set; }
        public bool ReplaceSegmentTypes { get; set; }
    }

    public class PendingAnnotationInsert
    {
        public int ImportIndex { get; set; }
        /// <summary>
        /// Guid.NewGuid runs for each new instance, so every pending insert has its own key before
        /// any database ID exists.
        /// </summary>
        public Guid Key { get; set; } = Guid.NewGuid();
        public Annotation Annotation { get; set; }
    }

    /// <summary>
    /// Refers to its annotation either by ExistingAnnotationID or by NewAnnotationKey, which has
    /// the same Guid type as PendingAnnotationInsert.Key. Both are nullable, so either one can be
    /// left empty.
    /// </summary>
    public class PendingAnnotationMessage
    {
        public int? ExistingAnnotationID { get; set; }
        public Guid? NewAnnotationKey { get; set; }
        public string Text { get; set; }
    }

    public class AnnotationMergeResult
    {
        public AnnotationsXML.DataDetectionTypes SegmentTypes { get; set; }
        /// <summary>
        /// The lists are created with the object, so a merge with no changes still returns empty
        /// lists rather than null.
        /// </summary>
        public List<PendingAnnotationInsert> ToInsert { get; set; } = new List<PendingAnnotationInsert>();
        public List<Annotation> ToUpdate { get; set; } = new List<Annotation>();
        public List<PendingAnnotationMessage> MessagesToInsert { get; set; } = new List<PendingAnnotationMessage>();
    }

    public class AnnotationMergeApiResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public AnnotationMergeResult Changes { get; set; }
    }

    public class SaveAnnotationsXMLResults
	{
		public bool success { get; set; }
		public string errorMessage { get; set; }
	}

    public class IASaveAnnotationsXMLResults
    {
        public SaveAnnotationsXMLResults results { get; set; }
        public string savedXML { get; set; }
    }
    
    public class CreateWorkspaceAndProjectResult
    {
        public WorkspaceAndProjectIDs IDs {  get; set; }
        public bool success { get; set; }
		public string errorMessage { get; set; }
	}
    public class WorkspaceDetailsResult
    {
        public int rights { get; set; }
        public bool success { get; set; }
    }

    public class CreateWorkspaceResult : DefaultProjectResults
    {
        public int workspaceID { get; set; }
    }

    public class SetWorkspaceSettingsResult : DefaultProjectResults
    {
        public int workspaceID { get; set; }
    }

    public class CreateProjectResult : DefaultProjectResults
    {
        public int projectID { get; set; }
    }

    public class CreateFolderResult : DefaultProjectResults
    {
        public int folderID { get; set; }
    }

    public class PasteFolderResult : DefaultProjectResults
	{	
	}

	public class ReparentResult : DefaultProjectResults
	{
	}

	public class CopyWorkspaceResult : DefaultProjectResults
	{
	}

	public class GetPageNumberResult : DefaultProjectResults
	{
		public int pageNumber { get; set; }
	}
}
