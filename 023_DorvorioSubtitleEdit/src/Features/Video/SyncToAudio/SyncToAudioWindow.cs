/*
 * Builds the sync-to-audio dialog in code and binds every control by property name to the view
 * model it receives. The reference choice (audio or a picked subtitle), the maximum offset and the
 * frame-rate toggle are the inputs to the Analyze command. The result texts, the low-confidence
 * note and the error text all come from view-model properties. Analyze is disabled while
 * IsAnalyzing is true, and Apply is enabled only once HasResult is true. When the window loads it
 * restores its position and then calls OnLoaded; when it closes it saves its position and then
 * calls OnClosing; every key press goes to OnKeyDown.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;
using Dorvorio.SubtitleEdit.Logic.ValueConverters;

namespace Dorvorio.SubtitleEdit.Features.Video.SyncToAudio
{
    public class SyncToAudioWindow : Window
    {
        public SyncToAudioWindow(SyncToAudioViewModel vm)
        {
            UiUtil.InitializeWindow(this, GetType().Name);
            Title = UiUtil.MakeWindowTitle(Se.Language.Video.SyncToAudioTitle);
            // Width is fixed and resizing is off, but height follows the content, so the window
            // grows and shrinks as the result parts show or hide.
            SizeToContent = SizeToContent.Height;
            Width = 560;
            CanResize = false;
            EditorChrome.ApplyWindow(this, EditorWindowStyles.Video);

            vm.Window = this;
            // All bindings below name view-model properties as strings, so a renamed property
            // breaks its binding at run time rather than at compile time.
            DataContext = vm;

            var c = Se.Language.Video;

            var rbAudio = new RadioButton
            {
                Content = c.SyncToAudioReferenceAudio,
                FontSize = 12.5,
                VerticalAlignment = VerticalAlignment.Center,
            };
            // The two radio buttons share one parent panel and have no GroupName, so Avalonia
            // keeps them mutually exclusive. Each one writes back its own boolean through a TwoWay
            // binding.
            rbAudio[!ToggleButton.IsCheckedProperty] = new Avalonia.Data.Binding("UseAudioReference") { Mode = Avalonia.Data.BindingMode.TwoWay };
            // The audio option is greyed out whenever IsAudioReferenceAvailable is false.
            rbAudio[!IsEnabledProperty] = new Avalonia.Data.Binding("IsAudioReferenceAvailable");

            var rbSubtitle = new RadioButton
            {
                Content = c.SyncToAudioReferenceSubtitle,
                FontSize = 12.5,
                VerticalAlignment = VerticalAlignment.Center,
            };
            rbSubtitle[!ToggleButton.IsCheckedProperty] = new Avalonia.Data.Binding("UseSubtitleReference") { Mode = Avalonia.Data.BindingMode.TwoWay };

            var lblRef = new TextBlock
            {
                FontSize = 12.5,
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis,
                Foreground = EditorChrome.DimTextBrush,
            };
            lblRef[!TextBlock.TextProperty] = new Avalonia.Data.Binding("ReferenceSubtitleDisplayName");

            var btnBrowse = EditorChrome.CreateToolButton(
                "fa-solid fa-ellipsis",
                c.SyncToAudioPickReferenceSubtitle,
                vm.BrowseReferenceSubtitleCommand,
                28);

            // The left margin of 28 indents this row under the subtitle radio button.
            var subtitleRow = new DockPanel
            {
                Margin = new Thickness(28, 0, 0, 0),
            };
            // The label and the browse button can only be used while the subtitle reference is
            // selected.
            subtitleRow[!IsEnabledProperty] = new Avalonia.Data.Binding("UseSubtitleReference");
            // The browse button is docked right. The label is added last, so by DockPanel's
            // default it fills the remaining width and trims long names with an ellipsis.
            DockPanel.SetDock(btnBrowse, Dock.Right);
            subtitleRow.Children.Add(btnBrowse);
            subtitleRow.Children.Add(lblRef);

            var referenceBody = new StackPanel
            {
                Spacing = 6,
                Children =
                {
                    rbAudio,
                    rbSubtitle,
                    subtitleRow,
                },
            };

            var numMaxOffset = UiUtil.WithAccessibleName(
                UiUtil.MakeNumericUpDownInt(1, 36000, 120, 110, vm, "MaxOffsetSeconds"),
                c.SyncToAudioMaxOffsetSeconds);
            // Each spinner step changes the offset by ten seconds.
            numMaxOffset.Increment = 10;
            numMaxOffset.Classes.Add("field");

            var offsetRow = new StackPanel
            {
                Orientation = Avalonia.Layout.Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center,
                Children = { EditorChrome.MakeDimLabel(c.SyncToAudioMaxOffsetSeconds, new Thickness(0, 0, 8, 0)), numMaxOffset },
            };

            var optionsBody = new StackPanel
            {
                Spacing = 8,
                Children =
                {
                    offsetRow,
                    EditorChrome.MakeToggleRow("TryFrameRates", c.SyncToAudioTryFrameRates),
                },
            };

            var lblOffset = MakeResultText("ResultOffsetText");
            // The offset line is the main result, so it is drawn heavier than the frame-rate and
            // confidence lines.
            lblOffset.FontWeight = FontWeight.SemiBold;

            var resultStack = new StackPanel
            {
                Spacing = 2,
                Children =
                {
                    lblOffset,
                    MakeResultText("ResultFrameRateText"),
                    MakeResultText("ResultConfidenceText"),
                },
            };
            // All three result lines stay hidden until HasResult is true.
            resultStack[!IsVisibleProperty] = new Avalonia.Data.Binding("HasResult");

            var lblLowConfidence = new TextBlock
            {
                Text = c.SyncToAudioLowConfidence,
                FontSize = 12.5,
                TextWrapping = TextWrapping.Wrap,
            };
            // The warning shows only when IsLowConfidence is true, in addition to the normal
            // results.
            lblLowConfidence[!IsVisibleProperty] = new Avalonia.Data.Binding("IsLowConfidence");

            var lblError = new TextBlock
            {
                FontSize = 12.5,
                TextWrapping = TextWrapping.Wrap,
            };
            lblError[!TextBlock.TextProperty] = new Avalonia.Data.Binding("ErrorText");

            var lblHint = new TextBlock
            {
                Text = c.SyncToAudioHint,
                FontSize = 12,
                TextWrapping = TextWrapping.Wrap,
                Foreground = EditorChrome.DimTextBrush,
            };

            var resultBody = new StackPanel
            {
                Spacing = 8,
                Children = { resultStack, lblLowConfidence, lblError, lblHint },
            };

            var sections = new StackPanel
            {
                Children =
                {
                    EditorChrome.MakeEditorSection(c.SyncToAudioReference, referenceBody, first: true),
                    EditorChrome.MakeEditorSection(Se.Language.General.Options, optionsBody),
                    EditorChrome.MakeEditorSection(c.SyncToAudioResult, resultBody),
                },
            };

            var progress = UiUtil.MakeProgressBar(10);
            // The bar's Value follows ProgressValue. The strip gets its text and visibility
            // properties by name.
            progress.Bind(RangeBase.ValueProperty, new Avalonia.Data.Binding("ProgressValue"));
            var progressStrip = EditorChrome.MakeProgressStrip(progress, "ProgressText", "IsAnalyzing");

            var btnAnalyze = UiUtil.MakeButton(c.SyncToAudioAnalyze, vm.AnalyzeCommand);
            // The inverse converter enables Analyze only while IsAnalyzing is false, which blocks
            // a second run from starting during analysis.
            btnAnalyze.Bind(IsEnabledProperty, new Avalonia.Data.Binding("IsAnalyzing")
            {
                Converter = InverseBooleanConverter.Instance,
            });
            var btnOk = UiUtil.MakeButton(Se.Language.General.Apply, vm.OkCommand);
            btnOk.Classes.Add("primary");
            // Apply stays disabled until an analysis has produced a result.
            btnOk.Bind(IsEnabledProperty, new Avalonia.Data.Binding("HasResult"));
            var btnCancel = UiUtil.MakeButtonCancel(vm.CancelCommand);

            var buttonBar = EditorChrome.MakeDockedButtonBar(
                btnAnalyze,
                btnCancel,
                btnOk);

            // There are three auto-height rows: sections, progress strip and buttons. With the
            // height sized to content, the window height is their sum.
            var grid = new Grid
            {
                RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) }
            };
            grid.Add(EditorChrome.MakePanel(sections), 0, 0);
            grid.Add(progressStrip, 1, 0);
            grid.Add(buttonBar, 2, 0);

            Content = grid;

            UiUtil.FocusOnFirstActivation(this, rbAudio);

            // The saved position is restored first, and only then does the view model get
            // OnLoaded.
            Loaded += (_, _) =>
            {
                UiUtil.RestoreWindowPosition(this);
                vm.OnLoaded();
            };

            // The position is saved before OnClosing runs. This handler never cancels the close.
            Closing += (_, _) =>
            {
                UiUtil.SaveWindowPosition(this);
                vm.OnClosing();
            };

            // Keys that child controls do not handle bubble up to here and are forwarded to the
            // view model.
            KeyDown += (_, e) => vm.OnKeyDown(e);
        }

        /// <summary>
        /// Creates a 13-point text block whose Text is bound to the given view-model property name.
        /// </summary>
        private static TextBlock MakeResultText(string property)
        {
            var tb = new TextBlock { FontSize = 13 };
            tb[!TextBlock.TextProperty] = new Avalonia.Data.Binding(property);

            return tb;
        }
    }
}
