/*
 * Draws timeline markers for annotations as small circles, and as range markers made of two
 * half-circles joined by a band, from bitmaps prepared per color code. The constructor converts
 * point-based MarkerSetting values into pixel RenderParams, then builds one bitmap set per
 * MarkersBrush into a static cache shared by every renderer with the same cache ID, plus a private
 * copy for preview drawing. RenderEachMarker picks the point or range path from whether the item
 * has a range width. Each path blits the cached bitmap for the item's priority and state and
 * returns the drawn area and resize hit zones. GetMarkersBrushesForWorkspace builds a default
 * 13-entry palette that workspace colors can override.
 */
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Controls.MainPlayer.Timeline.Data.TimelineMarker.UIData;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using static CommonControls.Controls.MainPlayer.Timeline.Util;
using static CommonControls.Controls.MainPlayer.Timeline.TimelineMarkerRenderer;
using Brush = System.Drawing.Brush;

namespace CommonControls.Controls.MainPlayer.Timeline
{
    /// <summary>
    /// Renders one marker per call through RenderEachMarker; render parameters must exist before
    /// the bitmap cache is built, so the constructor keeps that order.
    /// </summary>
    public class AnnotationsTimelineMarkerRenderer : TimelineMarkerRenderer
    {

        /// <summary>
        /// Key into the static dictionary; renderers sharing an ID share, and overwrite, one set of
        /// bitmaps. Changing it after construction points the getter at a different, possibly new,
        /// entry.
        /// </summary>
        public string globalBitmapCacheID = "Annotations";
        /// <summary>
        /// Serializes rebuilding of the shared caches across all instances.
        /// </summary>
        static object globalBitmapCacheLock = new object();
        /// <summary>
        /// Static, so entries live for the process and are keyed by cache ID rather than by
        /// instance.
        /// </summary>
        static Dictionary<string, BitmapCache> globalBitmapCacheDict = new Dictionary<string, BitmapCache>();
        /// <summary>
        /// Getter creates and stores an empty cache on first access for the current ID, so reading
        /// it has a side effect; it does not take globalBitmapCacheLock.
        /// </summary>
        BitmapCache globalBitmapCache
        {
            get
            {
                BitmapCache value;
                if (globalBitmapCacheDict.ContainsKey(globalBitmapCacheID))
                {
                    value = globalBitmapCacheDict[globalBitmapCacheID];
                }
                else
                {
                    value = new BitmapCache();
                    globalBitmapCacheDict[globalBitmapCacheID] = value;
                }
                return value;
            }

            set
            {
                globalBitmapCacheDict[globalBitmapCacheID] = value;
            }
        }

        /// <summary>
        /// Created lazily by the property below; holds copies of the shared bitmaps for this
        /// instance only.
        /// </summary>
        private BitmapCache _localBitmapCache = null;

        BitmapCache localBitmapCache
        {
            get
            {
                if (_localBitmapCache == null)
                {
                    _localBitmapCache = new BitmapCache();
                }
                return _localBitmapCache;
            }

            set
            {
                _localBitmapCache = value;
            }
        }

        /// <summary>
        /// Taken around local-cache drawing in the preview path so that drawing from that path is
        /// serialized per instance.
        /// </summary>
        object localBitmapCacheLock = new object();// for resize only

        /// <summary>
        /// Views the base class's bitmapRenderParams as this class's type; yields null if something
        /// other than a RenderParams was stored there.
        /// </summary>
        RenderParams renderParams
        {
            get => bitmapRenderParams as RenderParams;
        }

        /// <summary>
        /// Point-based look settings; each setter raises a property-change notification only when
        /// the value actually differs.
        /// </summary>
        public class MarkerSetting:ObjectWithApplyDefaultValue
        {

            /// <summary>
            /// Top padding of the whole marker strip, in points; converted to pixels in
            /// PrepareRenderParams.
            /// </summary>
            int _WholeBitmapMarginTop = 0;
            [DefaultValue(0)]
            public int WholeBitmapMarginTop
            {
                get => _WholeBitmapMarginTop;

                set
                {
                    if (_WholeBitmapMarginTop == value)
                    {
                        return;
                    }

                    _WholeBitmapMarginTop = value;
                    OnPropertyChanged(nameof(WholeBitmapMarginTop));
                }
            }


            int _WholeBitmapMarginBottom = 0;
            [DefaultValue(0)]
            public int WholeBitmapMarginBottom
            {
                get => _WholeBitmapMarginBottom;

                set
                {
                    if (_WholeBitmapMarginBottom == value)
                    {
                        return;
                    }

                    _WholeBitmapMarginBottom = value;
                    OnPropertyChanged(nameof(WholeBitmapMarginBottom));
                }
            }


            /// <summary>
            /// Has no initializer, so it starts at 0 unless something applies the DefaultValue
            /// attribute.
            /// </summary>
            int _Radius;
            [DefaultValue(6)]
            public int Radius
            {
                get => _Radius;

                set
                {
                    if (_Radius == value)
                    {
                        return;
                    }

                    _Radius = value;
                    OnPropertyChanged(nameof(Radius));
                }
            }


            /// <summary>
            /// Ring thickness in points; PrepareRenderParams converts it to pixels for the circle
            /// bitmaps.
            /// </summary>
            int _BorderWidth;
            [DefaultValue(1)]
            public int BorderWidth
            {
                get => _BorderWidth;

                set
                {
                    if (_BorderWidth == value)
                    {
                        return;
                    }

                    _BorderWidth = value;
                    OnPropertyChanged(nameof(BorderWidth));
                }
            }


            int _ResizeOffset;

            /// <summary>
            /// How wide is the resize region? in point
            /// </summary>
            [DefaultValue(2)]
            public int ResizeOffset
            {
                get => _ResizeOffset;

                set
                {
                    if (_ResizeOffset == value)
                    {
                        return;
                    }

                    _ResizeOffset = value;
                    OnPropertyChanged(nameof(ResizeOffset));
                }
            }

            /// <summary>
            /// Equals on a List compares references, so mutating the same list instance raises no
            /// notification.
            /// </summary>
            List<MarkersBrush> _MarkersBrushes = null;
            public List<MarkersBrush> MarkersBrushes
            {
                get => _MarkersBrushes;
                set
                {
                    if (Equals(_MarkersBrushes, value))
                    {
                        return;
                    }

                    _MarkersBrushes = value;
                    OnPropertyChanged(nameof(MarkersBrushes));
                }
            }

            /// <summary>
            /// Starts with an empty list, so a default setting builds an empty bitmap cache.
            /// </summary>
            public MarkerSetting()
            {
                MarkersBrushes = new List<MarkersBrush>();
            }

            /// <summary>
            /// Brush set for one color code: one brush pair each for the default, selected and
            /// hover states.
            /// </summary>
            public class MarkersBrush : ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// Used as the dictionary key in the bitmap cache and matched against an
                /// annotation's Priority; duplicate codes make PrepareBitmapCache throw on Add.
                /// </summary>
                int _ColorCode = 0;
                /// <summary>
                ///The priority in the brush
                /// </summary>
                public int ColorCode
                {
                    get => _ColorCode;

                    set
                    {
                        if (_ColorCode == value)
                        {
                            return;
                        }

                        _ColorCode = value;
                        OnPropertyChanged(nameof(ColorCode));
                    }
                }


                MarkerBrush _Default = null;
                public MarkerBrush Default
                {
                    get => _Default;

                    set
                    {
                        if (Equals(_Default, value))
                        {
                            return;
                        }

                        _Default = value;
                        OnPropertyChanged(nameof(Default));
                    }
                }


                MarkerBrush _Selected = null;
                public MarkerBrush Selected
                {
                    get => _Selected;

                    set
                    {
                        if (Equals(_Selected, value))
                        {
                            return;
                        }

                        _Selected = value;
                        OnPropertyChanged(nameof(Selected));
                    }
                }


                MarkerBrush _Hover = null;
                public MarkerBrush Hover
                {
                    get => _Hover;

                    set
                    {
                        if (Equals(_Hover, value))
                        {
                            return;
                        }

                        _Hover = value;
                        OnPropertyChanged(nameof(Hover));
                    }
                }


                /// <summary>
                /// Background fills the circle or band interior; Border fills the ring or the
                /// band's top and bottom edges.
                /// </summary>
                public class MarkerBrush : ObjectWithApplyDefaultValue
                {
                    Brush _Background = null;
                    public Brush Background
                    {
                        get => _Background;

                        set
                        {
                            if (Equals(_Background, value))
                            {
                                return;
                            }

                            _Background = value;
                            OnPropertyChanged(nameof(Background));
                        }
                    }


                    Brush _Border = null;
                    public Brush Border
                    {
                        get => _Border;

                        set
                        {
                            if (Equals(_Border, value))
                            {
                                return;
                            }

                            _Border = value;
                            OnPropertyChanged(nameof(Border));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pixel values derived once in PrepareRenderParams and reused on every draw.
        /// </summary>
        public class RenderParams:BitmapRenderParams
        {
            public int radius;
            public int diameter;
            public int borderWidth;
            /// <summary>
            /// Top of each drawn bitmap, chosen to center the circle vertically within the strip
            /// including its margins.
            /// </summary>
            public int renderY1;
            /// <summary>
            /// Negative radius, so a marker's circle is centered on its X position.
            /// </summary>
            public int renderOffsetX;
        }

        /// <summary>
        /// Bitmaps keyed by color code; the dictionary is replaced whole on rebuild, never edited
        /// in place.
        /// </summary>
        public class BitmapCache
        {
            /// <summary>
            /// color code - bitmap
            /// </summary>
            public Dictionary<int, Marker> markers = new Dictionary<int, Marker>();

            /// <summary>
            /// Full circles per state plus their left (Head) and right (Tail) halves used as range
            /// end caps.
            /// </summary>
            public class Marker
            {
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
        }

        /// <summary>
        /// Never null after construction; a null argument is replaced by a default MarkerSetting.
        /// </summary>
        MarkerSetting markerSetting;
        /// <summary>
        /// Supplies the point-to-pixel conversion used by PrepareRenderParams.
        /// </summary>
        TimelineMarkerControl timelineMarkerControl;

        /// <summary>
        /// The cache ID must be set before PrepareBitmapCache so the bitmaps land under the
        /// intended shared entry.
        /// </summary>
        public AnnotationsTimelineMarkerRenderer(TimelineMarkerControl inTimelineMarkerControl, MarkerSetting inMarkerSetting = null, string inGlobalBitmapCacheID=null)
        {
            timelineMarkerControl = inTimelineMarkerControl;
            if (inMarkerSetting == null)
            {
                inMarkerSetting = new MarkerSetting();
            }
            markerSetting = inMarkerSetting;
            

            if(inGlobalBitmapCacheID != null)
            {
                globalBitmapCacheID = inGlobalBitmapCacheID;
            }

            // Must run first: PrepareBitmapCache reads radius, diameter and borderWidth from the
            // params it stores.
            PrepareRenderParams();

            PrepareBitmapCache();
        }
        /// <summary>
        /// Builds a palette for codes 0 to 12: black fill, white border, a hover fill blended with
        /// factor 0.05 toward white, and a red border when selected. Workspace color descriptions
        /// then replace the fill colors of matching codes.
        /// </summary>
        public static List<MarkerSetting.MarkersBrush> GetMarkersBrushesForWorkspace(WorkspaceDetails workspace)
        {
            // Returned list keeps code order 0..12; the dictionary gives lookup by code while
            // overriding.
            var result = new List<MarkerSetting.MarkersBrush>();
            var resultDict = new Dictionary<int, MarkerSetting.MarkersBrush>();
            //generate default markersBrushes from 0 to 12 (there are 13 color code definitions in product DB )
            for (var i = 0; i <= 12; i++)
            {

                // Same base colors for every code; only workspace settings make codes differ.
                var color = Colors.Black;
                var hoverColor = ColorExtensions.Lerp(color, Colors.White, 0.05f);
                var borderColor = Colors.White;
                var selectedBorderColor = Colors.Red;

                var mb = new MarkerSetting.MarkersBrush()
                {
                    ColorCode = i,
                    Default = new MarkerSetting.MarkersBrush.MarkerBrush()
                    {
                        Background = new SolidBrush(color.ToDrawingColor()),
                        Border = new SolidBrush(borderColor.ToDrawingColor()),
                    },
                    Hover = new MarkerSetting.MarkersBrush.MarkerBrush()
                    {
                        Background = new SolidBrush(hoverColor.ToDrawingColor()),
                        Border = new SolidBrush(borderColor.ToDrawingColor()),
                    },
                    Selected = new MarkerSetting.MarkersBrush.MarkerBrush()
                    {
                        Background = new SolidBrush(color.ToDrawingColor()),
                        Border = new SolidBrush(selectedBorderColor.ToDrawingColor()),
                    }
                };

                // The list and the dictionary hold the same objects, so overrides through
                // resultDict show up in result.
                result.Add(mb);
                resultDict.Add(i, mb);
            }


            //apply workspace color
            if (
                workspace == null
                || workspace.WorkspaceSettings == null
                || workspace.WorkspaceSettings.colorCodesDescriptions.IsNullOrEmpty())
            {
                // No workspace colors: every code keeps the black default palette.
                return result;
            }

            foreach (var colorCode in workspace.WorkspaceSettings.colorCodesDescriptions)
            {
                // A description's value is the color code it recolors.
                var priorityCode = colorCode.value;
                // Codes outside 0..12 have no entry and are ignored.
                if (!resultDict.ContainsKey(priorityCode))
                {
                    continue;
                }

                var markersBrushes = resultDict[priorityCode];

                var color = colorCode.color;
                var hoverColor = ColorExtensions.Lerp(color, Colors.White, 0.05f);

                // Only backgrounds change; borders stay white, and red for selected.
                markersBrushes.Default.Background = new SolidBrush(color.ToDrawingColor());
                markersBrushes.Selected.Background = new SolidBrush(color.ToDrawingColor());
                markersBrushes.Hover.Background = new SolidBrush(hoverColor.ToDrawingColor());

            }

            return result;
        }

        /// <summary>
        /// Replaces the brushes and rebuilds both caches; render sizes are not recomputed, so they
        /// still follow the current point settings.
        /// </summary>
        public void SetMarkersBrushes(List<MarkerSetting.MarkersBrush> markersBrushes)
        {
            // recreate bitmapCache
            markerSetting.MarkersBrushes = markersBrushes;
            
            // Rebuilds the shared entry too, so other renderers using the same cache ID draw with
            // the new bitmaps.
            PrepareBitmapCache();
        }
        #region Prepare caches

        /// <summary>
        /// Converts point settings to pixels and stores them in bitmapRenderParams for layout and
        /// drawing.
        /// </summary>
        void PrepareRenderParams()
        {
            var markerSetting = this.markerSetting;

            var pixelSetting = new RenderParams();

            //convert point into pixel
            pixelSetting.radius = timelineMarkerControl.PointValueToPixelValue(markerSetting.Radius);
            // Always even, so the head and tail halves of a circle bitmap split exactly.
            pixelSetting.diameter = pixelSetting.radius * 2;
            pixelSetting.borderWidth = timelineMarkerControl.PointValueToPixelValue(markerSetting.BorderWidth);

            //convert pixel to the cache setting

            var margin = new Margin()
            {
                top = timelineMarkerControl.PointValueToPixelValue(markerSetting.WholeBitmapMarginTop),
                bottom = timelineMarkerControl.PointValueToPixelValue(markerSetting.WholeBitmapMarginBottom),
                left = pixelSetting.radius,
                right = pixelSetting.radius
            };
            // Horizontal margins equal the radius so circles centered at the strip's ends are not
            // clipped.
            pixelSetting.entireBitmapMargin = margin;

            // Strip height is exactly one circle; the top and bottom margins are added around it.
            pixelSetting.entireBitmapHeight = pixelSetting.diameter;

            pixelSetting.minimumBitmapWidth = pixelSetting.diameter;

            // Example with radius 6 px, margin top 4 and bottom 2: (12 + 4 + 2) / 2 - 6 = 3, so
            // the circle is drawn 3 px down. With zero margins it is 0.
            pixelSetting.renderY1 = (pixelSetting.entireBitmapHeight + margin.top + margin.bottom) / 2 - pixelSetting.radius;
            // Example: radius 6 gives -6, so a marker at X = 100 draws from 94 to 106.
            pixelSetting.renderOffsetX = -1 * pixelSetting.radius;

            bitmapRenderParams = pixelSetting;
        }

        /// <summary>
        /// Draws every state bitmap for each MarkersBrush, publishes them to the shared cache, then
        /// gives this instance its own copies.
        /// </summary>
        void PrepareBitmapCache()
        {

            //Cache settings
            var localBitmapCache = this.localBitmapCache;
            // Reading the property here creates the shared entry for this ID if it does not exist
            // yet.
            var globalBitmapCache = this.globalBitmapCache;
            var markerSetting = this.markerSetting;
            var renderParams = this.renderParams;

            // Pulled from renderParams, so PrepareRenderParams must have run before this.
            var radius = renderParams.radius;
            var diameter = renderParams.diameter;
            var borderWidth = renderParams.borderWidth;


            // Ring by painting the border color as a full disc, then the fill disc inset by
            // borderWidth on every side. Example: diameter 12, border 1 gives an inner disc 10
            // wide at (1, 1).
            Action<Graphics, Brush, Brush> drawCircleAction = (in_g, in_brush, in_borderBrush) =>
            {
                in_g.FillEllipse(in_borderBrush, 0, 0, diameter, diameter);
                in_g.FillEllipse(in_brush, borderWidth, borderWidth, diameter - borderWidth * 2, diameter - borderWidth * 2);
            };
            // Left half of a circle bitmap; with diameter 12 the clone is the 6-pixel-wide region
            // from x 0.
            Func<Bitmap, Bitmap> bitmapHeadAction = (bmp) =>
            {
                return bmp.Clone(new Rectangle(0, 0, bmp.Width / 2, bmp.Height), bmp.PixelFormat);
            };
            // Right half, starting at width / 2; together with the head it covers the whole
            // circle.
            Func<Bitmap, Bitmap> bitmapTailAction = (bmp) =>
            {
                return bmp.Clone(new Rectangle(bmp.Width / 2, 0, bmp.Width / 2, bmp.Height), bmp.PixelFormat);
            };

            // Held for building both caches, so a concurrent rebuild cannot interleave with this
            // one.
            lock (globalBitmapCacheLock)
            {

                // Built aside and assigned whole, so readers of the shared cache see either the
                // old dictionary or the complete new one.
                Dictionary<int, BitmapCache.Marker> markerDict = new Dictionary<int, BitmapCache.Marker>();
                // An empty brush list leaves both caches empty, and rendering a marker then finds
                // no entry.
                foreach (var markersBrush in markerSetting.MarkersBrushes)
                {


                    var marker = new BitmapCache.Marker();

                    //Create default
                    var bmp = GraphicsHelper.CreateBitmap(diameter, diameter);
                    var brush = markersBrush.Default.Background;
                    var borderBrush = markersBrush.Default.Border;
                    using (var g = Graphics.FromImage(bmp))
                    {
                        GraphicsHelper.ApplyDefaultSettingsForGraphics(g);
                        drawCircleAction(g, brush, borderBrush);
                    }
                    marker.Default = bmp;

                    // create hover
                    bmp = GraphicsHelper.CreateBitmap(diameter, diameter);
                    brush = markersBrush.Hover.Background;


                    borderBrush = markersBrush.Hover.Border;

                    using (var g = Graphics.FromImage(bmp))
                    {
                        GraphicsHelper.ApplyDefaultSettingsForGraphics(g);
                        drawCircleAction(g, brush, borderBrush);
                    }
                    marker.Hover = bmp;

                    // create selected
                    bmp = GraphicsHelper.CreateBitmap(diameter, diameter);
                    brush = markersBrush.Selected.Background;
                    borderBrush = markersBrush.Selected.Border;

                    using (var g = Graphics.FromImage(bmp))
                    {
                        GraphicsHelper.ApplyDefaultSettingsForGraphics(g);
                        drawCircleAction(g, brush, borderBrush);
                    }
                    marker.Selected = bmp;

                    //for range marker
                    marker.RangeDefaultHead = bitmapHeadAction(marker.Default);
                    // Halves are cloned from the finished circles, so range end caps match point
                    // markers pixel for pixel.
                    marker.RangeDefaultTail = bitmapTailAction(marker.Default);
                    marker.RangeHoverHead = bitmapHeadAction(marker.Hover);
                    marker.RangeHoverTail = bitmapTailAction(marker.Hover);
                    marker.RangeSelectedHead = bitmapHeadAction(marker.Selected);
                    marker.RangeSelectedTail = bitmapTailAction(marker.Selected);


                    // Add throws if two MarkersBrush entries share a ColorCode.
                    markerDict.Add(markersBrush.ColorCode, marker);
                }

                // Published before copying, so the copy loop reads what was just built.
                globalBitmapCache.markers = markerDict;
                //Copy bitmaps for localcache
                Dictionary<int, BitmapCache.Marker> markerDictCopy = new Dictionary<int, BitmapCache.Marker>();

                // Each Bitmap is duplicated with the Bitmap(Image) constructor, so the preview
                // path draws from its own images rather than the shared ones.
                foreach (var markerPair in globalBitmapCache.markers)
                {
                    var key = markerPair.Key;
                    var marker = markerPair.Value;
                    var markerCopy = new BitmapCache.Marker();

                    markerCopy.Default = new Bitmap(marker.Default);
                    markerCopy.Hover = new Bitmap(marker.Hover);
                    markerCopy.Selected = new Bitmap(marker.Selected);
                    markerCopy.RangeDefaultHead = new Bitmap(marker.RangeDefaultHead);
                    markerCopy.RangeDefaultTail = new Bitmap(marker.RangeDefaultTail);
                    markerCopy.RangeHoverHead = new Bitmap(marker.RangeHoverHead);
                    markerCopy.RangeHoverTail = new Bitmap(marker.RangeHoverTail);
                    markerCopy.RangeSelectedHead = new Bitmap(marker.RangeSelectedHead);
                    markerCopy.RangeSelectedTail = new Bitmap(marker.RangeSelectedTail);


                    markerDictCopy.Add(key, markerCopy);
                }
                // Replaces the local dictionary under the same global lock that guarded the build.
                localBitmapCache.markers = markerDictCopy;

            }
        }

        #endregion
        /// <summary>
        /// Layout is fixed: a strip one circle tall with the margins from PrepareRenderParams,
        /// whatever the param.
        /// </summary>
        public override EntireBitmapLayout GetEntireBitmapLayout(GetEntireBitmapLayoutParam param)
        {
            return new EntireBitmapLayout()
            {
                height = renderParams.entireBitmapHeight,
                margin = renderParams.entireBitmapMargin,
            };
        }
        /// <summary>
        /// Draws a single circle centered on renderParam.X and reports its area and resize edges.
        /// </summary>
        RenderMarkerResult RenderMarker(RenderMarkerParam renderParam)
        {
            // A non-null bw marks the preview path, which draws from the local copies under the
            // local lock.
            var isPreview = renderParam.bw != null;

            var cache = isPreview ? localBitmapCache : globalBitmapCache;

            // Expects the item's ExtData to be an Annotation; its Priority selects the bitmap.
            var annotation = renderParam.item.ExtData as Annotation;

            var colorCode = annotation.Priority;
            // Unlike the range path there is no fallback: a Priority missing from the cache makes
            // the indexer throw.
            var marker = cache.markers[colorCode];

            var bitmap = marker.Default;

            // Selected takes precedence over hover when both flags are set.
            if (renderParam.isSelected)
            {
                bitmap = marker.Selected;
            }
            else if (renderParam.isHover)
            {
                bitmap = marker.Hover;
            }
            var renderParams = this.renderParams;

            //convert to render x y 
            var rg = renderParam.g;

            // Example: X = 100, radius 6 gives x1 = 94; y1 is the shared vertical offset.
            int x1 = renderParam.X + renderParams.renderOffsetX, y1 = renderParams.renderY1;
            // Filled inside renderAction, which runs before the result below is built.
            int width = 0, height=0;

            Action renderAction=() =>
            {
                width = bitmap.Width;
                height = bitmap.Height;

                // Drawn at the bitmap's own size, so no scaling takes place.
                rg.DrawImage(bitmap, x1, y1, width, height);
            };
            if (isPreview)
            {
                lock (localBitmapCacheLock)
                {
                    renderAction();
                }
            }
            else
            {
                renderAction();
            }

            // Resize zones are inner strips of this many pixels at each edge; the value is used
            // directly from the setting.
            int resizeOffset = markerSetting.ResizeOffset;

            // With x1 = 94, diameter 12 and offset 2: area 94..106, head zone 94..96, tail zone
            // 104..106.
            var result = new RenderMarkerResult()
            {
                pixelArea = new PixelArea()
                {
                    X1 = x1,
                    Y1 = y1,
                    X2 = x1 + width,
                    Y2 = y1 + height,
                },
                resizeRegion = new ResizeRegion()
                {
                    headRegion = new PixelArea()
                    {
                        X1 = x1,
                        Y1 = y1,
                        X2 = x1+resizeOffset,
                        Y2 = y1 + renderParams.diameter,
                    },
                    tailRegion = new PixelArea()
                    {
                        X1 = x1+renderParams.diameter - resizeOffset,
                        Y1 = y1,
                        X2 = x1 + renderParams.diameter,
                        Y2 = y1 + renderParams.diameter,
                    }
                }
            };

            return result;
        }

        /// <summary>
        /// Draws a range as left half-circle, band, right half-circle; rangeWidth is the band
        /// length between the two caps.
        /// </summary>
        RenderMarkerResult RenderRangeMarker(RenderMarkerParam renderParam)
        {
            var isPreview = renderParam.bw != null;

            var cache = isPreview ? localBitmapCache : globalBitmapCache;

            // Priority picks both the brushes for the band and the cached end-cap bitmaps.
            var annotation = renderParam.item.ExtData as Annotation;

            var colorCode = annotation.Priority;

            var markerSetting = this.markerSetting;

            // Falls back to the first brush set when no entry matches the priority.
            var markersBrush = markerSetting.MarkersBrushes.FirstOrDefault(mb => mb.ColorCode == colorCode);
            if (markersBrush == null)
            {
                markersBrush = markerSetting.MarkersBrushes.FirstOrDefault();
            }

            // Band colors start from the default state and follow the same selected-over-hover
            // precedence as the caps.
            Brush borderBrush = markersBrush.Default.Border;
            // The band's inner fill is inset by this setting value taken directly from
            // MarkerSetting.
            int borderWidth = markerSetting.BorderWidth;
            Brush brush = markersBrush.Default.Background;

            // Unlike RenderMarker, an unknown priority falls back to the first cache entry.
            var marker = cache.markers.ContainsKey(colorCode) ? cache.markers[colorCode] : cache.markers.FirstOrDefault().Value;
            Bitmap bitmapHead = marker.RangeDefaultHead;
            Bitmap bitmapTail = marker.RangeDefaultTail;

            if (renderParam.isSelected)
            {
                bitmapHead = marker.RangeSelectedHead;
                bitmapTail = marker.RangeSelectedTail;
                borderBrush = markersBrush.Selected.Border;
                brush = markersBrush.Selected.Background;
            }
            else if (renderParam.isHover)
            {
                bitmapHead = marker.RangeHoverHead;
                bitmapTail = marker.RangeHoverTail;
                borderBrush = markersBrush.Hover.Border;
                brush = markersBrush.Hover.Background;
            }

            var renderParams = this.renderParams;

            //convert to render x y 
            var rg = renderParam.g;

            // Same origin as a point marker, so the head cap sits where a point marker's left half
            // would.
            int x1 = renderParam.X + renderParams.renderOffsetX, y1 = renderParams.renderY1;

            // Returns null when no range width is given; RenderEachMarker only calls this when one
            // is set.
            if (renderParam.rangeWidth == null)
            {
                return null;
            }

            var rangeWidth = renderParam.rangeWidth.Value;

            var headWidth = 0;
            var headHeight = 0;
            var tailWidth = 0;
            var tailHeight = 0;

            // Sizes are captured while drawing, and the result below relies on them.
            Action renderAction = () =>
            {
                // render head
                headWidth = bitmapHead.Width;
                headHeight = bitmapHead.Height;
                rg.DrawImage(bitmapHead, x1, y1, headWidth, headHeight);

                //render tail
                tailWidth = bitmapTail.Width;
                tailHeight = bitmapTail.Height;
                // Example: x1 = 94, head 6 px, rangeWidth 50 gives the tail at 150, ending at 156.
                var tailX = x1 + headWidth + rangeWidth;
                rg.DrawImage(bitmapTail, tailX, y1, tailWidth, tailHeight);


                //render range

                var rangeX = x1 + headWidth;
                // The band begins right after the head cap and is widened to reach the tail if the
                // computed gap is larger.
                var rangeToCoverWidth = rangeWidth;
                var calcedRange = (tailX - rangeX);
                if (rangeToCoverWidth < calcedRange)
                {
                    rangeToCoverWidth = calcedRange;
                }

                // A zero or negative width draws no band, leaving the two caps touching or
                // overlapping.
                if (rangeToCoverWidth > 0)
                {
                    // Full-height border-colored rectangle first; the inner fill below leaves only
                    // its top and bottom strips visible, matching the cap rings.
                    rg.FillRectangle(borderBrush, rangeX, y1, rangeToCoverWidth, headHeight);
                    // Inset vertically by borderWidth on both sides, so the height shrinks by
                    // twice that amount.
                    rg.FillRectangle(brush, rangeX, y1 + borderWidth, rangeToCoverWidth, headHeight - borderWidth * 2);
                }
            };
            // The preview path also locks the two Brush objects, which are shared through the
            // settings, while drawing.
            if (isPreview)
            {
                lock (localBitmapCacheLock)
                {
                    lock (brush)
                    {
                        lock (borderBrush)
                        {
                            renderAction();
                        }
                    }
                }
            }
            else
            {
                renderAction();
            }

            // Resize zones match RenderMarker's but the tail zone is shifted right by the range
            // width.
            int resizeOffset = markerSetting.ResizeOffset;

            // With x1 = 94, rangeWidth 50, diameter 12 and offset 2: area 94..156, tail zone
            // 154..156, and headPixelArea covering the full 12-px circle from 94 to 106.
            var result = new RenderMarkerResult()
            {
                pixelArea = new PixelArea()
                {
                    X1 = x1,
                    Y1 = y1,
                    X2 = x1 + headWidth + rangeWidth + tailWidth,
                    Y2 = y1 + headHeight,
                },
                resizeRegion = new ResizeRegion()
                {
                    headRegion = new PixelArea()
                    {
                        X1 = x1,
                        Y1 = y1,
                        X2 = x1 + resizeOffset,
                        Y2 = y1 + renderParams.diameter,
                    },
                    tailRegion = new PixelArea()
                    {
                        X1 = x1 + rangeWidth + renderParams.diameter - resizeOffset,
                        Y1 = y1,
                        X2 = x1 + rangeWidth + renderParams.diameter,
                        Y2 = y1 + renderParams.diameter,
                    }
                },
                headPixelArea = new PixelArea()
                {
                    X1 = x1,
                    Y1 = y1,
                    X2 = x1 + renderParams.diameter,
                    Y2 = y1 + renderParams.diameter,
                }
            };

            return result;
        }

        /// <summary>
        /// Dispatches on rangeWidth: present means a range marker, absent means a single circle.
        /// </summary>
        public override RenderMarkerResult RenderEachMarker(RenderMarkerParam param)
        {
            RenderMarkerResult result = null;

            if (param.rangeWidth != null)
            {
                result=RenderRangeMarker(param);
            }
            else
            {
                result = RenderMarker(param);
            }
                
            return result;
        }
    }
}
