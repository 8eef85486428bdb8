/*
 * Builds the Avalonia controls shared by the NOcr editing views: icon toggles bound to a
 * view-model property, a bordered canvas frame, titled columns, zoom and draw-mode bars, a help
 * button and switch rows. Most helpers pass styling to EditorChrome and take their labels from
 * Se.Language. The pieces fit together: MakeCanvasFrame wraps a canvas, MakeCanvasContent puts a
 * tool strip above that frame, and the result can go into MakeFillColumn or MakeScrollingColumn.
 * No state is kept between calls, and each call returns new controls.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;
using Optris.Icons.Avalonia;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Dorvorio.SubtitleEdit.Features.Ocr.NOcr
{
    internal static class NOcrChrome
    {
        /// <summary>
        /// isCheckedProperty is a property path on source. The TwoWay mode means a click writes
        /// back to source, and a change on source updates the toggle.
        /// </summary>
        internal static ToggleButton MakeToggle(string text, string isCheckedProperty, object source, string? icon = null)
        {
            Control content = new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center };
            // With an icon, the text block moves into a horizontal stack behind the icon with 6
            // units of spacing. Without one, the bare text block is the content.
            if (icon != null)
            {
                content = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 6,
                    Children =
                    {
                        new Icon { Value = icon, FontSize = 14, VerticalAlignment = VerticalAlignment.Center },
                        content,
                    },
                };
            }

            var toggle = new ToggleButton { Content = content, VerticalAlignment = VerticalAlignment.Center };
            toggle.Bind(
                ToggleButton.IsCheckedProperty,
                new Binding(isCheckedProperty) { Source = source, Mode = BindingMode.TwoWay });
            // The "tool" class lets style selectors target these toggles.
            toggle.Classes.Add("tool");
            // The automation name always comes from text, so the toggle has an accessible name
            // even when an icon is shown.
            AutomationProperties.SetName(toggle, text);
            return toggle;
        }

        /// <summary>
        /// Top-left alignment keeps the border tight around the canvas instead of stretching it to
        /// fill the parent.
        /// </summary>
        internal static Border MakeCanvasFrame(Control canvas)
        {
            return new Border
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                BorderThickness = new Thickness(1),
                BorderBrush = EditorChrome.FieldBorderBrush,
                Child = canvas,
            };
        }

        internal static Border MakeScrollingColumn(string title, Control content, bool first = false)
        {
            // Horizontal scrolling is disabled, so content is held to the column width. The
            // vertical bar appears only when the content is taller than the column.
            var scroller = new ScrollViewer
            {
                Content = content,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            };
            return MakeFillColumn(title, scroller, null, first);
        }

        internal static Border MakeFillColumn(string title, Control content, Control? headerRight = null, bool first = false)
        {
            return EditorChrome.MakeDockedFillSection(title, content, headerRight, first);
        }

        internal static StackPanel MakeZoomBar(ICommand zoomOut, ICommand zoomIn, string zoomInfoProperty, string? isEnabledProperty = null)
        {
            var minus = EditorChrome.CreateToolButton("mdi-magnify-minus", Se.Language.Ocr.NOcrZoomOut, zoomOut);
            var plus = EditorChrome.CreateToolButton("mdi-magnify-plus", Se.Language.Ocr.NOcrZoomIn, zoomIn);

            // These bindings have no Source, so they resolve against the buttons' DataContext.
            // Both buttons use the same property, so they enable and disable together.
            if (isEnabledProperty != null)
            {
                minus.Bind(InputElement.IsEnabledProperty, new Binding(isEnabledProperty));
                plus.Bind(InputElement.IsEnabledProperty, new Binding(isEnabledProperty));
            }

            var info = EditorChrome.MakeBoundInfo(zoomInfoProperty);
            // NoWrap keeps the zoom bar on a single line.
            info.TextWrapping = TextWrapping.NoWrap;
            info.VerticalAlignment = VerticalAlignment.Center;
            info.Margin = new Thickness(6, 0, 0, 0);

            return new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 2,
                VerticalAlignment = VerticalAlignment.Center,
                Children = { minus, plus, info },
            };
        }

        internal static Button MakeDrawingTipsButton(Func<Task> showDrawingTips)
        {
            // The command is null, so the Click handler below carries the action.
            var button = EditorChrome.CreateToolButton(
                "mdi-information", Se.Language.General.Help, null);
            // The hints setting is read once, when the button is built. Changing it later doesn't
            // add or remove the tip on an existing button.
            if (Se.Settings.Appearance.ShowHints)
            {
                ToolTip.SetTip(button, Se.Language.Ocr.NOcrDrawHelp);
            }

            button.Click += delegate
            {
                showDrawingTips();
            };
            return button;
        }

        internal static DockPanel MakeCanvasContent(Control canvasFrame, params Control[] tools)
        {
            // Each tool's margin is overwritten: 18 units on the right and 4 below, so wrapped
            // rows stay apart.
            var toolBar = new WrapPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(-6, 0, 0, 8) };
            foreach (var tool in tools)
            {
                tool.Margin = new Thickness(0, 0, 18, 4);
                toolBar.Children.Add(tool);
            }
            // The toolbar is docked at the top and added first. With LastChildFill, the canvas
            // frame is added last and takes the remaining space, so reversing the order would make
            // the toolbar fill instead.
            DockPanel.SetDock(toolBar, Dock.Top);
            var content = new DockPanel { LastChildFill = true };
            content.Children.Add(toolBar);
            content.Children.Add(canvasFrame);
            return content;
        }

        internal static StackPanel MakeDrawModeBar(ToggleButton foreground, ToggleButton background)
        {
            return new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 6,
                VerticalAlignment = VerticalAlignment.Center,
                Children =
                {
                    EditorChrome.MakeDimLabel(Se.Language.Ocr.DrawMode, new Thickness(0, 0, 2, 0)),
                    foreground,
                    background,
                },
            };
        }

        /// <summary>
        /// Returns the switch for the caller's own use and the row for layout.
        /// </summary>
        internal static (ToggleSwitch Switch, Grid Row) MakeSwitchRow(string property, string text)
        {
            var toggle = EditorChrome.MakeSwitch(property, text);
            return (toggle, EditorChrome.MakeSwitchRow(toggle, text));
        }
    }
}
