/*
 * Defines the abstract contract for drawing timeline markers into a System.Drawing bitmap. A
 * caller first asks GetEntireBitmapLayout for the margin and marker height that a set of markers
 * needs. It then calls RenderEachMarker once per marker, passing a RenderMarkerParam that carries
 * the Graphics, the visible range, the bitmap width and the selection and hover flags. Each call
 * reports back the pixel area, the resize region and the head area it drew.
 */
using CommonControls.Controls.MainPlayer.Timeline.Data;
using System.Collections.Generic;
using System.ComponentModel;

namespace CommonControls.Controls.MainPlayer.Timeline
{
    public abstract class TimelineMarkerRenderer
    {
        /// <summary>
        /// Stays null until a caller assigns it; the base class never fills it in.
        /// </summary>
        public BitmapRenderParams bitmapRenderParams { get; set; } = null;
        public struct Margin
        {
            public int left;
            public int right;
            public int top;
            public int bottom;
            public Margin(int inLeft, int inRight, int inTop, int inBottom)
            {
                left = inLeft;
                right = inRight;
                top = inTop;
                bottom = inBottom;
            }
        }
        public class BitmapRenderParams
        {
            public Margin entireBitmapMargin;
            public int entireBitmapHeight;
            public int minimumBitmapWidth;
        }
        public class GetEntireBitmapLayoutParam
        {
            public IEnumerable<TimelineMarker> data;
        }
        /// <summary>
        /// 정보에 여백(Margin) 또한 포함되어 있음.
        /// 전체 높이는 Maker 높이 + 상하 여백 + 등을 모두 포함.
        /// 실제 Marker 높이는 margin, background, 텍스트 영역 제외.
        /// </summary>
        public class EntireBitmapLayout
        {
            public Margin margin;
            public int height;
            public int renderTotalHeight()
            {
                // Total drawn height adds both vertical margins to the marker height, e.g. height
                // 20 with top 4 and bottom 6 gives 30.
                return height + margin.top + margin.bottom; 
            }
        }

        public class RenderMarkerResult
        {
            public TimelineMarker.UIData.PixelArea pixelArea;
            public TimelineMarker.UIData.ResizeRegion resizeRegion;
            public TimelineMarker.UIData.PixelArea headPixelArea;
        }
        public class RenderTimelineParam
        {
            public System.Drawing.Graphics g;
            public int bitmapWidth;
            public BackgroundWorker bw;
        }
        public struct RenderMarkerParam
        {
            public System.Drawing.Graphics g;
            public int X;
            public int? rangeWidth; //상위주기와 하위주기로 범위 측정
            public double eachPosWidth;
            public double max;
            public TimelineMarker item;
            public bool isSelected;
            public bool isHover;
            public BackgroundWorker bw;

            public double displayMin;
            public double displayMax;
            public int bitmapWidth;
        }
        /// <summary>
        /// width = bitmap width
        /// height = margin 까지 포함한 전체 높이
        /// </summary>
        public abstract EntireBitmapLayout GetEntireBitmapLayout(GetEntireBitmapLayoutParam param);


        public abstract RenderMarkerResult RenderEachMarker(RenderMarkerParam param);
        /// <summary>
        /// Defaults to false, and the base RenderTimeline draws nothing, so a subclass must
        /// override both to get an extra timeline pass.
        /// </summary>
        public virtual bool EnableRenderTimeline {get; set;} = false;

        public virtual void RenderTimeline(RenderTimelineParam param)
        {
            
        }
        
    }
}
