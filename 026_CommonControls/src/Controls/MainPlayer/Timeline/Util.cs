/*
 * Helpers for the timeline controls: snapping values to ticks, mapping a pixel X to a timeline
 * value, formatting a position as frame, time or timecode text, converting timecodes back to
 * frames, and restoring start order among markers after they move. Position conversions mostly
 * pass through GetPlayPosition to reach a frame. Controller-dependent methods fall back to the
 * AXPlayerController singleton and use its own calculations once a file is loaded. Nested types
 * hold the state and arithmetic for drag panning, wheel zooming and drag zooming, plus GDI+ bitmap
 * setup.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Util;
using IXVELIO.Video;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using Point = System.Windows.Point;

namespace CommonControls.Controls.MainPlayer.Timeline
{
    public class Util
    {
        /// <summary>
        /// Snaps a fractional timeline value to the nearest frame number. The display and timecode
        /// helpers below call this before formatting.
        /// </summary>
        public static long GetPlayPosition(double pos)
        {
            return VideoHelper.GetNearestFrameNo(pos);
        }

        /// <summary>
        /// With a non-positive tickFrequency the bounds stay min and max, so value snaps to
        /// whichever end is nearer. Values at or close to the midpoint go to the upper tick, so 7.5
        /// between ticks 5 and 10 gives 10.
        /// </summary>
        public static double SnapToTick(double value, double min, double max, double tickFrequency)
        {
            double previousTick = min;
            double nextTick = max;

            if (DoubleUtil.GreaterThan(tickFrequency, 0.0d))
            {
                // For value 7, min 0 and tick 5, the floor gives previousTick 5 and nextTick 10.
                previousTick = min + Math.Floor(((value - min) / tickFrequency)) * tickFrequency;
                // The upper tick is clamped to max, so a short final interval still works: with
                // max 8 and tick 5, value 7 lies between 5 and 8, is past the midpoint 6.5, and
                // becomes 8.
                nextTick = Math.Min(max, previousTick + tickFrequency);
            }

            // snap value to closer tick
            value = DoubleUtil.GreaterThanOrClose(value, (previousTick + nextTick)*0.5) ? nextTick : previousTick;
            return value;
        }

        /// <summary>
        /// Adds min to the offset: X 50 on a 200-wide element with range 20 to 120 gives 20 + 25 =
        /// 45.
        /// </summary>
        public static double GetValueByPointXRelativeToElement(double X, double max, double min, double elementWidth)
        {
            return min + GetValueByPointX(X, max, min, elementWidth);
        }

        /// <summary>
        /// Returns only the offset from min, which is X's share of the width times the range
        /// length. Parameters come max before min. A zero width makes the double division yield
        /// Infinity or NaN rather than throw.
        /// </summary>
        public static double GetValueByPointX(double X, double max, double min, double elementWidth)
        {
            return X / elementWidth * (max - min);
        }

        public class DisplayHelper
        {
            /// <summary>
            /// Falls back to 30.0 unless the controller reports a file that is loaded and not still
            /// loading. A null controller is replaced by the singleton.
            /// </summary>
            static double GetCurrentFrameRate(AXPlayerController axPlayerController)
            {
                double frameRate = 30.0;
                if (axPlayerController == null)
                    axPlayerController = AXPlayerController.Instance();
                if (axPlayerController.isLoadedButNotLoadingFile)
                    frameRate = axPlayerController.FrameRate;
                return frameRate;
            }

            /// <summary>
            /// FRAME shows the display frame number of the nearest frame. TIME formats the
            /// unrounded value with the current frame rate. TCR and CTC give null when their helper
            /// returns null. Any other type falls back to the raw number's ToString.
            /// </summary>
            public static string GetDisplayString(double value, AXPlayerController.PositionInfo.HighlightType displayType, AXPlayerController axPlayerController = null)
            {
                string result = null;
                if (axPlayerController == null)
                    axPlayerController = AXPlayerController.Instance();
                if (displayType == AXPlayerController.PositionInfo.HighlightType.FRAME)
                {
                    result = axPlayerController.GetDisplayFrameNo(GetPlayPosition(value)).ToString();
                }
                else if (displayType == AXPlayerController.PositionInfo.HighlightType.TIME)
                {
                    double frameRate = GetCurrentFrameRate(axPlayerController);
                    result = VideoHelper.GetTimeDataFromFrame(value, frameRate).getDisplayString;
                }
                else if (displayType == AXPlayerController.PositionInfo.HighlightType.TCR)
                {
                    TimecodeData tcr = GetTCR(value, axPlayerController);
                    if (tcr != null)
                        result = tcr.getDisplayString;
                }
                else if (displayType == AXPlayerController.PositionInfo.HighlightType.CTC)
                {
                    TimecodeData tcr = GetCTC(value, axPlayerController);
                    if (tcr != null)
                        result = tcr.getDisplayString;
                }
                else
                {
                    result = value.ToString();
                }
                return result;
            }

            /// <summary>
            /// When a file is loaded and not loading, the controller computes a timecode string for
            /// the snapped frame and that string is parsed. Otherwise a generic timecode is built
            /// from the frame. Because GetCurrentFrameRate reads FrameRate only under the same
            /// flag, that branch uses the 30.0 fallback.
            /// </summary>
            public static TimecodeData GetTCR(double value, AXPlayerController axPlayerController = null)
            {
                if (axPlayerController == null)
                    axPlayerController = AXPlayerController.Instance();
                long position = GetPlayPosition(value);
                double frameRate = GetCurrentFrameRate(axPlayerController);

                TimecodeData displayType = null;
                if (axPlayerController.isLoadedButNotLoadingFile)
                {
                    displayType = TimecodeData.ParseFromString(axPlayerController.GetCurrentTimecodeString_ForCurrentDisplay_ByCalculation(position));
                }
                else
                {
                    displayType = GetTCR(value, frameRate, axPlayerController.isDropFrame);
                }

                return displayType;
            }

            /// <summary>
            /// Controller-free overload: the value is snapped to a frame and VideoHelper builds the
            /// timecode, passing startTimecode through when one is given.
            /// </summary>
            public static TimecodeData GetTCR(double value, double frameRate, bool isDropFrame, TimecodeData startTimecode = null)
            {
                return VideoHelper.GetTimecodeDataFromFrame(GetPlayPosition(value), frameRate, isDropFrame, false, startTimecode);
            }

            /// <summary>
            /// Branches like GetTCR, but when loaded it takes TimecodeData from the controller
            /// directly instead of parsing a string, and the fallback gives no start timecode.
            /// </summary>
            public static TimecodeData GetCTC(double value, AXPlayerController axPlayerController = null)
            {
                if (axPlayerController == null)
                    axPlayerController = AXPlayerController.Instance();
                long position = GetPlayPosition(value);
                double frameRate = GetCurrentFrameRate(axPlayerController);


                TimecodeData displayType = null;
                if (axPlayerController.isLoadedButNotLoadingFile)
                {
                    displayType = axPlayerController.GetCurrentControlTimecodeString_ForCurrentDisplay_ByCalculation(position);
                }
                else
                {
                    displayType = VideoHelper.GetTimecodeDataFromFrame(position, frameRate, axPlayerController.isDropFrame);
                }

                return displayType;
            }

            /// <summary>
            /// The reverse of GetTCR. It tests isLoaded rather than isLoadedButNotLoadingFile, and
            /// its fallback reads FrameRate straight from the controller without the 30.0 default.
            /// </summary>
            public static long? GetFrameByTCR(TimecodeData tcr, AXPlayerController axPlayerController = null)
            {
                if (axPlayerController == null)
                    axPlayerController = AXPlayerController.Instance();
                double frameRate = axPlayerController.FrameRate;

                long? position;
                if (axPlayerController.isLoaded)
                {
                    position = axPlayerController.GetFrameNoFromTimecodeByCalculation(tcr);
                }
                else
                {
                    position = VideoHelper.GetFrameFromTimecode(tcr, frameRate);
                }

                return position;
            }

            /// <summary>
            /// Same pattern as GetFrameByTCR, using the controller's control-timecode calculation
            /// when a file is loaded.
            /// </summary>
            public static long? GetFrameByCTC(TimecodeData ctc, AXPlayerController axPlayerController = null)
            {
                if (axPlayerController == null)
                    axPlayerController = AXPlayerController.Instance();
                double frameRate = axPlayerController.FrameRate;

                long? position = null;
                if (axPlayerController.isLoaded)
                {
                    position = axPlayerController.GetFrameNoFromControlTimecodeByCalculation(ctc);
                }
                else
                {
                    position = VideoHelper.GetFrameFromTimecode(ctc, frameRate);
                }

                return position;
            }
        }

        public static bool TimelineMarkersSort(ObservableCollection<TimelineMarker> data, TimelineMarker item)
        {
            return TimelineMarkersSort(data, item.ToEnumerable());
        }

        /// <summary>
        /// Moves each marker in items to where its CurrentStart belongs among the markers of data
        /// that are not in items, and returns true if any Move happened. Items are placed one at a
        /// time in ascending start order. A marker still waiting is ignored as a neighbour, while
        /// one already placed counts as fixed from then on. Markers absent from data are skipped.
        /// </summary>
        public static bool TimelineMarkersSort(ObservableCollection<TimelineMarker> data, IEnumerable<TimelineMarker> items)
        {
            // Markers are sorted by start so that earlier ones are settled before later ones are
            // compared against them.
            List<TimelineMarker> sortedDataList = items.OrderBy(d => d.CurrentStart).ToList();

            bool didMove = false;
            //before modifying data, all items for typeIndex and sortKey must be kept intact
            for (int i = 0; i < sortedDataList.Count; i++)
            {
                if (i > 0)
                {
                    //remove the marker that set by last adjusting of time, ensure that the compare position is the same for next adjusting of time
                    sortedDataList.RemoveAt(i - 1);
                    // With the placed marker removed, the next marker to place is always back at
                    // index 0.
                    i--;
                }

                TimelineMarker sortKeySetting = sortedDataList[i];

                // These hold the marker's current index, the index of the last fixed marker, and
                // the index of the first fixed marker it fits directly before; -1 means not found.
                int indexOfSortKeySetting = -1;
                int insertToIndex = -1;
                int startIndexOfSortKeyAfterInsert = -1;
                for (int j = 0; j < data.Count; j++)
                {
                    TimelineMarker s = data[j];

                    if (s == sortKeySetting)
                        indexOfSortKeySetting = j;
                    // Only fixed markers are candidates. insertToIndex ends at the last of them,
                    // and the first fit found sets the target.
                    if (sortedDataList.Contains(s) == false)
                    {
                        insertToIndex = j;
                        if ((startIndexOfSortKeyAfterInsert == -1))
                        {
                            double currentPos = sortKeySetting.CurrentStart;
                            double series_SortKeyOfSearchingItem = s.CurrentStart;
                            // -1 stands for having no fixed predecessor, so any non-negative start
                            // fits before the first fixed marker.
                            double previousMaximum = -1;

                            if (j > 0)
                            {
                                int index = j - 1;
                                TimelineMarker tmp = null;
                                // Walks back past markers still waiting to be placed to find the
                                // nearest fixed predecessor.
                                while (true)
                                {
                                    if (index < 0)
                                    {
                                        break;
                                    }
                                    tmp = data[index];
                                    if (sortedDataList.Contains(tmp) == true)
                                    {
                                        index--;
                                        continue;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                if (index >= 0)
                                    previousMaximum = tmp.CurrentStart;
                            }

                            // For example, take fixed starts 10 and 20 and a marker moved to 15.
                            // At the marker starting at 20 the predecessor is 10, and 10 <= 15 <=
                            // 20, so the target is that index.
                            if (previousMaximum <= currentPos && currentPos <= series_SortKeyOfSearchingItem)
                            {
                                startIndexOfSortKeyAfterInsert = j;
                            }
                        }
                    }
                }

                // No fit means the marker starts after every fixed marker, or there are none. Then
                // the target is the slot after the last fixed marker, kept in range when that
                // marker is last in data.
                bool needReinsert = (startIndexOfSortKeyAfterInsert == -1);
                if (needReinsert && insertToIndex != -1)
                {
                    startIndexOfSortKeyAfterInsert = (((insertToIndex < (data.Count - 1)) ? (insertToIndex + 1) : insertToIndex));
                }

                if ((indexOfSortKeySetting != -1) && (startIndexOfSortKeyAfterInsert != -1))
                {
                    // Move removes the item before inserting it, so a forward move lands one slot
                    // lower. In [A, B10, C20] with A moved to 15, the target found at C is 2,
                    // which becomes 1, giving [B10, A15, C20].
                    if ((needReinsert == false) && (indexOfSortKeySetting < startIndexOfSortKeyAfterInsert))
                    {
                        startIndexOfSortKeyAfterInsert = startIndexOfSortKeyAfterInsert - 1;
                    }

                    if (indexOfSortKeySetting != startIndexOfSortKeyAfterInsert)
                    {
                        int currentIndex = 0;
                        int startIndex = 0;

                        if (indexOfSortKeySetting > startIndexOfSortKeyAfterInsert)
                        {
                            currentIndex = startIndexOfSortKeyAfterInsert;
                            startIndex = indexOfSortKeySetting;
                        }
                        else
                        {
                            currentIndex = indexOfSortKeySetting;
                            startIndex = startIndexOfSortKeyAfterInsert;
                        }

                        // If every marker between the two indexes shares one start, the order is
                        // already sorted and no Move or change notification is made.
                        double sortKey_First = data[currentIndex].CurrentStart;
                        bool needChange = false;
                        for (int j = currentIndex; j <= startIndex; j++)
                        {
                            if (data[j].CurrentStart != sortKey_First)
                            {
                                needChange = true;
                                break;
                            }
                        }
                        if (needChange)
                        {
                            data.Move(indexOfSortKeySetting, startIndexOfSortKeyAfterInsert);
                            didMove = true;
                        }
                    }
                }
            }
            return didMove;
        }


        public enum CursorState { Default, Dragging, Resizing }

        public class DragViewHelper
        {
            /// <summary>
            /// Holds the mouse position and visible range from the moment a pan drag begins, plus
            /// whether the drag has passed the start threshold.
            /// </summary>
            public class DraggingViewObject
            {
                public Point startMousePos;
                public double originalDisplayMin, originalDisplayMax;
                public State state;

                public enum State
                {
                    AboutToStart,
                    StartDragging
                }

                /// <summary>
                /// Determines whether [is exceed minimum dragging distance] [the specified mouse position].
                /// </summary>
                /// <param name="mousePos">The mouse position.</param>
                /// <returns>
                ///   <c>true</c> if [is exceed minimum dragging distance] [the specified mouse position]; otherwise, <c>false</c>.
                /// </returns>
                public bool StartDraggingWhenExceedMinimumDragDistance(Point mousePos)
                {
                    // Only horizontal movement counts, measured against the system drag threshold.
                    // Once the state is StartDragging, nothing here sets it back.
                    bool isExceedMinimumDragdistance = Math.Abs(mousePos.X - startMousePos.X) >= SystemParameters.MinimumHorizontalDragDistance;
                    if (isExceedMinimumDragdistance)
                        state = State.StartDragging;
                    return isExceedMinimumDragdistance;
                }

                /// <summary>
                /// Calculates the new values for min max.
                /// </summary>
                /// <param name="shiftX">The shift x.</param>
                /// <param name="min">The min.</param>
                /// <param name="max">The max.</param>
                /// <returns></returns>
                public NewMinMax CalculateNewValuesForMinMax(double shiftX, double min, double max)
                {
                    //New min and max
                    double newDisplayMin = originalDisplayMin + shiftX;
                    // The shift is clamped so the visible width stays fixed. For example, range 10
                    // to 30 shifted by -15 with min 0 would start at -5, so the shift becomes -10
                    // and the result is 0 to 20.
                    if (newDisplayMin < min)
                    {
                        shiftX += (min - newDisplayMin); // adjust shift x
                    }

                    double newDisplayMax = originalDisplayMax + shiftX;
                    if (newDisplayMax > max)
                    {
                        // This check runs last. When the original range is wider than min to max,
                        // it wins, and the new minimum may end below min.
                        shiftX += (max - newDisplayMax); // adjust shift x
                    }

                    // Both ends are recomputed from the final shift, so their distance is
                    // unchanged.
                    newDisplayMin = originalDisplayMin + shiftX;
                    newDisplayMax = originalDisplayMax + shiftX;

                    return new NewMinMax { min = newDisplayMin, max = newDisplayMax };
                }
            }
        }

        public class ZoomHelper
        {
            /// <summary>
            /// Holds the new visible range and the scale it corresponds to; a scale of 1.0 means
            /// the full range.
            /// </summary>
            public class ZoomResult
            {
                public NewMinMax newValues;
                public double scale;
            }

            /// <summary>
            /// Zooms so that referencePoint stays under pos.X. Delta is counted in units of 120,
            /// and each unit changes the scale by a tenth. On zoom out the factor is divided by one
            /// minus itself, so -120 scales by 1/1.1 and exactly undoes a +120 step. Returns null
            /// when the zoom is rejected or the range would not change.
            /// </summary>
            public static ZoomResult CalculateNewValuesForZooming(double entireMinimum, double entireMaximum, double displayMinimum, double displayMaximum, double zoomFactor, double delta, Point pos, double referencePoint, double viewportWidth)
            {
                //If zoomout and current display area is already fullsize, 
                //reset zoomFactor to 1.0
                //It is a bit illogical for zooming out further.
                bool isZoomSmaller = delta < 0;
                double entireArea = entireMaximum - entireMinimum;
                double scale = 1.0, newZoomFactor = 1.0, amount = 1.0;
                double scaleWidth = 0, newdisplayArea = 0, newDisplayMinimum = 0, newDisplayMaximum = 0;
                while (true)
                {
                    if (isZoomSmaller && displayMaximum == entireMaximum && displayMinimum == entireMinimum)
                    {
                        scale = 1.0;
                        break;
                    }

                    //assume delta > 0 is zoomin, delta < 0 is zoomout

                    // When delta is zero, below code will calculate amount to zero, making zoom scale becomes 1
                    // in other words, scale's grow with wheel, but not mouse wheel click
                    // so I change it to add more granules

                    newZoomFactor = delta / 120 * (amount / 10);

                    if (isZoomSmaller) { newZoomFactor /= 1d - newZoomFactor; }

                    scale = zoomFactor * (1 + newZoomFactor);
                    // The visible width works out to entireArea / scale. With range 0 to 1000,
                    // zoomFactor 1 and delta 120, scale is 1.1 and the width is about 909.09.
                    scaleWidth = viewportWidth * scale / entireArea;
                    newdisplayArea = viewportWidth / scaleWidth;

                    // A non-positive scale gives no usable range, and a width under 2 units is the
                    // zoom-in limit; both cases reject the zoom.
                    if (scaleWidth <= 0)
                    {
                        return null;
                    }

                    if (newdisplayArea < 2)
                    {
                        return null;
                    }

                    // A width larger than the whole timeline falls back to the full range.
                    if (newdisplayArea > entireArea)
                    {
                        scale = 1.0;
                        break;
                    }

                    // Keeps referencePoint at the same fraction of the viewport. For example,
                    // pos.X 400 of 800 with referencePoint 500 and width 909.09 gives a minimum of
                    // 45.45 and a maximum of 954.55.
                    newDisplayMinimum = referencePoint - (pos.X / viewportWidth * (newdisplayArea));
                    newDisplayMaximum = newdisplayArea + newDisplayMinimum;

                    if (newDisplayMaximum >= entireMaximum && newDisplayMinimum <= entireMinimum)
                    {
                        scale = 1.0;
                        break;
                    }

                    // A range that spills past one end is slid back inside without changing its
                    // width.
                    if (newDisplayMaximum > entireMaximum)
                    {
                        // if it exceeds the edge, we adjust the minimum again
                        double maximumDiff = newDisplayMaximum - entireMaximum;
                        newDisplayMaximum = entireMaximum;
                        newDisplayMinimum -= maximumDiff;
                    }
                    else if (newDisplayMinimum < entireMinimum)
                    {
                        // if it exceeds the front, we adjust the maximum again
                        double minimumDiff = entireMinimum - newDisplayMinimum;
                        newDisplayMinimum = entireMinimum;
                        newDisplayMaximum += minimumDiff;
                    }

                    if (newDisplayMinimum == displayMinimum && newDisplayMaximum == displayMaximum && !(newDisplayMinimum == displayMinimum && newDisplayMaximum == displayMaximum))
                    {
                    }
                    else
                        break;
                    amount++;
                }

                // Any scale of exactly 1.0, whether set above or computed, resets the result to
                // the full range.
                if (scale == 1.0)
                {
                    newDisplayMinimum = entireMinimum;
                    newDisplayMaximum = entireMaximum;
                }

                // Zooming out while already showing everything ends here with null.
                if (displayMinimum == newDisplayMinimum && displayMaximum == newDisplayMaximum)
                {
                    // Do nothing, we are already arrive to the maximum
                    return null;
                }
                else
                {
                    return new ZoomResult { newValues = new NewMinMax { min = newDisplayMinimum, max = newDisplayMaximum }, scale = scale };
                }
            }
        }

        public class NewMinMax
        {
            public double max;
            public double min;
        }

        public class SyncTrigger
        {
            public object sender;
        }

        public class GraphicsHelper
        {
            /// <summary>
            /// Uses 32-bit premultiplied ARGB. The Bitmap is IDisposable, and the caller owns it.
            /// </summary>
            public static Bitmap CreateBitmap(int width, int height)
            {
                return new Bitmap(width, height, PixelFormat.Format32bppPArgb);
            }

            /// <summary>
            /// Changes the given Graphics in place for anti-aliased, high-quality shapes, scaling
            /// and text.
            /// </summary>
            public static void ApplyDefaultSettingsForGraphics(Graphics graphics)
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            }
        }

        public class DragZoomHelper
        {
            /// <summary>
            /// Like DraggingViewObject, but it also records the zoom factor at drag start. The same
            /// horizontal threshold moves its state to StartDragging.
            /// </summary>
            public class DraggingZoomObject
            {
                public Point startMousePos;
                public double originalDisplayMin, originalDisplayMax, originalZoomFactor;
                public State state;

                public enum State
                {
                    AboutToStart,
                    StartDragging
                }

                /// <summary>
                /// Determines whether [is exceed minimum dragging distance] [the specified mouse position].
                /// </summary>
                /// <param name="mousePos">The mouse position.</param>
                /// <returns>
                ///   <c>true</c> if [is exceed minimum dragging distance] [the specified mouse position]; otherwise, <c>false</c>.
                /// </returns>
                public bool StartDraggingWhenExceedMinimumDragDistance(Point mousePos)
                {
                    bool isExceedMinimumDragdistance = Math.Abs(mousePos.X - startMousePos.X) >= SystemParameters.MinimumHorizontalDragDistance;
                    if (isExceedMinimumDragdistance)
                        state = State.StartDragging;
                    return isExceedMinimumDragdistance;
                }
            }
        }
    }
}
