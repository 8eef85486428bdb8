/*
 * Builds the audio-track sync window in code. The layout has a video preview on top, then a track
 * picker, an offset editor with nudge buttons, hint and message text, a progress strip, and a
 * Cancel/Save bar. The window gives itself and a new video player to the view model, then sets it
 * as DataContext, so every name-based binding resolves against that view model. The picker's
 * visibility, the no-preview notice, the progress strip and the Save button's enabled state all
 * follow view-model properties. Load, close and key events are passed through to the view model.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Dorvorio.SubtitleEdit.Features.Main.Layout;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;

namespace Dorvorio.SubtitleEdit.Features.Video.SyncAudioTrack;

/// <summary>
/// Compact window for nudging an audio track against the video with a fixed offset and saving the
/// video with the shifted track.
/// </summary>
public class SyncAudioTrackWindow : Window
{
    public SyncAudioTrackWindow(SyncAudioTrackViewModel vm)
    {
        UiUtil.InitializeWindow(this, GetType().Name);
        Title = Se.Language.Video.SyncAudioTrackTitle;
        CanResize = true;
        Width = 900;
        Height = 700;
        MinWidth = 600;
        MinHeight = 450;
        EditorChrome.ApplyWindow(this, EditorWindowStyles.Video);

        // The player has to be on the view model before the video frame further down is built from
        // vm.VideoPlayer.
        vm.Window = this;
        DataContext = vm;
        vm.VideoPlayer = InitVideoPlayer.MakeVideoPlayer();
        vm.VideoPlayer.FullScreenIsVisible = false;

        var lng = Se.Language.Video;

        // The track picker - its visibility is driven by the view model.
        var trackLabel = EditorChrome.MakeDimLabel(lng.SyncAudioTrackAudioTrack, new Thickness(0, 0, 8, 0));
        var trackCombo = UiUtil.WithAccessibleName(UiUtil.MakeComboBox<SyncAudioTrackItem>(vm.AudioTracks, vm, nameof(SyncAudioTrackViewModel.SelectedAudioTrack)).WithMinWidth(320), lng.SyncAudioTrackAudioTrack);
        // Binding ItemsSource by name means a different AudioTracks collection assigned on the
        // view model reaches the combo when the change is notified, not only the collection passed
        // in at construction.
        trackCombo.Bind(ItemsControl.ItemsSourceProperty, new Avalonia.Data.Binding(nameof(SyncAudioTrackViewModel.AudioTracks)));
        var trackRow = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 0, 10) };
        trackRow.Children.Add(trackLabel);
        trackRow.Children.Add(trackCombo);
        trackRow.Bind(IsVisibleProperty, new Avalonia.Data.Binding(nameof(SyncAudioTrackViewModel.IsAudioTrackPickerVisible)));

        var offsetLabel = EditorChrome.MakeDimLabel(lng.SyncAudioTrackOffset, new Thickness(0, 0, 8, 0));
        // The bounds of ±600000 on OffsetMs are ten minutes either way if the value is
        // milliseconds.
        var offsetUpDown = UiUtil.WithAccessibleName(UiUtil.MakeNumericUpDownInt(-600000, 600000, 0, 130, vm, nameof(SyncAudioTrackViewModel.OffsetMs)), lng.SyncAudioTrackOffset);
        // Arrow steps of 10 match the smallest nudge button.
        offsetUpDown.Increment = 10;
        offsetUpDown.Classes.Add("field");
        var offsetRow = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center, Spacing = 4 };
        offsetRow.Children.Add(offsetLabel);
        offsetRow.Children.Add(offsetUpDown);
        // All six nudge buttons share NudgeCommand, and each label string is also its parameter,
        // so "-1000" sends "-1000".
        offsetRow.Children.Add(MakeNudgeButton(vm, "-1000"));
        offsetRow.Children.Add(MakeNudgeButton(vm, "-100"));
        offsetRow.Children.Add(MakeNudgeButton(vm, "-10"));
        offsetRow.Children.Add(MakeNudgeButton(vm, "+10"));
        offsetRow.Children.Add(MakeNudgeButton(vm, "+100"));
        offsetRow.Children.Add(MakeNudgeButton(vm, "+1000"));
        offsetRow.Children.Add(EditorChrome.MakeTextToolButton("mdi-restore", Se.Language.General.Reset, vm.ResetOffsetCommand));

        var hint = new TextBlock
        {
            Text = lng.SyncAudioTrackHint,
            FontSize = 12.5,
            TextWrapping = TextWrapping.Wrap,
            Foreground = EditorChrome.DimTextBrush,
            Margin = new Thickness(0, 10, 0, 0),
        };

        var noPreview = new TextBlock
        {
            Text = lng.SyncAudioTrackPreviewNeedsMpv,
            FontSize = 12.5,
            TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(0, 6, 0, 0),
        };
        // This notice shows only while IsPreviewNotSupported is true.
        noPreview.Bind(IsVisibleProperty, new Avalonia.Data.Binding(nameof(SyncAudioTrackViewModel.IsPreviewNotSupported)));

        // The working message and any error sit here, below the offset controls.
        var message = new TextBlock { FontSize = 12.5, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 6, 0, 0) };
        // Working messages and errors share ErrorText, so whichever was set last is the one shown.
        message.Bind(TextBlock.TextProperty, new Avalonia.Data.Binding(nameof(SyncAudioTrackViewModel.ErrorText)));

        var leftPanel = new StackPanel { Margin = new Thickness(12, 4, 12, 8) };
        leftPanel.Children.Add(trackRow);
        leftPanel.Children.Add(offsetRow);
        leftPanel.Children.Add(hint);
        leftPanel.Children.Add(noPreview);
        leftPanel.Children.Add(message);

        // Progress strip (shown while saving).
        var saveProgress = UiUtil.MakeProgressBar();
        saveProgress.Bind(RangeBase.ValueProperty, new Avalonia.Data.Binding(nameof(SyncAudioTrackViewModel.ProgressValue)));
        var progressStrip = EditorChrome.MakeProgressStrip(saveProgress, nameof(SyncAudioTrackViewModel.ProgressText), nameof(SyncAudioTrackViewModel.IsSaving));

        var saveButton = UiUtil.MakeButton(lng.SyncAudioTrackSaveVideoDotDotDot, vm.SaveVideoCommand);
        saveButton.Classes.Add("primary");
        // The inverse converter disables Save while IsSaving is true, so a second save cannot
        // start during one already running.
        saveButton.Bind(InputElement.IsEnabledProperty, new Avalonia.Data.Binding(nameof(SyncAudioTrackViewModel.IsSaving)) { Converter = Logic.ValueConverters.InverseBooleanConverter.Instance });
        var cancelButton = UiUtil.MakeButtonCancel(vm.CancelCommand);
        var buttonBar = EditorChrome.MakeButtonBar(null, cancelButton, saveButton);

        var grid = new Grid();
        // Only row 0 is star-sized, so the video frame takes whatever height the three auto-sized
        // rows below leave. Resizing the window grows or shrinks only the preview.
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        grid.Add(new Border { Child = EditorChrome.MakeVideoFrame(vm.VideoPlayer), Padding = new Thickness(12) }, row: 0);
        grid.Add(leftPanel, row: 1);
        grid.Add(progressStrip, row: 2);
        grid.Add(buttonBar, row: 3);

        Content = grid;

        // The view model's load, closing and key handling run from these window events. They are
        // attached last, after the content is in place.
        Loaded += (_, _) => vm.OnLoaded();
        Closing += (_, _) => vm.OnClosing();
        KeyDown += (_, e) => vm.OnKeyDown(e);
    }

    /// <summary>
    /// Creates one fixed-step offset button whose visible label, command parameter and accessible
    /// name all come from the same string.
    /// </summary>
    private static Button MakeNudgeButton(SyncAudioTrackViewModel vm, string milliseconds)
    {
        var b = UiUtil.MakeButton(milliseconds, vm.NudgeCommand);
        b.CommandParameter = milliseconds;
        // Clearing MinWidth keeps short labels such as "+10" narrow, so all six buttons fit on one
        // row beside the editor.
        b.MinWidth = 0;
        b.Padding = new Thickness(8, 4);
        // Screen readers hear the unit, for example "+100 ms", which the visible label leaves out.
        AutomationProperties.SetName(b, $"{milliseconds} ms");
        return b;
    }
}
