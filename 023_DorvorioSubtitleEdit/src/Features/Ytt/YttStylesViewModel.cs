/*
 * Lets the user edit the pens, window positions and window styles stored in a subtitle's YTT
 * header, and shows a live rendered preview of the selected entry. Initialize parses the header
 * into three observable display lists and counts how many paragraphs use each entry. New,
 * Duplicate and Delete act on whichever list the current tab shows. A background timer turns a
 * shared dirty flag into preview renders on the UI thread. Ok rebuilds the header text into Header
 * for the caller, and OnClosingCleanup must run on close so that no late render touches a closed
 * window.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dorvorio.SubtitleEdit.Core.Common;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;
using Dorvorio.SubtitleEdit.Logic.Media;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Timers;

namespace Dorvorio.SubtitleEdit.Features.Ytt
{
    public partial class YttStylesViewModel : ObservableObject, IClosingCleanup
    {
        /// <summary>
        /// Tab indexes; New, Duplicate, Delete and the preview all branch on SelectedTabIndex
        /// against these values.
        /// </summary>
        public const int TabPens = 0;
        public const int TabPositions = 1;
        public const int TabWindowStyles = 2;
        [ObservableProperty] private string _title;
        [ObservableProperty] private ObservableCollection<YttPenDisplay> _pens;
        [ObservableProperty] private ObservableCollection<YttPositionDisplay> _positions;
        [ObservableProperty] private ObservableCollection<YttWindowStyleDisplay> _windowStyles;
        [ObservableProperty] private YttPenDisplay _selectedPen;
        [ObservableProperty] private YttPositionDisplay _selectedPosition;
        [ObservableProperty] private YttWindowStyleDisplay _selectedWindowStyle;
        [ObservableProperty] private int _selectedTabIndex;
        [ObservableProperty] private Bitmap _imagePreview;

        /// <summary>
        /// Each access builds a new array from the current language strings, so the labels follow a
        /// language change.
        /// </summary>
        public static string[] EdgeTypeNames => [
            Se.Language.File.Ytt.EdgeNone,
            Se.Language.File.Ytt.EdgeHardShadow,
            Se.Language.File.Ytt.EdgeBevel,
            Se.Language.File.Ytt.EdgeGlow,
            Se.Language.File.Ytt.EdgeSoftShadow];

        public static string[] OffsetNames => [
            Se.Language.File.Ytt.Subscript,
            Se.Language.File.Ytt.Normal,
            Se.Language.File.Ytt.Superscript];

        /// <summary>
        /// Drops the first font style name and puts the localized Default label in its place, so
        /// the list keeps the same length and indexes.
        /// </summary>
        public static string[] FontStyleNames => YttPen.FontStyleNames
            .Skip(1).Prepend(Se.Language.File.Ytt.Default).ToArray();

        public static string[] AnchorPointNames => [
            Se.Language.General.TopLeft,
            Se.Language.General.TopCenter,
            Se.Language.General.TopRight,
            Se.Language.General.MiddleLeft,
            Se.Language.General.MiddleCenter,
            Se.Language.General.MiddleRight,
            Se.Language.General.BottomLeft,
            Se.Language.General.BottomCenter,
            Se.Language.General.BottomRight];

        public static string[] JustifyNames => [
            Se.Language.File.Ytt.Default, Se.Language.File.Ytt.Left,
            Se.Language.File.Ytt.Right, Se.Language.File.Ytt.Center];

        public static string[] PrintDirectionNames =>
        [
            Se.Language.File.Ytt.Default,
            Se.Language.File.Ytt.LeftToRight,
            Se.Language.File.Ytt.RightToLeft,
            Se.Language.File.Ytt.VerticalUpright,
            Se.Language.File.Ytt.VerticalRotated
        ];

        /// <summary>
        /// Replaced by Initialize; the empty Subtitle only keeps UpdateUsages and Ok from meeting
        /// null before then.
        /// </summary>
        private Subtitle _subtitle;
        private readonly System.Timers.Timer _timerUpdatePreview;
        /// <summary>
        /// Written on the UI thread and read on the timer's thread pool thread, hence volatile; it
        /// starts true so the first tick renders a preview.
        /// </summary>
        private volatile bool _previewDirty = true;
        private volatile bool _isClosing;
        private int _maxPenId;
        private int _maxPositionId;
        private int _maxWindowStyleId;

        public Window Window { get; set; }
        public bool OkPressed { get; private set; }
        public string Header { get; private set; }

        public YttStylesViewModel()
        {
            _title = string.Empty;
            _pens = [];
            _positions = [];
            _windowStyles = [];
            _subtitle = new Subtitle();
            Header = string.Empty;
            // Ticks every 250 ms, so a burst of edits collapses into at most one render per tick.
            _timerUpdatePreview = new System.Timers.Timer(250);
            _timerUpdatePreview.Elapsed += TimerUpdatePreviewElapsed;
        }

        /// <summary>
        /// Entries with Id 0 are left out of the lists and are carried over untouched by Ok. The
        /// other entries are listed in ascending Id order. The pen selection falls back to the
        /// first pen when selectedPenId is null or matches none.
        /// </summary>
        public void Initialize(Subtitle subtitle, string fileName, int? selectedPenId, int tabIndex = TabPens)
        {
            Title = UiUtil.FormatTitleWithFileName(Se.Language.File.Ytt.StylesTitleX, fileName);
            _subtitle = subtitle;
            var head = YttHead.Parse(subtitle.Header);
            foreach (var pen in head.Pens.Where(p => p.Id != 0).OrderBy(p => p.Id))
            {
                AddPen(new YttPenDisplay(pen));
            }

            foreach (var p in head.WindowPositions.Where(p => p.Id != 0).OrderBy(p => p.Id))
            {
                AddPosition(new YttPositionDisplay(p));
            }

            foreach (var w in head.WindowStyles.Where(p => p.Id != 0).OrderBy(p => p.Id))
            {
                AddWindowStyle(new YttWindowStyleDisplay(w));
            }

            UpdateUsages();
            SelectedPen = Pens.FirstOrDefault(p => p.Id == selectedPenId) ?? Pens.FirstOrDefault();
            SelectedPosition = Positions.FirstOrDefault();
            SelectedWindowStyle = WindowStyles.FirstOrDefault();
            SelectedTabIndex = tabIndex;
            // Started last, so the first render sees the selections that were just made.
            _timerUpdatePreview.Start();
        }

        partial void OnSelectedPenChanged(YttPenDisplay value)
        {
            _previewDirty = true;
        }

        partial void OnSelectedPositionChanged(YttPositionDisplay value)
        {
            _previewDirty = true;
        }

        partial void OnSelectedTabIndexChanged(int value)
        {
            _previewDirty = true;
        }

        // Style changes made on the Pens, Positions, and WindowStyles sub-tabs mark
        // the preview as dirty. Subscribing once here covers every create path,
        // including New and Duplicate.
        private void AddPen(YttPenDisplay pen)
        {
            pen.PropertyChanged += (_, _) => _previewDirty = true;
            Pens.Add(pen);
        }

        private void AddPosition(YttPositionDisplay position)
        {
            position.PropertyChanged += (_, _) => _previewDirty = true;
            Positions.Add(position);
        }

        private void AddWindowStyle(YttWindowStyleDisplay windowStyle)
        {
            windowStyle.PropertyChanged += (_, _) => _previewDirty = true;
            WindowStyles.Add(windowStyle);
        }

        /// <summary>
        /// Counts paragraphs that refer to each entry's IdText. A pen counts when a paragraph's
        /// Style equals it or when a span tag carries p="id". The \b after &lt;s keeps tags such as
        /// &lt;span from matching. The cheap Contains("&lt;s") test skips the regex for plain text.
        /// Positions match on Region and window styles match on Effect.
        /// </summary>
        private void UpdateUsages()
        {
            foreach (var pen in Pens)
            {
                var id = pen.IdText;
                var spanRegex = new Regex("<s\\b[^>]*\\bp=\"" + id + "\"", RegexOptions.CultureInvariant);
                pen.UsageCount = _subtitle.Paragraphs.Count(p => p.Style == id || (p.Text.Contains("<s") && spanRegex.IsMatch(p.Text)));
            }

            foreach (var position in Positions)
            {
                position.UsageCount = _subtitle.Paragraphs.Count(p => p.Region == position.IdText);
            }

            foreach (var windowStyle in WindowStyles)
            {
                windowStyle.UsageCount = _subtitle.Paragraphs.Count(p => p.Effect == windowStyle.IdText);
            }
        }

        /// <summary>
        /// Returns one more than the larger of the highest Id ever handed out or deleted and the
        /// highest Id now listed, and stores the result. With pens 1, 2, 3 where 3 was deleted,
        /// _maxPenId is 3, so the next Id is max(3, 2) + 1 = 4 and the deleted Id is never reused.
        /// An empty list counts as 0.
        /// </summary>
        private int NextPenId() => _maxPenId = Math.Max(_maxPenId, Pens.Select(p => p.Id).DefaultIfEmpty().Max()) + 1;

        private int NextPositionId() => _maxPositionId = Math.Max(_maxPositionId, Positions.Select(p => p.Id).DefaultIfEmpty().Max()) + 1;

        private int NextWindowStyleId() => _maxWindowStyleId = Math.Max(_maxWindowStyleId, WindowStyles.Select(p => p.Id).DefaultIfEmpty().Max()) + 1;

        [RelayCommand]
        private void New()
        {
            // Any tab index other than positions or window styles creates a pen.
            switch (SelectedTabIndex)
            {
                case TabPositions:
                    // A new position starts at anchor 7, horizontal 50 and vertical 100, the same
                    // values RenderPreview falls back to when they are missing.
                    var position = new YttPositionDisplay(new YttWindowPosition { Id = NextPositionId(), AnchorPoint = 7, Horizontal = 50, Vertical = 100 });
                    AddPosition(position);
                    SelectedPosition = position;
                    break;
                case TabWindowStyles:
                    var windowStyle = new YttWindowStyleDisplay(new YttWindowStyle { Id = NextWindowStyleId(), Justify = 2 });
                    AddWindowStyle(windowStyle);
                    SelectedWindowStyle = windowStyle;
                    break;
                default:
                    var pen = new YttPenDisplay(new YttPen { Id = NextPenId() });
                    AddPen(pen);
                    SelectedPen = pen;
                    break;
            }
        }

        [RelayCommand]
        private void Duplicate()
        {
            // Does nothing when the current tab has no selection; the copy gets a fresh Id and
            // becomes the selection.
            switch (SelectedTabIndex)
            {
                case TabPositions when SelectedPosition != null:
                    var position = SelectedPosition.CloneWithId(NextPositionId());
                    AddPosition(position);
                    SelectedPosition = position;
                    break;
                case TabWindowStyles when SelectedWindowStyle != null:
                    var windowStyle = SelectedWindowStyle.CloneWithId(NextWindowStyleId());
                    AddWindowStyle(windowStyle);
                    SelectedWindowStyle = windowStyle;
                    break;
                case TabPens when SelectedPen != null:
                    var pen = SelectedPen.CloneWithId(NextPenId());
                    AddPen(pen);
                    SelectedPen = pen;
                    break;
            }
        }

        [RelayCommand]
        private void Delete()
        {
            switch (SelectedTabIndex)
            {
                case TabPositions when SelectedPosition != null:
                    // Records the deleted Id before removal so that NextPositionId stays above it.
                    _maxPositionId = Math.Max(_maxPositionId, SelectedPosition.Id);
                    SelectedPosition = RemoveAndSelectNext(Positions, SelectedPosition);
                    break;
                case TabWindowStyles when SelectedWindowStyle != null:
                    _maxWindowStyleId = Math.Max(_maxWindowStyleId, SelectedWindowStyle.Id);
                    SelectedWindowStyle = RemoveAndSelectNext(WindowStyles, SelectedWindowStyle);
                    break;
                case TabPens when SelectedPen != null:
                    _maxPenId = Math.Max(_maxPenId, SelectedPen.Id);
                    SelectedPen = RemoveAndSelectNext(Pens, SelectedPen);
                    break;
            }
        }

        /// <summary>
        /// Selects the item that moved into the removed slot, or the new last item when the removed
        /// one was last. For a list of 3 with index 2 removed, Math.Min(2, 1) gives 1. Returns null
        /// once the list is empty.
        /// </summary>
        private static T? RemoveAndSelectNext<T>(ObservableCollection<T> list, T item) where T : class
        {
            var index = list.IndexOf(item);
            list.Remove(item);
            return list.Count > 0 ? list[Math.Min(index, list.Count - 1)] : null;
        }

        [RelayCommand]
        private void Ok()
        {
            // The header is parsed again to recover the Id 0 entries that Initialize left out.
            // They go first, followed by the edited lists in their current order.
            var head = YttHead.Parse(_subtitle.Header);
            var newHead = new YttHead();
            newHead.Pens.AddRange(head.Pens.Where(p => p.Id == 0));
            newHead.WindowPositions.AddRange(head.WindowPositions.Where(p => p.Id == 0));
            newHead.WindowStyles.AddRange(head.WindowStyles.Where(p => p.Id == 0));
            newHead.Pens.AddRange(Pens.Select(p => p.ToPen()));
            newHead.WindowPositions.AddRange(Positions.Select(p => p.ToWindowPosition()));
            newHead.WindowStyles.AddRange(WindowStyles.Select(p => p.ToWindowStyle()));

            // The caller reads Header after the window closes and applies it only when OkPressed
            // is true.
            Header = newHead.ToHeader();

            OkPressed = true;
            Close();
        }

        [RelayCommand]
        private void Cancel()
        {
            Close();
        }

        private void Close()
        {
            // Posted to the UI thread because Ok can be reached from a key handler and the window
            // must close on its own thread; Window may still be null.
            Dispatcher.UIThread.Post(() => Window?.Close());
        }

        /// <summary>
        /// Runs on a thread pool thread. Stopping the timer while the handler works keeps ticks
        /// from overlapping. The flag is cleared before the post, so an edit made during the render
        /// sets it again and is picked up on the next tick.
        /// </summary>
        private void TimerUpdatePreviewElapsed(object? sender, ElapsedEventArgs e)
        {
            if (_isClosing)
            {
                return;
            }

            _timerUpdatePreview.Stop();
            if (_previewDirty)
            {
                _previewDirty = false;
                Dispatcher.UIThread.Post(UpdatePreview);
            }

            // Checked again because OnClosingCleanup may have run during this handler, and
            // restarting a timer being disposed must be avoided.
            if (_isClosing)
            {
                return;
            }

            _timerUpdatePreview.Start();
        }

        /// <summary>
        /// Posted renders can arrive after closing has begun, so the flag is checked first on the
        /// UI thread.
        /// </summary>
        private void UpdatePreview()
        {
            if (_isClosing)
            {
                return;
            }

            // A position is previewed only on the positions tab; elsewhere default placement is
            // used.
            var pen = SelectedPen?.ToPen() ?? new YttPen();
            var position = SelectedTabIndex == TabPositions && SelectedPosition != null
                ? SelectedPosition.ToWindowPosition()
                : new YttWindowPosition();
            // The label names the selected position or pen, or shows the generic preview text on
            // the window styles tab or when nothing is selected.
            var text = SelectedTabIndex == TabPositions && SelectedPosition != null
                ? string.Format(Se.Language.File.Ytt.WindowPositionX, SelectedPosition.Id)
                : SelectedTabIndex == TabPens && SelectedPen != null
                    ? string.Format(Se.Language.File.Ytt.PenX, SelectedPen.Id)
                    : Se.Language.General.Preview;

            // Pen styling shows only on the pens tab, so other tabs preview plain text at the
            // chosen position.
            if (SelectedTabIndex != TabPens)
            {
                pen = new YttPen();
            }

            // RenderPreview returns a bitmap the caller owns; it is disposed here once it has been
            // converted for Avalonia.
            using var bitmap = RenderPreview(pen, position, text);
            ImagePreview = bitmap.ToAvaloniaBitmap();
        }

        /// <summary>
        /// Draws text styled by the pen onto a 1280x720 canvas at the position's anchor and returns
        /// the canvas bitmap, which the caller must dispose. Missing pen and position values fall
        /// back to the defaults below.
        /// </summary>
        internal static SKBitmap RenderPreview(YttPen pen, YttWindowPosition position, string text)
        {
            // The base size is 32 px scaled by the pen's size; offsets 0 and 2 halve it.
            var fontSize = (float)(32 * YttPen.GetRealScale(pen.Size));
            if (pen.Offset is 0 or 2)
            {
                fontSize /= 2f;
            }

            // Opacities are clamped to a byte. Unset values default to 254 for the text and 192
            // for the background.
            var foreOpacity = (byte)Math.Clamp(pen.ForeOpacity ?? 254, 0, 255);
            var foreColor = YttText.FromHtml(pen.ForeColor ?? "#FFFFFF", SKColors.White).WithAlpha(foreOpacity);
            var backColor = YttText.FromHtml(pen.BackColor ?? "#080808", SKColors.Black)
                .WithAlpha((byte)Math.Clamp(pen.BackOpacity ?? 192, 0, 255));
            // When no edge colour is set, the #222222 default takes the text's opacity; an
            // explicit edge colour is fully opaque.
            var edgeColor = YttText.FromHtml(pen.EdgeColor ?? "#222222", SKColors.Black)
                .WithAlpha(pen.EdgeColor == null ? foreOpacity : (byte)255);
            // Edge type 3 is drawn as a soft outline with softness 2.5. Types 1, 2 and 4 get
            // thickness 2.5, 1 and 2, and any other type gets no edge.
            var edgeSoftness = pen.EdgeType == 3 ? 2.5f : 0f;
            var edgeThickness = pen.EdgeType switch
            {
                1 => 2.5f,
                2 => 1f,
                4 => 2f,
                _ => 0f,
            };

            var fontName = FontHelper.GetSkiaFontNameFromLibAssaFontName(YttPen.GetFontName(pen.FontStyle));
            // Font style 7 renders the label in upper case.
            var text2 = pen.FontStyle == 7 ? text.ToUpperInvariant() : text;

            // The edge colour is passed only for the edge kinds chosen above and is transparent
            // otherwise. The padding is a quarter of the font size, so a 32 px font gets 8 px.
            using var textBitmap = TextToImageGenerator.GenerateImageWithPadding(
                text2,
                fontName,
                fontSize,
                pen.Bold ?? false,
                foreColor,
                pen.EdgeType == 3 ? edgeColor : SKColors.Transparent,
                edgeThickness > 0 ? edgeColor : SKColors.Transparent,
                backColor,
                edgeSoftness,
                edgeThickness,
                0,
                (int)Math.Round(fontSize / 4),
                pen.Italic ?? false,
                pen.Underline ?? false);

            var canvasBitmap = new SKBitmap(1280, 720, false);
            using var canvas = new SKCanvas(canvasBitmap);
            // Fills the canvas with dark grey and draws a dashed frame inset 2% on each side, 25.6
            // by 14.4 px, to show the safe area.
            canvas.Clear(new SKColor(40, 40, 40));

            using var paint = new SKPaint { Color = new SKColor(80, 80, 80), Style = SKPaintStyle.Stroke, StrokeWidth = 2, PathEffect = SKPathEffect.CreateDash([10, 8], 0) };
            canvas.DrawRect(0.02f * 1280, 0.02f * 720, 0.96f * 1280, 0.96f * 720, paint);

            // An anchor outside 0 to 8 falls back to 7.
            var anchorPoint = position.AnchorPoint is >= 0 and <= 8 ? position.AnchorPoint.Value : 7;
            var x = (float)(YttWindowPosition.GetRealPercent(position.Horizontal ?? 50) / 100.0 * 1280);
            var y = (float)(YttWindowPosition.GetRealPercent(position.Vertical ?? 100) / 100.0 * 720);
            // The anchor is read as a 3x3 grid. Its column shifts x by 0, half or all of the text
            // width, and its row does the same for y with the height. For anchor 7 (column 1, row
            // 2), the bottom centre of the text lands on the position point.
            x -= (anchorPoint % 3) * textBitmap.Width / 2f;
            y -= (anchorPoint / 3) * textBitmap.Height / 2f;
            canvas.DrawBitmap(textBitmap, x, y);

            // An orange dot of radius 6 marks the position point itself, so the anchor alignment
            // can be seen.
            using var dotPaint = new SKPaint { Color = new SKColor(255, 80, 0), IsAntialias = true };
            canvas.DrawCircle((float)(YttWindowPosition.GetRealPercent(position.Horizontal ?? 50) / 100.0 * 1280), (float)(YttWindowPosition.GetRealPercent(position.Vertical ?? 100) / 100.0 * 720), 6, dotPaint);
            return canvasBitmap;
        }

        /// <summary>
        /// The flag is set before the timer is stopped, so a handler already running and any
        /// UpdatePreview already posted both return without rendering.
        /// </summary>
        public void OnClosingCleanup()
        {
            _isClosing = true;
            _timerUpdatePreview.StopAndDispose(TimerUpdatePreviewElapsed);
        }

        internal void KeyDown(object sender, KeyEventArgs e)
        {
            // Enter applies the edits and closes the dialog, the same as Ok.
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                Ok();
                return;
            }

            // Any other key that counts as help opens the help page for YTT styles.
            if (UiUtil.IsHelp(e))
            {
                e.Handled = true;
                UiUtil.ShowHelp("features/ytt-styles");
            }
        }
    }
}
