/*
 * Builds the shared look and layout pieces for binary-edit dialogs in Avalonia. Apply first
 * applies the VideoTool window chrome, then adds styles that turn ToggleButtons with the "segment"
 * class into flat segmented buttons and size SecondsUpDown fields to match other fields. The Make
 * helpers assemble a settings-and-preview grid above a button bar, a rounded preview frame, slider
 * sections with a bound value label, and labeled rows. Final section and row layout is handed to
 * EditorChrome's MakeEditorSection and MakeLabeledRow. The hover and checked states are built by
 * CreateContentPresenterStyle, which targets the template's PART_ContentPresenter rather than the
 * button itself.
 */
using Dorvorio.SubtitleEdit.Controls;
using Dorvorio.SubtitleEdit.Logic;
using System;
using static Dorvorio.SubtitleEdit.Logic.EditorChrome;
using ToggleButton = Avalonia.Controls.Primitives.ToggleButton;

namespace Dorvorio.SubtitleEdit.Features.Shared.BinaryEdit
{
    internal static class BinaryEditChrome
    {
        internal static void Apply(Avalonia.Controls.Window window)
        {
            // The window chrome is applied before anything is added to window.Styles, so the
            // segment and SecondsUpDown styles below sit after it in the collection.
            ApplyWindow(window, EditorWindowStyles.VideoTool);
            var styles = window.Styles;

            // The base segment style only clears background and border and sets shape, font and
            // padding on the button. The hover and checked colours are set on the template's
            // content presenter by the styles that follow.
            styles.Add(new Avalonia.Styling.Style(x => x.OfType<ToggleButton>().Class("segment"))
            {
                Setters =
                {
                    new Avalonia.Styling.Setter(Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty, Avalonia.Media.Brushes.Transparent),
                    new Avalonia.Styling.Setter(Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty, new Avalonia.Thickness(0)),
                    new Avalonia.Styling.Setter(Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty, new Avalonia.CornerRadius(5)),
                    new Avalonia.Styling.Setter(Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty, IconBrush),
                    new Avalonia.Styling.Setter(Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty, FieldFontSize),
                    new Avalonia.Styling.Setter(Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty, new Avalonia.Thickness(12, 3)),
                    new Avalonia.Styling.Setter(Avalonia.Layout.Layoutable.MinHeightProperty, ScaledSize(24)),
                },
            });
            // Hover on an unchecked segment uses HoverBrush with strong text.
            styles.Add(CreateContentPresenterStyle(
                x => x.OfType<ToggleButton>().Class("segment").Class(":pointerover"),
                (Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, HoverBrush),
                (Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty, StrongTextBrush)));
            styles.Add(CreateContentPresenterStyle(
                x => x.OfType<ToggleButton>().Class("segment").Class(":checked"),
                (Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, AccentBrush),
                (Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty, Avalonia.Media.Brushes.White)));
            // This selector matches both :checked and :pointerover, so a checked segment under the
            // pointer gets AccentHoverBrush rather than the plain hover colours.
            styles.Add(CreateContentPresenterStyle(
                x => x.OfType<ToggleButton>().Class("segment").Class(":checked").Class(":pointerover"),
                (Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, AccentHoverBrush),
                (Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty, Avalonia.Media.Brushes.White)));

            // SecondsUpDown gets the same FieldFontSize and FieldHeight minimum as the other field
            // controls.
            styles.Add(new Avalonia.Styling.Style(x => x.OfType<SecondsUpDown>())
            {
                Setters =
                {
                    new Avalonia.Styling.Setter(Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty, FieldFontSize),
                    new Avalonia.Styling.Setter(Avalonia.Layout.Layoutable.MinHeightProperty, FieldHeight),
                },
            });
        }

        /// <summary>
        /// Builds two rows. The star-sized top row holds a fixed settings column of settingsWidth
        /// (300 by default) and a preview column that fills the rest. The auto-sized bottom row
        /// holds the button bar.
        /// </summary>
        internal static Avalonia.Controls.Grid MakePreviewDialogRoot(Avalonia.Controls.Control settings, Avalonia.Controls.Control preview, Avalonia.Controls.Border buttonBar, double settingsWidth = 300)
        {
            var dialogGrid = new Avalonia.Controls.Grid();
            dialogGrid.ColumnDefinitions.Add(new Avalonia.Controls.ColumnDefinition(new Avalonia.Controls.GridLength(settingsWidth)));
            dialogGrid.ColumnDefinitions.Add(new Avalonia.Controls.ColumnDefinition(new Avalonia.Controls.GridLength(1, Avalonia.Controls.GridUnitType.Star)));
            // contentGrid is the same Grid instance as dialogGrid, so both cells below land in
            // dialogGrid.
            var contentGrid = dialogGrid;
            // The settings pane scrolls only vertically, with horizontal scrolling disabled. Its
            // 1-pixel right border draws the divider line against the preview column.
            contentGrid.Add(new Avalonia.Controls.Border
            {
                Child = new Avalonia.Controls.ScrollViewer
                {
                    Content = settings,
                    HorizontalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Disabled,
                    VerticalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Auto,
                },
                Background = PanelBrush,
                BorderBrush = LineBrush,
                BorderThickness = new Avalonia.Thickness(0, 0, 1, 0),
            }, 0, 0, 1, 1);
            contentGrid.Add(new Avalonia.Controls.Border
            {
                Child = preview,
                Padding = new Avalonia.Thickness(14),
            }, 0, 1, 1, 1);

            var rootGrid = new Avalonia.Controls.Grid();
            rootGrid.RowDefinitions.Add(new Avalonia.Controls.RowDefinition(new Avalonia.Controls.GridLength(1, Avalonia.Controls.GridUnitType.Star)));
            rootGrid.RowDefinitions.Add(new Avalonia.Controls.RowDefinition(Avalonia.Controls.GridLength.Auto));
            rootGrid.Add(dialogGrid, 0, 0, 1, 1);
            rootGrid.Add(buttonBar, 1, 0, 1, 1);
            return rootGrid;
        }

        internal static Avalonia.Controls.Border MakePreviewFrame(Avalonia.Controls.Control content, Avalonia.Media.IBrush background)
        {
            // ClipToBounds keeps the child from painting outside the 8-pixel rounded corners.
            return new Avalonia.Controls.Border
            {
                Child = content,
                Background = background,
                BorderBrush = FieldBorderBrush,
                BorderThickness = new Avalonia.Thickness(1),
                CornerRadius = new Avalonia.CornerRadius(8),
                ClipToBounds = true,
            };
        }

        internal static Avalonia.Controls.Border MakeSliderSection(string title, Avalonia.Controls.Slider slider, string valueProperty, Avalonia.Controls.Control below = null, bool first = false)
        {
            // The slider's accessible name comes from the section title. The value TextBlock binds
            // to valueProperty on whatever DataContext it inherits.
            Avalonia.Automation.AutomationProperties.SetName(slider, title);
            var value = new Avalonia.Controls.TextBlock
            {
                FontSize = ScaledFont(12),
                Foreground = DimTextBrush,
                VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center,
                [!Avalonia.Controls.TextBlock.TextProperty] = new Avalonia.Data.Binding(valueProperty),
            };

            Avalonia.Controls.Control content = slider;
            // When a below control is given, it is stacked under the slider with 4 spacing, and
            // the stack becomes the section content.
            if (below != null)
            {
                var stack = new Avalonia.Controls.StackPanel { Spacing = 4 };
                stack.Children.Add(slider);
                stack.Children.Add(below);
                content = stack;
            }

            return MakeEditorSection(title, content, value, first);
        }

        internal static Avalonia.Controls.Grid MakeRow(string label, Avalonia.Controls.Control content, double labelWidth)
        {
            // Trailing colons and spaces are stripped, so "Duration: " becomes "Duration".
            label = label.TrimEnd(':', ' ');
            // An existing accessible name is never overwritten, and Panels are skipped so a
            // container does not take a label meant for its child control.
            if (string.IsNullOrEmpty(Avalonia.Automation.AutomationProperties.GetName(content)) && content is not Avalonia.Controls.Panel)
            {
                Avalonia.Automation.AutomationProperties.SetName(content, label);
            }
            return MakeLabeledRow(label, content, labelWidth);
        }

        internal static Avalonia.Styling.Style CreateContentPresenterStyle(Func<Avalonia.Styling.Selector, Avalonia.Styling.Selector> toggle, params (Avalonia.AvaloniaProperty, object)[] setters)
        {
            // The selector walks from the caller's ToggleButton selector into its template, then
            // to the ContentPresenter named PART_ContentPresenter.
            var style = new Avalonia.Styling.Style(x => toggle(x).Template().OfType<Avalonia.Controls.Presenters.ContentPresenter>().Name("PART_ContentPresenter"));
            // Each (property, value) pair becomes one setter, added in the order given. An empty
            // setters array yields a style with no setters.
            foreach (var (property, value) in setters)
            {
                style.Setters.Add(new Avalonia.Styling.Setter(property, value));
            }

            return style;
        }
    }
}
