/*
 * Draws timeline markers from pre-rendered circle bitmaps. A point marker is one disc, and a range
 * marker is the left half of a disc, a filled bar as long as the range, then the right half. The
 * constructor first turns MarkerSetting sizes into pixel RenderParams. Prepare then draws the
 * default, hover and selected discs and their halves into a static cache shared by renderers with
 * the same globalBitmapCacheID, and copies each image into a per-instance cache. RenderEachMarker
 * picks the point or range path on each call and returns the drawn area plus head and tail resize
 * strips.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing;
using static CommonControls.Controls.MainPlayer.Timeline.Data.TimelineMarker.UIData;

namespace CommonControls.Controls.MainPlayer.Timeline
{
    public class DefaultTimelineMarkerRenderer : TimelineMarkerRenderer
    {

        /// <summary>
        /// Key into the static cache dictionary. Renderers with the same ID share one set of
        /// bitmaps, so the first one to run Prepare for that ID fixes their size and colours. A
        /// later renderer with other settings gets the same images unless it uses another ID.
        /// </summary>
        public string globalBitmapCacheID = "Default";
        /// <summary>
        /// Looks up the shared cache for the current ID and, on first use, creates and stores an
        /// empty one, so the getter does not return null; the setter replaces the entry for the
        /// current ID.
        /// </summary>
        private BitmapCache globalBitmapCache {
            get {
                BitmapCache rst;
                if (globalBitmapCacheDict.ContainsKey(globalBitmapCacheID))
                {
                    rst = globalBitmapCacheDict[globalBitmapCacheID];
                }
                else
                {
                    rst = new BitmapCache();
                    globalBitmapCacheDict[globalBitmapCacheID] = rst;
                }
                return rst;
            }
            set {
                globalBitmapCacheDict[globalBitmapCacheID] = value;
            }
        }
        /// <summary>
        /// Held around each read-and-fill of the shared bitmaps in Prepare; it is static because
        /// the dictionary it guards is shared by all instances.
        /// </summary>
        static object globalBitmapCacheLock = new object();
        static Dictionary<string, BitmapCache> globalBitmapCacheDict = new Dictionary<string, BitmapCache>() { };

        /// <summary>
        /// Per-instance cache holding copies of the shared bitmaps, created on first access through
        /// the property below.
        /// </summary>
        private BitmapCache _localBitmapCache = null;
        /// <summary>
        /// Held while drawing from the local copies in RenderMarker and RenderRangeMarker.
        /// </summary>
        object localBitmapCacheLock = new object();
        BitmapCache localBitmapCache {
            get {
                if (_localBitmapCache == null) {
                    _localBitmapCache = new BitmapCache();
                }
                return _localBitmapCache;
            }
            set { _localBitmapCache = value; }
        }

        MarkerSetting markerSetting;
        /// <summary>
        /// Typed view of the base class's bitmapRenderParams; it yields null when that is not a
        /// RenderParams, so Prepare and the render methods rely on PrepareRenderParams having
        /// stored one.
        /// </summary>
        private RenderParams renderParams { get { return bitmapRenderParams as RenderParams; } }

        TimelineMarkerControl timelineMarkerControl;

        /// <summary>
        /// Marker sizes, which are later passed through PointValueToPixelValue, and marker brushes.
        /// Each setter returns early when the value is unchanged and otherwise raises
        /// OnPropertyChanged with the property name.
        /// </summary>
        public class MarkerSetting : IXVELIO.Object.ObjectWithApplyDefaultValue {
            private int _WholeBitmapMarginTop;
            [System.ComponentModel.DefaultValue(0)]
            public int WholeBitmapMarginTop {
                get {
                    return _WholeBitmapMarginTop;
                }

                set {
                    if (_WholeBitmapMarginTop == value)
                    {
                        return;
                    }
                    _WholeBitmapMarginTop = value;
                    OnPropertyChanged("WholeBitmapMarginTop");
                }
            }

            private int _WholeBitmapMarginBottom;
            [System.ComponentModel.DefaultValue(0)]
            public int WholeBitmapMarginBottom {
                get {
                    return _WholeBitmapMarginBottom;
                }

                set {
                    if (_WholeBitmapMarginBottom == value)
                    {
                        return;
                    }
                    _WholeBitmapMarginBottom = value;
                    OnPropertyChanged("WholeBitmapMarginBottom");
                }
            }

            private int _Radius;
            /// <summary>
            /// Disc radius before pixel conversion; the cached disc bitmaps are twice the converted
            /// value wide and high.
            /// </summary>
            [System.ComponentModel.DefaultValue(6)]
            public int Radius {
                get {
                    return _Radius;
                }

                set {
                    if (_Radius == value)
                    {
                        return;
                    }
                    _Radius = value;
                    OnPropertyChanged("Radius");
                }
            }

            private int _BorderWidth;
            [System.ComponentModel.DefaultValue(1)]
            public int BorderWidth {
                get {
                    return _BorderWidth;
                }

                set {
                    if (_BorderWidth == value)
                    {
                        return;
                    }
                    _BorderWidth = value;
                    OnPropertyChanged("BorderWidth");
                }
            }

            /// <summary>
            /// Width of the head and tail resize strips returned by both render methods; it is used
            /// as given, without PointValueToPixelValue.
            /// </summary>
            private int _ResizeOffset;
            [System.ComponentModel.DefaultValue(2)]
            public int ResizeOffset {
                get {
                    return _ResizeOffset;
                }

                set {
                    if (_ResizeOffset == value)
                    {
                        return;
                    }
                    _ResizeOffset = value;
                    OnPropertyChanged("ResizeOffset");
                }
            }

            private Brush _DefaultBrush;
            public Brush DefaultBrush {
                get {
                    return _DefaultBrush;
                }

                set {
                    if (object.Equals(_DefaultBrush, value))
                    {
                        return;
                    }
                    _DefaultBrush = value;
                    OnPropertyChanged("DefaultBrush");
                }
            }

            Brush _HoverBrush;
            public Brush HoverBrush {
                get {
                    return _HoverBrush;
                }

                set {
                    if (object.Equals(_HoverBrush, value))
                    {
                        return;
                    }
                    _HoverBrush = value;
                    OnPropertyChanged("HoverBrush");
                }
            }

            Brush _SelectedBrush;
            public Brush SelectedBrush {
                get {
                    return _SelectedBrush;
                }

                set {
                    if (object.Equals(_SelectedBrush, value))
                    {
                        return;
                    }
                    _SelectedBrush = value;
                    OnPropertyChanged("SelectedBrush");
                }
            }

            Brush _BorderBrush;
            public Brush BorderBrush {
                get {
                    return _BorderBrush;
                }

                set {
                    if (object.Equals(_BorderBrush, value))
                    {
                        return;
                    }
                    _BorderBrush = value;
                    OnPropertyChanged("BorderBrush");
                }
            }

            /// <summary>
            /// Reads two colours from Application.Current's resources, so a WPF Application holding
            /// both keys must exist; FindResource throws when a key is missing. WPF colours are
            /// copied channel by channel into GDI+ colours, and selected uses the shared
            /// Brushes.Orange.
            /// </summary>
            public MarkerSetting() {
                System.Windows.Application app = System.Windows.Application.Current;
                DefaultBrush = SystemBrushes.Highlight;
                System.Windows.Media.Color color;
                color = (System.Windows.Media.Color)app.FindResource(IXVELIO.WPF.XAMLResources.SystemColors.HighlightLighterColorKey);
                SolidBrush hoverBrush = new SolidBrush(System.Drawing.Color.FromArgb(color.A,color.R,color.G,color.B));
                HoverBrush = hoverBrush;
                SelectedBrush = Brushes.Orange;

                color = (System.Windows.Media.Color)app.FindResource(System.Windows.SystemColors.ActiveBorderColorKey);
                SolidBrush borderBrush = new SolidBrush(System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B));
                BorderBrush = borderBrush;
            }

            /// <summary>
            /// Rebuilds the default brush from the given colour and the hover brush from that
            /// colour blended with white at 0.05 through ColorExtensions.Lerp; selected and border
            /// brushes are left alone. Bitmaps already in a cache are not redrawn by this call.
            /// </summary>
            public void SetColorFromHighlightColor(System.Windows.Media.Color color) {
                System.Drawing.Color drawingColor = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
                this.DefaultBrush = new SolidBrush(drawingColor);

                System.Windows.Media.Color newColor = IXVELIO.DataTypeHandle.ColorExtensions.Lerp(color, System.Windows.Media.Colors.White, 0.05f);
                drawingColor = System.Drawing.Color.FromArgb(
                    newColor.A, newColor.R, newColor.G, newColor.B);
                this.HoverBrush = new SolidBrush(drawingColor);
            }
        }

        /// <summary>
        /// Pixel values computed once by PrepareRenderParams and read by Prepare and both render
        /// methods.
        /// </summary>
        public class RenderParams : BitmapRenderParams {
            public int radius;
            public int diameter;

            public int borderWidth;

            public int renderY1;
            public int renderOffsetX;
        }

        /// <summary>
        /// One set of marker images: a full disc for each state and, for range markers, the left
        /// (Head) and right (Tail) half of each.
        /// </summary>
        public class BitmapCache {
            public class Marker {
                public Bitmap Default;
                public Bitmap Hover;
                public Bitmap Selected;

                public Bitmap RangeDefaultHead;
                public Bitmap RangeDefaultTail;
                public Bitmap RangeHoverHead;
                public Bitmap RangeHoverTail;
                public Bitmap RangeSelectedHead;
                public Bitmap RangeSelectedTail;
            }

            public Marker marker = new Marker() { };

            public BitmapCache() { }
        }

        /// <summary>
        /// A null setting is replaced by a fresh MarkerSetting, and a null cache ID keeps
        /// "Default". PrepareRenderParams must run before Prepare, which reads the pixel sizes it
        /// stores.
        /// </summary>
        public DefaultTimelineMarkerRenderer(TimelineMarkerControl inTimelineMarkerControl, MarkerSetting inMarkerSetting = null,string inGlobalBitmapCacheID=null) {
            this.timelineMarkerControl = inTimelineMarkerControl;
            if (inMarkerSetting == null) {
                inMarkerSetting = new MarkerSetting() { };
            }
            this.markerSetting = inMarkerSetting;

            if (inGlobalBitmapCacheID != null) {
                this.globalBitmapCacheID = inGlobalBitmapCacheID;
            }

            PrepareRenderParams();
            Prepare();
        }

        /// <summary>
        /// Worked example, assuming PointValueToPixelValue maps 6 to 6: radius 6, diameter 12, left
        /// and right margins 6, bitmap height 12.
        /// </summary>
        private void PrepareRenderParams() {
            MarkerSetting tempMarkerSetting = markerSetting;
            RenderParams tempRenderParams = new RenderParams() { };
            tempRenderParams.radius = timelineMarkerControl.PointValueToPixelValue(tempMarkerSetting.Radius);
            tempRenderParams.diameter = tempRenderParams.radius * 2;
            tempRenderParams.borderWidth = timelineMarkerControl.PointValueToPixelValue(tempMarkerSetting.BorderWidth);

            Margin tempMargin;
            tempMargin = new Margin() { };
            tempMargin.top = timelineMarkerControl.PointValueToPixelValue( tempMarkerSetting.WholeBitmapMarginTop);
            tempMargin.bottom = timelineMarkerControl.PointValueToPixelValue(tempMarkerSetting.WholeBitmapMarginBottom);
            tempMargin.left = tempRenderParams.radius;
            tempMargin.right = tempRenderParams.radius;
            tempRenderParams.entireBitmapMargin = tempMargin;
            tempRenderParams.entireBitmapHeight = tempRenderParams.diameter;

            // The narrowest bitmap is one full disc.
            tempRenderParams.minimumBitmapWidth = tempRenderParams.diameter;

            // Top of the disc, centred in the height plus both margins. With height 12, top 4 and
            // bottom 2 this is (12+4+2)/2-6 = 3; integer division drops a half pixel when the sum
            // is odd.
            tempRenderParams.renderY1 = (tempRenderParams.entireBitmapHeight + tempMargin.top + tempMargin.bottom)/2-tempRenderParams.radius;
            // Shifts every marker left by its radius so the disc is centred on the marker's X.
            tempRenderParams.renderOffsetX = -1 * tempRenderParams.radius;

            bitmapRenderParams = tempRenderParams;
        }

        /// <summary>
        /// Fills any empty slot in the shared cache, then gives this instance its own copy of every
        /// image. The full discs must be made before the halves, because each half is cloned from
        /// the shared full disc of the same state. Each image has its own lock block, and a slot
        /// that is already filled is reused rather than redrawn.
        /// </summary>
        private void Prepare() {
            BitmapCache localGlobalBitmapCache = this.globalBitmapCache;
            BitmapCache localBitmapCache = this.localBitmapCache;

            var markerSetting = this.markerSetting;
            var renderParams = this.renderParams;
            int radius = renderParams.radius;
            int diameter = renderParams.diameter;
            int borderWidth = renderParams.borderWidth;

            var DefaultBrush = markerSetting.DefaultBrush;
            var HoverBrush = markerSetting.HoverBrush;
            var SelectedBrush = markerSetting.SelectedBrush;
            var BorderBrush = markerSetting.BorderBrush;

            // Paints the border colour over the whole diameter, then the fill colour inset by
            // borderWidth on every side, leaving a ring. For example, diameter 12 and border 1
            // give an inner disc at (1,1) sized 10.
            Action<Graphics, Brush, Brush> drawCircle = (in_g, in_brush, in_borderBrush) => {
                in_g.FillEllipse(in_borderBrush, 0,0,diameter,diameter);
                in_g.FillEllipse(in_brush, borderWidth, borderWidth, diameter - borderWidth * 2, diameter - borderWidth * 2);
            };

            //Marker
            lock (globalBitmapCacheLock) {
                if (localGlobalBitmapCache.marker.Default == null) {
                    Bitmap temp = Util.GraphicsHelper.CreateBitmap(diameter, diameter);
                    using (Graphics g = Graphics.FromImage(temp)) {
                        Util.GraphicsHelper.ApplyDefaultSettingsForGraphics(g);
                        drawCircle(g, DefaultBrush, BorderBrush);
                    }
                    localGlobalBitmapCache.marker.Default = temp;
                }
                // new Bitmap copies the pixels into a separate bitmap, so drawing from the local
                // cache works on this instance's own image.
                localBitmapCache.marker.Default = new Bitmap(localGlobalBitmapCache.marker.Default);
            }

            lock (globalBitmapCacheLock) {
                if (localGlobalBitmapCache.marker.Hover == null) {
                    Bitmap temp = Util.GraphicsHelper.CreateBitmap(diameter, diameter);
                    using (Graphics g = Graphics.FromImage(temp)) {
                        Util.GraphicsHelper.ApplyDefaultSettingsForGraphics(g);
                        drawCircle(g, HoverBrush, BorderBrush);
                    }
                    localGlobalBitmapCache.marker.Hover = temp;
                }
                localBitmapCache.marker.Hover = new Bitmap(localGlobalBitmapCache.marker.Hover);
            }

            lock (globalBitmapCacheLock) {
                if (localGlobalBitmapCache.marker.Selected == null) {
                    Bitmap temp = Util.GraphicsHelper.CreateBitmap(diameter, diameter);
                    using (Graphics g = Graphics.FromImage(temp)) {
                        Util.GraphicsHelper.ApplyDefaultSettingsForGraphics(g);
                        drawCircle(g, SelectedBrush, BorderBrush);
                    }
                    localGlobalBitmapCache.marker.Selected = temp;
                }
                localBitmapCache.marker.Selected = new Bitmap(localGlobalBitmapCache.marker.Selected);
            }


            lock (globalBitmapCacheLock) {
                if (localGlobalBitmapCache.marker.RangeDefaultHead == null) {
                    var markerDefault = localGlobalBitmapCache.marker.Default;
                    // Head is the left half of the disc, columns 0 to 5 for diameter 12. The
                    // diameter is twice the radius and so even, which means the two halves meet
                    // without losing a column.
                    localGlobalBitmapCache.marker.RangeDefaultHead = markerDefault.Clone(new Rectangle(0, 0, markerDefault.Width / 2, markerDefault.Height), markerDefault.PixelFormat);
                }
                localBitmapCache.marker.RangeDefaultHead = new Bitmap(localGlobalBitmapCache.marker.RangeDefaultHead);
            }

            lock (globalBitmapCacheLock) {
                if (localGlobalBitmapCache.marker.RangeDefaultTail == null) {
                    var markerDefault = localGlobalBitmapCache.marker.Default;
                    // Tail is the right half starting at Width/2, columns 6 to 11 for diameter 12.
                    localGlobalBitmapCache.marker.RangeDefaultTail = markerDefault.Clone(new Rectangle(markerDefault.Width / 2, 0, markerDefault.Width / 2, markerDefault.Height), markerDefault.PixelFormat);
                }
                localBitmapCache.marker.RangeDefaultTail = new Bitmap(localGlobalBitmapCache.marker.RangeDefaultTail);
            }

            lock (globalBitmapCacheLock) {
                if (localGlobalBitmapCache.marker.RangeHoverHead == null) {
                    var markerHover = localGlobalBitmapCache.marker.Hover;
                    localGlobalBitmapCache.marker.RangeHoverHead = markerHover.Clone(new Rectangle(0, 0, markerHover.Width / 2, markerHover.Height), markerHover.PixelFormat);
                }
                localBitmapCache.marker.RangeHoverHead = new Bitmap(localGlobalBitmapCache.marker.RangeHoverHead);
            }

            lock (globalBitmapCacheLock) {
                if (localGlobalBitmapCache.marker.RangeHoverTail == null) {
                    var markerHover = localGlobalBitmapCache.marker.Hover;
                    localGlobalBitmapCache.marker.RangeHoverTail = markerHover.Clone(new Rectangle(markerHover.Width / 2, 0, markerHover.Width / 2, markerHover.Height), markerHover.PixelFormat);
                }
                localBitmapCache.marker.RangeHoverTail = new Bitmap(localGlobalBitmapCache.marker.RangeHoverTail);
            }

            lock (globalBitmapCacheLock) {
                if (localGlobalBitmapCache.marker.RangeSelectedHead == null) {
                    var markerSelected = localGlobalBitmapCache.marker.Selected;
                    localGlobalBitmapCache.marker.RangeSelectedHead = markerSelected.Clone(new Rectangle(0, 0, markerSelected.Width / 2, markerSelected.Height), markerSelected.PixelFormat);
                }
                localBitmapCache.marker.RangeSelectedHead = new Bitmap(localGlobalBitmapCache.marker.RangeSelectedHead);
            }

            lock (globalBitmapCacheLock) {
                if (localGlobalBitmapCache.marker.RangeSelectedTail == null) {
                    var markerSelected = localGlobalBitmapCache.marker.Selected;
                    localGlobalBitmapCache.marker.RangeSelectedTail = markerSelected.Clone(new Rectangle(markerSelected.Width / 2, 0, markerSelected.Width / 2, markerSelected.Height), markerSelected.PixelFormat);
                }
                localBitmapCache.marker.RangeSelectedTail = new Bitmap(localGlobalBitmapCache.marker.RangeSelectedTail);
            }
        }

        /// <summary>
        /// Ignores the parameter; the layout is the fixed height and margins set in
        /// PrepareRenderParams.
        /// </summary>
        public override EntireBitmapLayout GetEntireBitmapLayout(GetEntireBitmapLayoutParam param) {
            return new EntireBitmapLayout() { height = renderParams.entireBitmapHeight, margin = renderParams.entireBitmapMargin };
        }

        /// <summary>
        /// Draws one point marker. A non-null bw selects this instance's copies and draws under
        /// localBitmapCacheLock; otherwise the shared bitmaps are drawn without a lock. Selected
        /// wins over hover when both are set.
        /// </summary>
        RenderMarkerResult RenderMarker(RenderMarkerParam renderParam) {
            bool isLocalBitmapCache = renderParam.bw != null;

            BitmapCache bitmapCache = isLocalBitmapCache ? localBitmapCache : globalBitmapCache;
            var bitmap = bitmapCache.marker.Default;

            if (renderParam.isSelected)
            {
                bitmap = bitmapCache.marker.Selected;
            }
            else if (renderParam.isHover) {
                bitmap = bitmapCache.marker.Hover;
            }

            var renderParams = this.renderParams;

            Graphics rg = renderParam.g; // For anonymous function
            int x1 = renderParam.X + renderParams.renderOffsetX;
            int y1 = renderParams.renderY1;

            int width = 0;
            int height = 0;
            // Width and height are captured inside the lambda from the bitmap actually drawn, so
            // the returned areas match it.
            Action renderMarker = () => {
                width = bitmap.Width;
                height = bitmap.Height;
                rg.DrawImage(bitmap, x1, y1, width, height);
            };

            if (isLocalBitmapCache) {
                lock (localBitmapCacheLock) {
                    renderMarker();
                }
            } else {
                renderMarker();
            }

            // Example: X 100 with radius 6 gives x1 94 and an area from 94 to 106 across, 12
            // pixels high.
            PixelArea pxArea;
            pxArea = new PixelArea() {
                X1 = x1, Y1 = y1, X2 = x1+ width,Y2= y1 + height
            };
            int resizeOffset = this.markerSetting.ResizeOffset;

            int resizeRegionHeight = renderParams.diameter;

            // The head strip spans x1 to x1+ResizeOffset, and the tail strip covers the last
            // ResizeOffset pixels of the disc; with x1 94 and offset 2 these are 94..96 and
            // 104..106.
            return new RenderMarkerResult() {
                pixelArea = pxArea,
                resizeRegion = new ResizeRegion() {
                    headRegion = new PixelArea() {
                        X1 = x1,
                        Y1 = y1,
                        X2 = x1+resizeOffset,
                        Y2= y1 + resizeRegionHeight
                    },
                    tailRegion = new PixelArea() {
                        X1 = x1 + renderParams.diameter - resizeOffset,
                        Y1 = y1,
                        X2 = x1 + renderParams.diameter,
                        Y2 = y1 + resizeRegionHeight
                    }
                }
            };
        }

        /// <summary>
        /// Draws a range marker as left half disc, bar and right half disc, choosing the halves and
        /// the bar brush by state, with selected ahead of hover. Returns null when rangeWidth is
        /// null, a case RenderEachMarker does not send here.
        /// </summary>
        RenderMarkerResult RenderRangeMarker(RenderMarkerParam renderParam) {

            bool isLocalBitmapCache = renderParam.bw != null;

            BitmapCache bitmapCache = isLocalBitmapCache ? localBitmapCache : globalBitmapCache;

            var markerSetting = this.markerSetting;
            var borderBrush = markerSetting.BorderBrush;
            // The bar's border thickness comes straight from the setting, not from the
            // pixel-converted renderParams.borderWidth used for the disc bitmaps.
            var borderWidth = markerSetting.BorderWidth;
            var brush = markerSetting.DefaultBrush;

            Bitmap bitmapHead = bitmapCache.marker.RangeDefaultHead;
            Bitmap bitmapTail = bitmapCache.marker.RangeDefaultTail;

            if (renderParam.isSelected) {
                bitmapHead = bitmapCache.marker.RangeSelectedHead;
                bitmapTail = bitmapCache.marker.RangeSelectedTail;

                brush = markerSetting.SelectedBrush;
            }
            else if (renderParam.isHover) {
                bitmapHead = bitmapCache.marker.RangeHoverHead;
                bitmapTail = bitmapCache.marker.RangeHoverTail;

                brush = markerSetting.HoverBrush;
            }

            var renderParams = this.renderParams;

            Graphics rg = renderParam.g; // For anonymous function
            int x1 = renderParam.X + renderParams.renderOffsetX;
            int y1 = renderParams.renderY1;
            if (renderParam.rangeWidth == null) {
                return null;
            }
            int rangeWidth = renderParam.rangeWidth.Value;

            int headWidth = 0;
            int headHeight = 0;
            int tailWidth = 0;
            int tailHeight = 0;
            // The head goes at x1, the bar starts where the head ends, and the tail sits
            // rangeWidth pixels later. With x1 94, head width 6 and rangeWidth 50, the bar covers
            // 100..150 and the tail 150..156. width2 equals rangeWidth, so a zero or negative
            // range draws no bar, and the tail then starts at or before the head's end.
            Action renderMarker = () => {
                headWidth = bitmapHead.Width;
                headHeight = bitmapHead.Height;
                rg.DrawImage(bitmapHead, x1, y1, headWidth, headHeight);

                tailWidth = bitmapTail.Width;
                tailHeight = bitmapTail.Height;

                int xTail1 = x1 + headWidth;
                int xTail2 = xTail1 + rangeWidth;
                rg.DrawImage(bitmapTail, xTail2, y1, tailWidth, tailHeight);

                int x = xTail1;
                int width = rangeWidth;
                int width2 = xTail2 - xTail1;
                if (width < width2) {
                    width = width2;
                }
                if (width > 0) {
                    // Border colour over the full bar height, then the fill inset by borderWidth
                    // at top and bottom, matching the ring of the half discs.
                    rg.FillRectangle(borderBrush, x, y1, width, headHeight);
                    rg.FillRectangle(brush, x, y1+borderWidth, width, headHeight-borderWidth*2);
                }
            };

            // Local-cache drawing takes localBitmapCacheLock, then the fill brush, then the border
            // brush, in that order; the shared-cache path takes no lock.
            if (isLocalBitmapCache) {
                lock (localBitmapCacheLock) {
                    lock (brush)
                    {
                        lock (borderBrush) {
                            renderMarker();
                        }
                    }
                }
            } else {
                renderMarker();
            }

            // The whole area spans head, bar and tail: 94 to 94+6+50+6 = 156 in the example.
            PixelArea pxArea;
            pxArea = new PixelArea() {
                X1 = x1,
                Y1 = y1,
                X2 = x1 + headWidth + rangeWidth+ tailWidth,
                Y2 = y1 + headHeight
            };
            int resizeOffset = this.markerSetting.ResizeOffset;

            int resizeRegionHeight = renderParams.diameter;

            // headPixelArea is the full disc square at the start, 94..106 in the example, which is
            // wider than the head half drawn.
            PixelArea pxArea_Head = new PixelArea();
            pxArea_Head.X1 = x1;
            pxArea_Head.Y1 = y1;
            pxArea_Head.X2 = x1 + renderParams.diameter;
            pxArea_Head.Y2 = y1 + renderParams.diameter;

            // The tail resize strip ends at x1+rangeWidth+diameter, the right edge of the tail,
            // and is ResizeOffset wide: 154..156 in the example.
            return new RenderMarkerResult() {
                pixelArea = pxArea,
                resizeRegion = new ResizeRegion() {
                    headRegion = new PixelArea() {
                        X1 = x1,
                        Y1 = y1,
                        X2 = x1 + resizeOffset,
                        Y2 = y1 + resizeRegionHeight
                    },
                    tailRegion = new PixelArea() {
                        X1 = x1 + rangeWidth + renderParams.diameter - resizeOffset,
                        Y1 = y1,
                        X2 = x1 + rangeWidth+renderParams.diameter,
                        Y2 = y1 + resizeRegionHeight
                    }
                },
                headPixelArea= pxArea_Head
            };
        }

        /// <summary>
        /// A non-null rangeWidth selects range drawing; otherwise a single disc is drawn.
        /// </summary>
        public override RenderMarkerResult RenderEachMarker(RenderMarkerParam param) {
            RenderMarkerResult result = null;
            if (param.rangeWidth != null) {
                result = RenderRangeMarker(param);
            }
            else {
                result = RenderMarker(param);
            }
            return result;
        }
    }
}
