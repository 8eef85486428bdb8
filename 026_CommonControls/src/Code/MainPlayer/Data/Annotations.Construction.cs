/*
 * Sets up the annotation controller and hooks input for every window, then creates annotations in
 * two ways. One way starts at the player's current frame, grabs a thumbnail from the screen and
 * stores it. The other writes imported or merged data straight to the database. Player-driven
 * creation goes through NewAnnotation, which pauses playback and hands off to an insert that
 * captures the screen on the UI thread. Merge saving checks its messages first, then writes
 * segment types, inserts, messages and updates in that order. Other helpers read data detection
 * JSON in grouped or flat form, build WPF paths for arrow, rectangle and ellipse shapes, and check
 * attachment file lists, asking the user whether to continue.
 */
using CommonControls.Code;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.Projects;
using CommonControls.Controls.MainPlayer.Dialog.Annotations;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using CommonControls.resources;
using DatabaseCOM;
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using IXVELIO;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Control = System.Windows.Controls.Control;
using Cursors = System.Windows.Input.Cursors;
using DataGrid = System.Windows.Controls.DataGrid;
using FileMode = System.IO.FileMode;
using MouseEventHandler = System.Windows.Input.MouseEventHandler;
using Panel = System.Windows.Controls.Panel;
using Path = System.Windows.Shapes.Path;
using Task = System.Threading.Tasks.Task;
using TreeView = System.Windows.Controls.TreeView;

namespace CommonControls.Code.MainPlayer.Data {
	public partial class Annotations : IXVELIO.Object.ObjectWithNotifyChanges {
		private object thisLock = new object();

		public Controls.MainPlayer.Dialog.Annotations.UserColours userColours =
			new Controls.MainPlayer.Dialog.Annotations.UserColours();

		private long m_iAnnotationFrame = -1;

		private long m_iAnnotationID = -1;

		private bool m_bCurrentConnectionOpen = true;

		private long m_iCurrentAnnotationTabID = -1;

		private List<AnnotationPriority> m_AnnotationPriorities = new List<AnnotationPriority>();

		private List<AnnotationMessagesToSend> m_annotationMessagesToSend = new List<AnnotationMessagesToSend>();

		private List<string> m_directoriesToDelete = new List<string>();

		private List<ChatMessage.Attachments> m_attachmentsToUpload = new List<ChatMessage.Attachments>();

		private List<ChatMessage.Attachments> m_attachmentsToDownload = new List<ChatMessage.Attachments>();

		private List<ChatMessage.Attachments> m_thumbnailsForAttachments = new List<ChatMessage.Attachments>();

		private int m_iMouseDownX = -1;

		private int m_iMouseDownY = -1;

		private int m_iMouseDownShapeID = -1;

		private int m_iResizeDirectionX = 1;

		private int m_iResizeDirectionY = 1;


		/// <summary>
		/// Builds the empty annotation state, the project controller and the account manager, and
		/// clears all annotations before the handlers are registered.
		/// </summary>
		public Annotations() {
			annotationsAtCurrentPos = new List<Annotation>();
			annotationType = Annotation.ANNOTATION_TYPE.STANDARD;

			projectController = new ProjectController(this);
			accountManager = new AccountManager(this);
			ClearAllAnnotations();
			DBConnectionEstablished = true;
			SelectedShapeIDs = new ObservableCollection<int>();
			annotationDrawingShapes = new ObservableCollection<AnnotationDrawingShape>();
			clipboardMode = eClipBoardMode.NONE;

			// Class handlers on Window run for input anywhere in any window of the application.
			// They fire during the preview (tunnelling) phase, before instance handlers, so these
			// mouse and key handlers see events before the controls do.
			EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewMouseMoveEvent,
				new MouseEventHandler(OnPreviewMouseMove));
			EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewMouseDownEvent,
				new MouseButtonEventHandler(OnPreviewMouseDown));
			EventManager.RegisterClassHandler(typeof(Window), Control.PreviewMouseDoubleClickEvent,
				new MouseButtonEventHandler(OnPreviewMouseDoubleClick));
			EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewKeyDownEvent,
				new System.Windows.Input.KeyEventHandler(OnPreviewKeyDown));
			EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewKeyUpEvent,
				new System.Windows.Input.KeyEventHandler(OnPreviewKeyUp));


			dpiX = 1;
			dpiY = 1;
		}

		/// <summary>
		/// AddAnnotationToProject
		/// </summary>
		public void AddAnnotationToProject(AssetPackage asset) {
			// Only raises the add-asset event with the package; the subscribers decide what adding
			// means.
			OnAddAssetToProject(
				new AddAssetToProjectEventArgs {
					Asset = asset
				});
		}

		/// <summary>
		/// add a new annotation
		/// </summary>
		public void NewAnnotation(int iNumFramesDuration, Annotation.ANNOTATION_TYPE type, bool bForceInsert = false) {
			// Nothing happens when an annotation is already current, unless bForceInsert is set.
			// Every exception, whether from the database or not, is logged on the UI thread and
			// sets CurrentConnectionOpen to false. No exception reaches the caller.
			try {
				AXPlayerController ax = AXPlayerController.Instance();

				if (GetCurrentAnnotation() == null || bForceInsert) {
					ax.Pause();

					// The frame is read from the player's last reported position after the pause
					// call.
					annotationFrame = ax.positionFromOCXEvent;

					AnnotationIndexAtCurrentPos = FindAnnotation(ax.annotations.annotationFrame);

					// Passes the requested duration, the type and bForceInsert on to the insert,
					// with the other two arguments fixed at 0 and false.
					InsertAnnotation(0, false, iNumFramesDuration, type, bForceInsert);
				}
			} catch (NpgsqlException ex) {
				Application.Current.Dispatcher.Invoke(() => { cPostGresDatabase.LogError(ex); });

				CurrentConnectionOpen = false;
			} catch (IOException ex) {
				Application.Current.Dispatcher.Invoke(() => { cPostGresDatabase.LogError(ex); });

				CurrentConnectionOpen = false;
			} catch (UnrecognisedPglException ex) {
				Application.Current.Dispatcher.Invoke(() => { cPostGresDatabase.LogError(ex); });

				CurrentConnectionOpen = false;
			} catch (Exception ex) {
				Application.Current.Dispatcher.Invoke(() => { cPostGresDatabase.LogError(ex); });

				CurrentConnectionOpen = false;
			}
		}

		/// <summary>
		/// Inserts an annotation made outside the Player into the Database (import only)
		/// </summary>
		private static Annotation InsertAnnotation(cPostGresDatabase db, int iProjectID, int iPriority,
			string sDataDetections, bool bLog,
			string sStartTC, string sEndTC, string sTimeStart, string sTimeEnd, long? lStartFrame, long? lEndFrame,
			Annotation.ANNOTATION_TYPE anType) {
			// The import path fills the same fields as the player path, with two differences. It
			// wraps the single data detection string in a one-item list even when that string is
			// null. It leaves extendedTC null unless both frames are known. The database returns
			// the new ID, which is copied onto the object before it is returned.
			var newAnn = new Annotation {
				frameNumber = lStartFrame,
				frameNumber_end = lEndFrame,
				timeStamp = DateTime.Now.ToString("dd.MM.yyyy:HH:mm:ss.ff"),
				user = "",
				colour = "0,0,0",
				annotationDrawings = new ObservableCollection<AnnotationDrawingShape>(),
				Priority = iPriority,
				DataDetections = new Annotation.DataDetection {
					DataDetectionList = new List<string> {
						sDataDetections
					}
				},
				timecode = sStartTC,
				timecode_end = sEndTC,
				time = sTimeStart,
				time_end = sTimeEnd,
				type = anType,
				extendedTC = lStartFrame.HasValue && lEndFrame.HasValue
					? GetExtendedDisplay(lStartFrame.Value, lEndFrame.Value)
					: null
			};

			newAnn.AnnotationID = db.annotations_InsertAnnotation(newAnn, iProjectID, anType);

			return newAnn;
		}

		private void InsertAnnotation(
			int iPriority,
			bool bLog,
			string sStartTC, string sEndTC,
			string sTimeStart, string sTimeEnd,
			long lStartFrame, long lEndFrame,
			Annotation.ANNOTATION_TYPE annotationType,
			bool bForceInsert = false) {
			var ax = AXPlayerController.Instance();

			var extendedTC = GetExtendedDisplay(lStartFrame, lEndFrame);
			Annotation newAnn;

			// A new annotation is built only when no annotation sits at the current position or
			// insertion is forced. Otherwise the existing one is fetched by index and no row is
			// written.
			if (!ax.annotations.AnnotationIndexAtCurrentPos.HasValue || bForceInsert) {
				newAnn = new Annotation {
					frameNumber = lStartFrame,
					frameNumber_end = lEndFrame,
					timeStamp = DateTime.Now.ToString("dd.MM.yyyy:HH:mm:ss.ff"),
					user = "",
					colour = "0,0,0",
					annotationDrawings = new ObservableCollection<AnnotationDrawingShape>(),
					Priority = iPriority,
					DataDetections = null,
					timecode = sStartTC,
					timecode_end = sEndTC,
					time = sTimeStart,
					time_end = sTimeEnd,
					extendedTC = extendedTC,
					type = annotationType
				};

				// Dispatcher.Invoke runs synchronously, so annotationID and CurrentAnnotationTabID
				// are already set when AnnotationListChanged is raised and the sync event fires
				// below. The outer finally restores the overlays even if the capture or the
				// database insert throws.
				Application.Current.Dispatcher.Invoke(delegate {
					var temporarilyDisabledOverlays = TemporarilyDisableOverlays(ax);
					try {
					byte[] theThumbnailToStore = null;
					var path = ax.GetScreenBitmap(AXPlayerController.eScreenGrabMode.ACTUAL_SIZE);

					// An empty path skips the thumbnail, so the annotation is stored with a null
					// thumbnail. The temporary bitmap file is deleted whether or not reading and
					// compositing succeed, and a failed delete is ignored.
					if (!string.IsNullOrEmpty(path))
						try {
							using (var screenBitmap = ImageHelper.ReadBMPFileIntoBitmap(path)) {
								// The current drawing shapes are composited onto the grabbed frame
								// before it is turned into thumbnail bytes at m_iThumbnailWidth.
								var finalBitmap = ax.annotations.CaptureAnnotationScreen(screenBitmap,
									annotationDrawingShapes, AXPlayerController.eScreenGrabMode.ACTUAL_SIZE);
								theThumbnailToStore = ax.annotations.ConvertBitmapToThumbnailBytes(
									finalBitmap, m_iThumbnailWidth);
							}
						} finally {
							try {
								File.Delete(path);
							} catch (Exception) {
							}
						}


					// Set this temporarily so we can have the thumbnail
					newAnn.thumbnail = theThumbnailToStore;

					/* Insert the an entirely new annotation */
					ax.annotations.annotationID = InsertNewAnnotationAndAddToDatabase(newAnn, theThumbnailToStore,
						bLog);

					// The new annotation's ID also becomes the current tab ID.
					ax.annotations.CurrentAnnotationTabID = ax.annotations.annotationID;

					} finally {
						RestoreOverlay(ax, temporarilyDisabledOverlays);
					}
				});
			} else {
				ax.annotations.GetAnnotationByIndex(ax.annotations.AnnotationIndexAtCurrentPos);
			}

			// Both branches mark the list as changed and raise the sync event.
			ax.annotations.AnnotationListChanged = true;

			OnSyncAnnotation(new EventArgs());
		}

		/// <summary>
		/// JObject.Parse throws on text that is not a JSON object, and an empty object yields null.
		/// Without a dataDetectionTypes token the flat form is assumed. For example,
		/// {"DataDetectionList":["A","B"]} becomes types A and B under
		/// sUncategorizedDataDetectionGroup. An object with neither token gives a DataDetection
		/// with no types added.
		/// </summary>
		public static Annotation.DataDetection GetDataDetectionFromJSON(string sDataDetectionsListFromDB_JSON) {
			Annotation.DataDetection dataDetection = null;

			var jresults = JObject.Parse(sDataDetectionsListFromDB_JSON);

			if ((jresults != null) && (jresults.Count > 0)) {
				if (jresults.SelectToken("dataDetectionTypes") == null)
				{
					// Support for legacy datasets (no data detection grouping)
					dataDetection = new Annotation.DataDetection();
					dataDetection.dataDetectionTypes = new AnnotationsXML.DataDetectionTypes();
					if (jresults.SelectToken("DataDetectionList") != null)
						foreach (var detectionType in jresults["DataDetectionList"])
							dataDetection.dataDetectionTypes.AddDataDetectionType(sUncategorizedDataDetectionGroup, detectionType.ToString());
				} else
					dataDetection = JsonConvert.DeserializeObject<Annotation.DataDetection>(sDataDetectionsListFromDB_JSON);
			}

			return dataDetection;
		}

		/// <summary>
		/// Messages must be written after inserts, because a message aimed at a pending insert
		/// needs the ID the database gives that insert. Returns each pending key mapped to its
		/// inserted annotation.
		/// </summary>
		private static Dictionary<Guid, Annotation> SaveAnnotationMerge(
			cPostGresDatabase db,
			int iProjectID,
			int iUserID,
			AnnotationMergeResult merge) {
			// ToDictionary throws on a duplicate pending key, so this fails before anything is
			// written.
			var pendingInserts = merge.ToInsert.ToDictionary(pending => pending.Key);
			foreach (var pendingMessage in merge.MessagesToInsert) {
				// A message passes only if exactly one target is set: either a positive existing
				// ID or a key that is among the pending inserts. For example, ExistingAnnotationID
				// 5 with no key passes. ID 0, both values set, or neither set throws before any
				// database write.
				if ((pendingMessage.ExistingAnnotationID.HasValue != pendingMessage.NewAnnotationKey.HasValue) &&
					(!pendingMessage.ExistingAnnotationID.HasValue ||
						pendingMessage.ExistingAnnotationID.Value > 0) &&
					(!pendingMessage.NewAnnotationKey.HasValue ||
						pendingInserts.ContainsKey(pendingMessage.NewAnnotationKey.Value)))
					continue;

				throw new InvalidOperationException(
					"A pending message must target one existing annotation or pending insert.");
			}

			// Check if we should update the data detections list
			var dataDetectionsListResult = db.Projects_GetDataDetectionsList(iProjectID);
			// A missing row or a DBNull column is treated as no stored list.
			var dataDetectionsListFromDB_JSON = dataDetectionsListResult == null
				|| dataDetectionsListResult["data_detection_list"] == DBNull.Value
				? null
				: dataDetectionsListResult["data_detection_list"].ToString();
			var currentSegmentTypes = string.IsNullOrEmpty(dataDetectionsListFromDB_JSON)
				? null
				: GetDataDetectionFromJSON(
					dataDetectionsListFromDB_JSON)?.dataDetectionTypes;

			// The project's list is rewritten only when the merged segment types differ from the
			// stored ones. An absent or empty stored list is compared as null.
			if (SegmentTypesHaveChanged(currentSegmentTypes, merge.SegmentTypes)) {
				var dataDetection = new Annotation.DataDetection {
					dataDetectionTypes = merge.SegmentTypes
				};
				var dataDetection_JSON = JsonConvert.SerializeObject(dataDetection);
				db.Projects_UpdateDataDetectionsList(iProjectID, dataDetection_JSON);
			}

			var insertedAnnotationKeys = new Dictionary<Guid, Annotation>();
			foreach (var pendingInsert in merge.ToInsert) {
				var an = pendingInsert.Annotation;
				// Only the first data detection string of each merged annotation goes into the
				// insert; a null list gives null.
				var sDataDetection = an.DataDetections?.DataDetectionList?.FirstOrDefault();
				var newAnn = InsertAnnotation(db, iProjectID, an.Priority,
					sDataDetection, false, an.timecode, an.timecode_end, an.time, an.time_end,
					an.frameNumber, an.frameNumber_end, an.type);
				insertedAnnotationKeys.Add(pendingInsert.Key, newAnn);
			}

			foreach (var pendingMessage in merge.MessagesToInsert) {
				// The check above guarantees that, when no existing ID is set, the key is present
				// in insertedAnnotationKeys.
				var annotationID = pendingMessage.ExistingAnnotationID
					?? insertedAnnotationKeys[pendingMessage.NewAnnotationKey.Value].AnnotationID;
				db.Messages_InsertMessage(pendingMessage.Text, iUserID, null, annotationID, 0);
			}

			foreach (var updatedAnnotation in merge.ToUpdate)
				db.annotations_UpdateDataDetectionsAnnotation(updatedAnnotation);

			return insertedAnnotationKeys;
		}

		/// <summary>
		/// Formats regular and control timecode strings for both frames through the player's
		/// current display methods. The result therefore depends on the player's state at the time
		/// of the call.
		/// </summary>
		public static ExtendedTCDisplay GetExtendedDisplay(long iFrameNumber, long iFrameNumberEnd) {
			var ax = AXPlayerController.Instance();

			return new ExtendedTCDisplay {
				Timecode = ax.GetCurrentTimecodeString_ForCurrentDisplay(iFrameNumber),
				CTC = ax.GetCurrentControlTimecodeString_ForCurrentDisplay(iFrameNumber),
				TimecodeEnd = ax.GetCurrentTimecodeString_ForCurrentDisplay(iFrameNumberEnd),
				CTCEnd = ax.GetCurrentControlTimecodeString_ForCurrentDisplay(iFrameNumberEnd)
			};
		}

		/// <summary>
		/// Does nothing when no list is loaded. Annotations missing either frame number keep the
		/// extendedTC they already had.
		/// </summary>
		public void RefreshExtendedDisplay() {
			if (annotations != null) {
				foreach (var ann in annotations) {
					if (ann.frameNumber.HasValue && ann.frameNumber_end.HasValue)
						ann.extendedTC = GetExtendedDisplay(ann.frameNumber.Value, ann.frameNumber_end.Value);
				}
			}
		}

		/// <summary>
		/// Draws an arrow from the drag start p2 to the opposite corner p1, with the head at p1.
		/// The head is built as an upward triangle, with wings 6 to each side and 15 below the tip.
		/// It is then rotated about the tip by the drag angle plus 90 degrees, so its base faces
		/// back toward p2. A negative width or length flips the direction.
		/// </summary>
		public static Path DrawArrow(double dblStartX, double dblStartY, double dblWidth, double dblLength, bool bDashedBorder, AnnotationDrawingShape.eLineType lineType, double dblLineThickness, SolidColorBrush colorBrush) {
			var p2 = new Point(dblStartX, dblStartY);
			var p1 = new Point(dblStartX + dblWidth, dblStartY + dblLength);

			var p3 = new Point(dblStartX + dblWidth, dblStartY);
			var p4 = new Point(dblStartX, dblStartY + dblLength);
			var myPathGeometry = new GeometryGroup();

			// Screen y grows downward, so a drag straight right gives 0 degrees and a drag
			// straight down gives 90.
			double dAngle = Math.Atan2(p1.Y - p2.Y, p1.X - p2.X) * 180.0 / Math.PI;

			//Arrow Head
			var myPathGeometry1 = new PathGeometry();
			var myPathFigure1 = new PathFigure();
			// This works out to p1 itself.
			var startPoint = new Point(p2.X + (p1.X - p2.X), p2.Y + (p1.Y - p2.Y));
			myPathFigure1.StartPoint = startPoint;
			var LeftWing = new Point(startPoint.X + 6, startPoint.Y + 15);
			var RightWing = new Point(startPoint.X - 6, startPoint.Y + 15);
			var aLine1 = new LineSegment();
			aLine1.Point = LeftWing;
			myPathFigure1.Segments.Add(aLine1);
			var aLine2 = new LineSegment();
			aLine2.Point = RightWing;
			myPathFigure1.Segments.Add(aLine2);
			var aLine3 = new LineSegment();
			aLine3.Point = startPoint;
			myPathFigure1.Segments.Add(aLine3);

			myPathGeometry1.Figures.Add(myPathFigure1);
			var rt = new RotateTransform();
			rt.Angle = dAngle + 90;
			rt.CenterX = startPoint.X;
			rt.CenterY = startPoint.Y;
			myPathGeometry1.Transform = rt;
			myPathGeometry.Children.Add(myPathGeometry1);

			//Arrow Shaft
			var myPathGeometry2 = new PathGeometry();
			var myPathFigure2 = new PathFigure();
			// The shaft ends at the centre of the head's base rather than at the tip. That point,
			// 15 below the tip, gets the same rotation, and the Bounds of this one-point figure is
			// the rotated point. For p2=(0,0) and p1=(100,0) the rotation is 90 degrees, (100,15)
			// maps to (85,0), and the shaft runs from (0,0) to (85,0).
			LeftWing = new Point(startPoint.X, startPoint.Y + 15);
			myPathFigure2.StartPoint = LeftWing;
			aLine1 = new LineSegment();
			aLine1.Point = LeftWing;
			myPathFigure2.Segments.Add(aLine1);
			myPathGeometry2.Figures.Add(myPathFigure2);
			myPathGeometry2.Transform = rt;
			var myLineGeom1 = new LineGeometry();
			myLineGeom1.StartPoint = p2;
			myLineGeom1.EndPoint = myPathGeometry2.Bounds.BottomRight;
			myPathGeometry.Children.Add(myLineGeom1);

			// With the flag set, the drag box is outlined as well. It is part of the same Path, so
			// it shares the arrow's thickness, colour and dash pattern.
			if (bDashedBorder) {
				var myLineGeom = new LineGeometry();
				myLineGeom.StartPoint = p2;
				myLineGeom.EndPoint = p3;
				myPathGeometry.Children.Add(myLineGeom);

				myLineGeom = new LineGeometry();
				myLineGeom.StartPoint = p3;
				myLineGeom.EndPoint = p1;
				myPathGeometry.Children.Add(myLineGeom);

				myLineGeom = new LineGeometry();
				myLineGeom.StartPoint = p1;
				myLineGeom.EndPoint = p4;
				myPathGeometry.Children.Add(myLineGeom);

				myLineGeom = new LineGeometry();
				myLineGeom.StartPoint = p4;
				myLineGeom.EndPoint = p2;
				myPathGeometry.Children.Add(myLineGeom);
			}

			// No Fill is set, so only the strokes show.
			return new Path() {
				Data = myPathGeometry,
				StrokeThickness = dblLineThickness,
				Stroke = colorBrush,
				StrokeDashArray = LineStrokeDash(lineType)
			};
		}

		/// <summary>
		/// Outlines the drag box as four separate line geometries, running corner to corner
		/// clockwise when both sizes are positive. The dash pattern comes from lineType.
		/// </summary>
		public static Path DrawRectangle(double dblStartX, double dblStartY, double dblWidth, double dblLength, bool bDashedBorder, AnnotationDrawingShape.eLineType lineType, double dblLineThickness, SolidColorBrush colorBrush) {
			var myPathGeometry = new GeometryGroup();

			var p1 = new Point(dblStartX, dblStartY);
			var p2 = new Point(dblStartX + dblWidth, dblStartY + dblLength);
			var p3 = new Point(dblStartX + dblWidth, dblStartY);
			var p4 = new Point(dblStartX, dblStartY + dblLength);

			var myLineGeom = new LineGeometry();
			myLineGeom.StartPoint = p1;
			myLineGeom.EndPoint = p3;
			myPathGeometry.Children.Add(myLineGeom);

			myLineGeom = new LineGeometry();
			myLineGeom.StartPoint = p3;
			myLineGeom.EndPoint = p2;
			myPathGeometry.Children.Add(myLineGeom);

			myLineGeom = new LineGeometry();
			myLineGeom.StartPoint = p2;
			myLineGeom.EndPoint = p4;
			myPathGeometry.Children.Add(myLineGeom);

			myLineGeom = new LineGeometry();
			myLineGeom.StartPoint = p4;
			myLineGeom.EndPoint = p1;
			myPathGeometry.Children.Add(myLineGeom);

			return new Path() {
				Data = myPathGeometry,
				StrokeThickness = dblLineThickness,
				Stroke = colorBrush,
				StrokeDashArray = LineStrokeDash(lineType)
			};
		}

		public static Path DrawEllipse(double dblStartX, double dblStartY, double dblWidth, double dblLength, bool bDashedBorder, AnnotationDrawingShape.eLineType lineType, double dblLineThickness, SolidColorBrush colorBrush) {
			var myPathGeometry = new GeometryGroup();

			// The ellipse is centred in the box, with radii of half the width and half the length.
			// For example, a box at (10,20) sized 100 by 40 gives centre (60,40) and radii 50 and
			// 20.
			var p1 = new Point(dblStartX + dblWidth / 2, dblStartY + dblLength / 2);

			myPathGeometry.Children.Add(new EllipseGeometry(p1, dblWidth / 2, dblLength / 2));


			var p2 = new Point(dblStartX, dblStartY);
			var p3 = new Point(dblStartX + dblWidth, dblStartY + dblLength);
			var p4 = new Point(dblStartX + dblWidth, dblStartY);
			var p5 = new Point(dblStartX, dblStartY + dblLength);

			// The optional outline traces the same box the ellipse is inscribed in.
			if (bDashedBorder) {
				var myLineGeom = new LineGeometry();
				myLineGeom.StartPoint = p2;
				myLineGeom.EndPoint = p4;
				myPathGeometry.Children.Add(myLineGeom);

				myLineGeom = new LineGeometry();
				myLineGeom.StartPoint = p4;
				myLineGeom.EndPoint = p3;
				myPathGeometry.Children.Add(myLineGeom);

				myLineGeom = new LineGeometry();
				myLineGeom.StartPoint = p3;
				myLineGeom.EndPoint = p5;
				myPathGeometry.Children.Add(myLineGeom);

				myLineGeom = new LineGeometry();
				myLineGeom.StartPoint = p5;
				myLineGeom.EndPoint = p2;
				myPathGeometry.Children.Add(myLineGeom);
			}

			return new Path() {
				Data = myPathGeometry,
				StrokeThickness = dblLineThickness,
				Stroke = colorBrush,
				StrokeDashArray = LineStrokeDash(lineType)
			};
		}

		/// <summary>
		/// WPF measures StrokeDashArray values in multiples of StrokeThickness. Solid, and any line
		/// type not listed, returns null, which draws an unbroken stroke.
		/// </summary>
		public static DoubleCollection LineStrokeDash(AnnotationDrawingShape.eLineType lineType) {
			DoubleCollection dashes = null;

			switch (lineType) {
				case AnnotationDrawingShape.eLineType.Solid:
					dashes = null;
					break;

				case AnnotationDrawingShape.eLineType.Dashed:
					dashes = new DoubleCollection(new double[] { 5 });
					break;

				case AnnotationDrawingShape.eLineType.Dotted:
					dashes = new DoubleCollection(new double[] { 2, 2 });
					break;
			}

			return dashes;
		}

		/// <summary>
		/// Makes a zero-length annotation whose start and end are both the player's current
		/// position.
		/// </summary>
		public void CreateDataDetectionAnnotation() {
			var ax = AXPlayerController.Instance();
			var iFrame = ax.positionFromOCXEvent;

			CreateDataDetectionAnnotation(iFrame, iFrame);
		}

		/// <summary>
		/// Does nothing unless there is both a current project and a logged-in user. Otherwise it
		/// reloads the project's annotations with every filter mode at 0. It then inserts an
		/// undefined-type, priority-0 data detection covering the given frames, passing that
		/// freshly loaded list along.
		/// </summary>
		public void CreateDataDetectionAnnotation(long iFrameStart, long iFrameEnd) {
			var ax = AXPlayerController.Instance();

			var db = dbHelper.GetDB();
			ObservableCollection<Annotation> annotations = null;

			// Refresh the annotations for the current project
			if (currentProject != null && loggedInUser != null) {
				var iShowMode = 0;
				var iUserFilterMode = 0;
				var iDataDetectionMode = 0;
				var iPriorityFilterMode = 0;

				annotations = ax.annotations.GetAnnotationsFromDatabase(currentProject.ProjectID,
					loggedInUser.ID, db, iShowMode, iUserFilterMode, iDataDetectionMode, iPriorityFilterMode);

				var iA = new AnnotationsXML.ImportedAnnotation();
				iA.annotation.frameNumber = iFrameStart;
				iA.annotation.frameNumber_end = iFrameEnd;
				iA.annotation.Priority = 0;
				iA.DataDetection = sUndefinedDataDetectionType;
				iA.type = Annotation.ANNOTATION_TYPE.DATA_DETECTION;

				InsertAnnotation(db, loggedInUser.ID, currentProject.ProjectID,
					iA, annotations, Annotation.ANNOTATION_TYPE.DATA_DETECTION);
			}
		}

		/// <summary>
		/// Returns false both when there is no project and when the query throws, so the caller
		/// cannot tell a failure from a project without segment data.
		/// </summary>
		public bool DoesCurrentProjectContainSegmentData() {
			var db = dbHelper.GetDB();

			try {
				if (currentProject != null) {
					return db.annotations_ProjectContainsSegmentData(currentProject.ProjectID);
				}
			} catch (Exception) {
			}

			return false;
		}

		/// <summary>
		/// Appends to the caller's lists without clearing them. Existing files strictly smaller
		/// than MaxFileAttachmentSize go to validFiles, and larger or equal ones to invalidFiles.
		/// Paths that do not exist go to neither list.
		/// </summary>
		public bool FileSizesAreOK(List<string> invalidFiles, List<string> validFiles, string[] files) {
			foreach (var file in files)
				if (File.Exists(file))
					if (new FileInfo(file).Length < MaxFileAttachmentSize)
						validFiles.Add(file);
					else
						invalidFiles.Add(file);

			if (invalidFiles.Count > 0) {
				// Show error message
				var dialog = new Controls.CustomMessageBox.CustomMessageBox();
				var fileList = new System.Windows.Controls.ListBox {
					ItemsSource = invalidFiles
				};

				fileList.SetValue(
					ScrollViewer.VerticalScrollBarVisibilityProperty,
					ScrollBarVisibility.Auto);

				var messageTextBlock = new TextBlock {
					Text = Strings.FilesTooBig,
					Margin = new Thickness(0, 0, 0, 10)
				};

				var panel = new System.Windows.Controls.Grid();
				panel.RowDefinitions.Add(new RowDefinition {
					Height = GridLength.Auto
				});
				panel.RowDefinitions.Add(new RowDefinition {
					Height = new GridLength(1, GridUnitType.Star)
				});
				panel.Children.Add(messageTextBlock);
				panel.Children.Add(fileList);
				System.Windows.Controls.Grid.SetRow(messageTextBlock, 0);
				System.Windows.Controls.Grid.SetRow(fileList, 1);
				dialog.Content = panel;

				// Continue is offered only when not every file was rejected. For example, with 3
				// files of which 1 is too big, the user may continue with 2. If all 3 are too big,
				// only OK is shown.
				if (invalidFiles.Count < files.Length) {
					dialog.button = MessageBoxButton.OKCancel;
					dialog.TEXT_Okay = "Continue without the above files";
					dialog.TEXT_Cancel = "Cancel";
					dialog.defaultResult = MessageBoxResult.OK;
				} else {
					dialog.button = MessageBoxButton.OK;
					dialog.TEXT_Okay = "OK";
					dialog.defaultResult = MessageBoxResult.OK;
				}

				dialog.icon = MessageBoxImage.Warning;

				// Outside GUI mode no dialog appears and true is returned even if files were
				// rejected. In GUI mode it returns false on Cancel or when every file was
				// rejected.
				if (AXPlayerController.Instance().isGUIMode())
					if (dialog.ShowDialog() == MessageBoxResult.Cancel ||
						invalidFiles.Count >= files.Length) //If user clicks cancel, or all files failed
						return false;
			}

			return true;
		}

		/// <summary>
		/// Each entry maps an original filename to a serialized AssetPackage, and the package's
		/// openFilePath is the path checked. Found paths go to validFiles. Missing entries add the
		/// original name, not the path, to invalidFiles.
		/// </summary>
		public bool FilesExist(List<string> invalidFiles, List<string> validFiles, Dictionary<string, string> projectFilenames) {
			foreach (var file in projectFilenames) {
				var assetPackage = AssetPackage.Deserialize(file.Value);
				var filepath = assetPackage.openFilePath;
				var originalFilename = file.Key;

				if (File.Exists(filepath))
					validFiles.Add(filepath);
				else
					invalidFiles.Add(originalFilename);
			}

			if (invalidFiles.Count > 0) {
				// Show error message
				var dialog = new Controls.CustomMessageBox.CustomMessageBox();
				var fileList = new System.Windows.Controls.ListBox {
					ItemsSource = invalidFiles
				};

				fileList.SetValue(
					ScrollViewer.VerticalScrollBarVisibilityProperty,
					ScrollBarVisibility.Auto);

				var messageTextBlock = new TextBlock {
					Text = Strings.FilesNotExist,
					Margin = new Thickness(0, 0, 0, 10)
				};

				var panel = new System.Windows.Controls.Grid();
				panel.RowDefinitions.Add(new RowDefinition {
					Height = GridLength.Auto
				});
				panel.RowDefinitions.Add(new RowDefinition {
					Height = new GridLength(1, GridUnitType.Star)
				});
				panel.Children.Add(messageTextBlock);
				panel.Children.Add(fileList);
				System.Windows.Controls.Grid.SetRow(messageTextBlock, 0);
				System.Windows.Controls.Grid.SetRow(fileList, 1);
				dialog.Content = panel;

				// Unlike the size check, Continue is offered even when every file is missing.
				// Choosing it returns true with nothing added to validFiles.
				dialog.button = MessageBoxButton.OKCancel;
				dialog.TEXT_Okay = "Continue without the above files";
				dialog.TEXT_Cancel = "Cancel";
				dialog.defaultResult = MessageBoxResult.OK;
				dialog.icon = MessageBoxImage.Warning;

				if (AXPlayerController.Instance().isGUIMode())
					if (dialog.ShowDialog() == MessageBoxResult.Cancel)
						return false;
			}

			return true;
		}
	}
}
