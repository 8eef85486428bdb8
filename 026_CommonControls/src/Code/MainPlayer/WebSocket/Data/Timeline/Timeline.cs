/*
 * Builds the WebSocket form of the player's timeline from TimelineData. Categories become id/name
 * pairs, and series become Series entries tagged with a SeriesType and carrying markers whose
 * extension data is wrapped in ExtDataType-tagged payloads. Video error categories and real-time
 * update series are left out. Asset paths go through wampHostManager.StripPathsForIAWebClient,
 * Dolby Vision data is cut down to Data and Duration, and the other recognized payloads are passed
 * as their original objects. Any exception during conversion makes the whole result null.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DolbyVision;
using CommonControls.Code.MainPlayer.WebSocket.Data.Timeline.ExtData;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonControls.Code.MainPlayer.WebSocket.Data.Timeline
{
    public class Timeline
    {
        /// <summary>
        /// Stays null, not empty, when the source series list is null or empty.
        /// </summary>
        public List<Series> series;
        /// <summary>
        /// Stays null, not empty, when the source category list is null or empty.
        /// </summary>
        public List<Category> categories;

        /// <summary>
        /// A null data returns null, and any exception thrown while mapping also returns null; a
        /// partly built timeline is never returned.
        /// </summary>
        public static Timeline ConvertFromTimelineData(TimelineData data, WampHostManager wampHostManager)
        {
            if (data == null)
            {
                return null;
            }
            try
            {
                Timeline timeline = new Timeline();

                if (!data.Categories.IsNullOrEmpty())
                {
                    // Drops video error categories, so a series whose parent is one of them can
                    // still carry that category id with no matching entry in categories.
                    timeline.categories = data.Categories.Where(c => !(c is TimelineManager.VideoErrorsTimelineSeriesHandler.VideoErrorsCategory)).Select(c => new Category()
                    {
                        id = c.ID,
                        name = c.Name,
                    }).ToList();
                }
                if (!data.Series.IsNullOrEmpty())
                {
                    // Real-time update series are skipped entirely, so they never reach the web
                    // client.
                    timeline.series = data.Series.Where(s => !s.IsRealTimeUpdateSeries).Select(s =>
                    {
                        // categoryId is null for a series without a parent category, and markers
                        // is null when the source has none.
                        Series s2 = new Series()
                        {
                            id = s.ID,
                            categoryId = s.CategoryParent?.ID,
                            name = s.SeriesName,
                            markers = s.Markers.IsNullOrEmpty() ? null : s.Markers.Select(m => new Marker()
                            {
                                start = m.Start,
                                end = m.End,
                            }).ToList(),
                        };
                        // Checked in order, and the first match sets the type. A series that
                        // matches none of these classes keeps the default value of SeriesType.
                        if (s is TimelineManager.DCPTimelineSeriesHandler.DCPTimelineMarkerSeries)
                        {
                            s2.type = SeriesType.DCP;
                        }
                        else if (s is TimelineManager.IMFTimelineSeriesHandler.IMFTimelineMarkerSeries)
                        {
                            s2.type = SeriesType.IMF;
                        }
                        else if (s is TimelineManager.DolbyVisionTimelineSeriesHandler.DolbyVisionTimelineMarkerSeries)
                        {
                            s2.type = SeriesType.DolbyVision;
                        }
                        else if (s is TimelineManager.EncompassTimelineSeriesHandler.EncompassTimelineMarkerSeries)
                        {
                            s2.type = SeriesType.Encompass;
                        }
                        else if (s is TimelineManager.ISRReportTimelineSeriesHandler.ISRReportTimelineMarkerSeries)
                        {
                            s2.type = SeriesType.ISRReport;
                        }
                        else if (s is TimelineManager.QCReportTimelineSeriesHandler.QCReportTimelineMarkerSeries)
                        {
                            s2.type = SeriesType.QCReport;
                        }
                        else if (s is TimelineManager.AnnotationProjectTimelineSeriesHandler.AnnotationProjectTimelineMarkerSeries)
                        {
                            s2.type = SeriesType.Annotations;
                        }
                        // When markers exist, they are rebuilt here with their extension data, and
                        // the result replaces the list set in the initializer.
                        if (!s.Markers.IsNullOrEmpty())
                        {
                            s2.markers = s.Markers.Select(m =>
                            {
                                Marker marker = new Marker()
                                {
                                    start = m.Start,
                                    end = m.End,
                                };
                                // A marker whose ExtData is null, or whose ExtData matches none of
                                // the types below, is still included but with extData left null.
                                if (m.ExtData != null)
                                {
                                    if (m.ExtData is CommonClass.Data.AssetPackage.Asset)
                                    {
                                        // Only the path is sent, after StripPathsForIAWebClient,
                                        // not the asset object itself.
                                        var asset = m.ExtData as CommonClass.Data.AssetPackage.Asset;
                                        marker.extData = new ExtData.ExtData()
                                        {
                                            type = ExtDataType.Asset,
                                            data = new Asset()
                                            {
                                                path = wampHostManager.StripPathsForIAWebClient(asset.path),
                                            }
                                        };
                                    }
                                    else if (m.ExtData is DolbyVisionManager.DolbyVisionMarkerData)
                                    {
                                        // Only Data and Duration are copied, with Duration read
                                        // from DolbyVisionParams; ImageCharacter and Trim are left
                                        // unset.
                                        var dolbyVisionData = m.ExtData as DolbyVisionManager.DolbyVisionMarkerData;
                                        marker.extData = new ExtData.ExtData()
                                        {
                                            type = ExtDataType.DolbyVision,
                                            data = new ExtData.DolbyVision()
                                            {
                                                Data = dolbyVisionData.Data,
                                                Duration = dolbyVisionData.DolbyVisionParams.Duration
                                            }
                                        };
                                    }
                                    else if (m.ExtData is Encompass.EncompassManager.EncompassTimelineMarkerData)
                                    {
                                        // From here on, each recognized payload is sent as the
                                        // original object, tagged with its ExtDataType.
                                        var encompassData = m.ExtData as Encompass.EncompassManager.EncompassTimelineMarkerData;
                                        marker.extData = new ExtData.ExtData()
                                        {
                                            type = ExtDataType.Encompass,
                                            data = encompassData
                                        };
                                    }
                                    else if (m.ExtData is ISRReport.ISRReportManager.ISRReportMarkerData)
                                    {
                                        var isrReportData = m.ExtData as ISRReport.ISRReportManager.ISRReportMarkerData;
                                        marker.extData = new ExtData.ExtData()
                                        {
                                            type = ExtDataType.ISRReport,
                                            data = isrReportData
                                        };
                                    }
                                    else if (m.ExtData is CommonControls.Code.MainPlayer.Data.QCReportAnnotation)
                                    {
                                        // Tested before Annotation, so an object that is both
                                        // types is tagged QCReport.
                                        var qcReportAnnotation = m.ExtData as CommonControls.Code.MainPlayer.Data.QCReportAnnotation;
                                        marker.extData = new ExtData.ExtData()
                                        {
                                            type = ExtDataType.QCReport,
                                            data = qcReportAnnotation
                                        };
                                    }
                                    else if (m.ExtData is CommonControls.Code.MainPlayer.Data.Annotation)
                                    {
                                        var annotation = m.ExtData as CommonControls.Code.MainPlayer.Data.Annotation;
                                        marker.extData = new ExtData.ExtData()
                                        {
                                            type = ExtDataType.Annotations,
                                            data = annotation
                                        };
                                    }
                                    else if(m.ExtData is CommonControls.Code.IMF.Datas.MarkerResource.MarkerData)
                                    {
                                        // IMF marker data is the last type tested; any ExtData
                                        // type that has not matched by here leaves extData null.
                                        var imfMarkerData = m.ExtData as CommonControls.Code.IMF.Datas.MarkerResource.MarkerData;
                                        marker.extData = new ExtData.ExtData()
                                        {
                                            type = ExtDataType.IMF,
                                            data = imfMarkerData
                                        };
                                    }
                                }
                                return marker;
                            }).ToList();
                        }

                        return s2;
                    }).ToList();
                }
                return timeline;
            }
            catch (Exception ex)
            {
                
            }
            // Reached only after an exception; the caller gets null instead of a partial timeline.
            return null;
        }
    }
}
