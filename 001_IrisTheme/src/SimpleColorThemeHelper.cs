/*
 * Builds a whole application color theme from five base colors and installs it in the WPF
 * application resources. SetColor reads the caller's SimpleColors, derives about two dozen shades
 * by calling Lerp on a base color with Black, White, Gray or a fixed dark gray and a factor, and
 * writes the results under WPF and custom resource keys. Several keys share one derived shade.
 * Writing to Application.Current.Resources changes state for the whole application, and the final
 * BrushesWithReferencedColors call runs only after every key has been written.
 */
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.XAMLResources;
using System.Windows;
using System.Windows.Media;
using SystemColors = IXVELIO.WPF.XAMLResources.SystemColors;

namespace IrisTheme
{
    public class SimpleColorThemeHelper
    {
        /// <summary>
        /// Holds the five base colors that SetColor reads. Every other color it writes is either
        /// one of these or is derived from them, apart from black, transparent and the fixed dark
        /// gray blend.
        /// </summary>
        public class SimpleColors
        {
            /// <summary>
            /// Base foreground. SetColor stores it under the control and window text keys, and
            /// blends it toward black for the caption, disabled, field-header and level-1 text
            /// shades.
            /// </summary>
            public Color TextColor;
            /// <summary>
            /// Selection and accent color. It is used as is for the highlight, header, group box
            /// header, data grid header and track bar keys, and it is blended for the hover and
            /// inactive-selection shades.
            /// </summary>
            public Color HighlightColor;
            public Color HighlightTextColor;
            /// <summary>
            /// Base surface color. Most border, scroll bar, grid, status bar and panel shades come
            /// from blending it with black, white or gray.
            /// </summary>
            public Color DefaultBackgroundColor;
            /// <summary>
            /// Passed through unchanged to ErrorTextColorKey and never blended.
            /// </summary>
            public Color ErrorTextColor;
        }

        /// <summary>
        /// Each call overwrites the keys of the previous call, so calling it again switches the
        /// theme. It needs a running Application, because Application.Current is dereferenced
        /// directly and is null without one.
        /// </summary>
        public static void SetColor(SimpleColors colors)
        {
            // Copies the fields into locals. Color is a struct, so nothing done here can change
            // the caller's SimpleColors.
            Color textColor = colors.TextColor;
            Color highlightColor = colors.HighlightColor;
            Color highlightTextColor = colors.HighlightTextColor;
            Color defaultBackgroundColor = colors.DefaultBackgroundColor;
            Color errorTextColor = colors.ErrorTextColor;
            // Each derived shade calls Lerp on a base color with a target color and a factor. For
            // example, 0.35f toward Black for inactive captions and 0.5f for disabled text give
            // two different dimmed versions of the same text color.
            Color inactiveCaptionTextColor = textColor.Lerp(Colors.Black, 0.35f);
            Color controlDisableForegroundColor = textColor.Lerp(Colors.Black, 0.5f);
            Color controlDarkColor = defaultBackgroundColor.Lerp(Colors.White, 0.1f);
            Color controlDarkDarkColor = defaultBackgroundColor.Lerp(Colors.Black, 0.25f);
            Color windowHeaderBackgroundDarkColor = defaultBackgroundColor.Lerp(Colors.Black, 0.45f);
            Color controlText_1_foregroundColor = textColor.Lerp(Colors.Black, 0.3f);
            Color controlText_2_foregroundColor = textColor.Lerp(Colors.Black, 0.16f);
            Color controlHeaderText_2_foregroundColor = highlightColor.Lerp(Colors.White, 0.05f);
            Color windowOuterMostBorderColor = defaultBackgroundColor.Lerp(Colors.Black, 0.95f);
            // "#ff444444" parses as opaque gray with each RGB channel at 0x44 (68). A factor of
            // 0.7 for inactive selection and 0.85 for mouse-over gives two different mixes of the
            // highlight with that gray.
            Color inactiveSelectionHighlightColor = highlightColor.Lerp((Color)ColorConverter.ConvertFromString("#ff444444"), 0.7f);
            Color mouseOverItemHighlightColor = highlightColor.Lerp((Color)ColorConverter.ConvertFromString("#ff444444"), 0.85f);
            Color scrollBarBackgroundColor = defaultBackgroundColor.Lerp(Colors.Black, 0.2f);
            Color scrollBarThumbHighlightBackgroundColor = defaultBackgroundColor.Lerp(Colors.White, 0.2f);
            Color controlWrapBorderColor = defaultBackgroundColor.Lerp(Colors.Black, 0.3f);
            Color controlNormalBorderColor = defaultBackgroundColor.Lerp(Colors.Black, 0.4f);
            Color controlDisableBackgroundColor = defaultBackgroundColor.Lerp(Colors.Gray, 0.1f);
            // This shade is derived from controlNormalBorderColor rather than directly from the
            // background, so it changes whenever the normal border factor changes.
            Color controlDisableBorderColor = controlNormalBorderColor.Lerp(Colors.Gray, 0.08f);
            // Pure black with alpha 113 of 255, which is about 44 percent opaque. It does not
            // depend on any input color.
            Color popupShadowColor = Color.FromArgb(113, 0, 0, 0);
            Color dataGridVerticalGridLinesColor = defaultBackgroundColor.Lerp(Colors.Black, 0.4f);
            Color statusBarBackgroundColor = defaultBackgroundColor.Lerp(Colors.Black, 0.45f);
            Color dropPreviewOverlayBackgroundColor = defaultBackgroundColor.Lerp(Colors.Black, 0.35f);
            Color treeViewArrowColor = defaultBackgroundColor.Lerp(Colors.Black, 0.8f);
            // Alpha 80 of 255 makes this shade about 31 percent opaque, whatever alpha Lerp
            // produced. Because Color is a struct, only this local is changed. The value is stored
            // under GridSplitterPreviewBackgroundColorKey.
            treeViewArrowColor.A = 80;
            Color rkCCTextBlockValueHintForegroundBrushKey = highlightColor.Lerp(Colors.Black, 0.3f);
            // Tags reuse the normal border color and the disabled text color, so they follow any
            // change to those two factors.
            Color tagBackgroundColor = controlNormalBorderColor;
            Color tagForegroundColor = controlDisableForegroundColor;
            // The fully qualified WPF SystemColors keys are needed because the SystemColors alias
            // points to the IXVELIO class. Putting the platform system color keys in application
            // resources makes lookups of those keys within the app find these values before the
            // operating system colors.
            Application.Current.Resources[System.Windows.SystemColors.ControlTextColorKey] = textColor;
            Application.Current.Resources[System.Windows.SystemColors.WindowTextColorKey] = textColor;
            Application.Current.Resources[System.Windows.SystemColors.HighlightColorKey] = highlightColor;
            Application.Current.Resources[System.Windows.SystemColors.HighlightTextColorKey] = highlightTextColor;
            Application.Current.Resources[System.Windows.SystemColors.WindowColorKey] = defaultBackgroundColor;
            Application.Current.Resources[System.Windows.SystemColors.ControlColorKey] = defaultBackgroundColor;
            Application.Current.Resources[System.Windows.SystemColors.InactiveCaptionTextColorKey] = inactiveCaptionTextColor;
            Application.Current.Resources[System.Windows.SystemColors.GrayTextColorKey] = controlDisableForegroundColor;
            Application.Current.Resources[System.Windows.SystemColors.ControlDarkColorKey] = controlDarkColor;
            Application.Current.Resources[System.Windows.SystemColors.ControlDarkDarkColorKey] = controlDarkDarkColor;
            // From here on, the keys come from the aliased IXVELIO SystemColors class. Many of
            // them share a value: controlDarkDarkColor alone backs more than a dozen keys,
            // including the navigation tree view, inactive window, toolbar, popup border and data
            // grid background keys.
            Application.Current.Resources[SystemColors.ControlText_1_ColorKey] = controlText_1_foregroundColor;
            Application.Current.Resources[SystemColors.ControlText_FieldHeader_ColorKey] = controlText_2_foregroundColor;
            Application.Current.Resources[SystemColors.NavigationTreeViewBackgroundColorKey] = controlDarkDarkColor;
            Application.Current.Resources[SystemColors.ErrorTextColorKey] = errorTextColor;
            // This value is computed inline and not kept in a local. It uses the same blend as
            // controlHeaderText_2_foregroundColor (highlight toward white by 0.05).
            Application.Current.Resources[SystemColors.HighlightLighterColorKey] = highlightColor.Lerp(Colors.White, 0.05f);
            Application.Current.Resources[SystemColors.Window_1_ColorKey] = controlDarkDarkColor;
            Application.Current.Resources[SystemColors.ControlHeaderText_1_ColorKey] = highlightColor;
            Application.Current.Resources[SystemColors.ControlHeaderText_2_ColorKey] = controlHeaderText_2_foregroundColor;
            Application.Current.Resources[SystemColors.WindowOuterMostBorderColorKey] = windowOuterMostBorderColor;
            Application.Current.Resources[SystemColors.WindowOuterBorderColorKey] = controlDarkColor;
            Application.Current.Resources[SystemColors.WindowInnerBorderColorKey] = controlDarkColor;
            Application.Current.Resources[SystemColors.WindowHeaderBackgroundColorKey] = controlDarkColor;
            Application.Current.Resources[SystemColors.ContentBorderColorKey] = controlDarkDarkColor;
            Application.Current.Resources[SystemColors.InactiveWindowOuterBorderColorKey] = controlDarkDarkColor;
            Application.Current.Resources[SystemColors.InactiveWindowInnerBorderColorKey] = controlDarkDarkColor;
            Application.Current.Resources[SystemColors.InactiveWindowHeaderBackgroundColorKey] = controlDarkDarkColor;
            Application.Current.Resources[SystemColors.InactiveContentBorderColorKey] = windowHeaderBackgroundDarkColor;
            Application.Current.Resources[SystemColors.InactiveSelectionHighlightColorKey] = inactiveSelectionHighlightColor;
            // The dark window header key receives the scroll bar background shade, not
            // windowHeaderBackgroundDarkColor. That local is used only for
            // InactiveContentBorderColorKey.
            Application.Current.Resources[SystemColors.WindowHeaderBackgroundDarkColorKey] = scrollBarBackgroundColor;
            Application.Current.Resources[SystemColors.MouseOverItemHighlightColorKey] = mouseOverItemHighlightColor;
            Application.Current.Resources[SystemColors.ScrollBarBackgroundColorKey] = scrollBarBackgroundColor;
            Application.Current.Resources[SystemColors.ScrollBarThumbBackgroundColorKey] = controlDarkColor;
            Application.Current.Resources[SystemColors.ScrollBarThumbHighlightBackgroundColorKey] = scrollBarThumbHighlightBackgroundColor;
            Application.Current.Resources[SystemColors.GroupBoxBorderColorKey] = controlWrapBorderColor;
            // Fixed transparent, independent of the inputs.
            Application.Current.Resources[SystemColors.GroupBoxBorderInDarkBackgroundColorKey] = Colors.Transparent;
            Application.Current.Resources[SystemColors.GroupBoxHeaderColorKey] = highlightColor;
            Application.Current.Resources[SystemColors.ControlWrapBorderColorKey] = controlWrapBorderColor;
            Application.Current.Resources[SystemColors.ControlNormalBackgroundColorKey] = controlDarkDarkColor;
            Application.Current.Resources[SystemColors.ControlNormalBorderColorKey] = controlNormalBorderColor;
            Application.Current.Resources[SystemColors.ControlDisableBackgroundColorKey] = controlDisableBackgroundColor;
            Application.Current.Resources[SystemColors.ControlDisableBorderColorKey] = controlDisableBorderColor;
            Application.Current.Resources[SystemColors.ButtonMouseOverBackgroundColorKey] = controlNormalBorderColor;
            Application.Current.Resources[SystemColors.ButtonIsCheckedMouseOverBackgroundColorKey] = controlHeaderText_2_foregroundColor;
            Application.Current.Resources[SystemColors.PopupBorderColorKey] = controlDarkDarkColor;
            Application.Current.Resources[SystemColors.PopupShadowColorKey] = popupShadowColor;
            Application.Current.Resources[SystemColors.ToolBarBackgroundColorKey] = controlDarkDarkColor;
            Application.Current.Resources[SystemColors.ToolBarSeparatorBackgroundColorKey] = controlDarkColor;
            Application.Current.Resources[SystemColors.ToolBarGripperColorKey] = controlDarkColor;
            Application.Current.Resources[SystemColors.ToolBarButtonMouseOverBackgroundColorKey] = controlDisableBackgroundColor;
            Application.Current.Resources[SystemColors.HeaderBottomBorderColorKey] = controlDarkDarkColor;
            Application.Current.Resources[SystemColors.DropPreviewOverlayBackgroundColorKey] = controlDarkDarkColor;
            Application.Current.Resources[SystemColors.DataGridHeaderBackgroundColorKey] = controlDarkDarkColor;
            Application.Current.Resources[SystemColors.DataGridHeaderSeparatorColorKey] = dataGridVerticalGridLinesColor;
            Application.Current.Resources[SystemColors.DataGridHeaderForegroundColorKey] = highlightColor;
            Application.Current.Resources[SystemColors.DataGridBackgroundColorKey] = controlDarkDarkColor;
            Application.Current.Resources[SystemColors.DataGridBorderColorKey] = statusBarBackgroundColor;
            Application.Current.Resources[SystemColors.DataGridHorizontalGridLinesColorKey] = dropPreviewOverlayBackgroundColor;
            Application.Current.Resources[SystemColors.DataGridVerticalGridLinesColorKey] = dropPreviewOverlayBackgroundColor;
            Application.Current.Resources[SystemColors.GridSplitterPreviewBackgroundColorKey] = treeViewArrowColor;
            Application.Current.Resources[SystemColors.StatusBarBackgroundColorKey] = statusBarBackgroundColor;
            // The tree view arrow key receives the level-1 text shade, while the
            // treeViewArrowColor local was written under the grid splitter key above.
            Application.Current.Resources[SystemColors.TreeViewArrowColorKey] = controlText_1_foregroundColor;
            Application.Current.Resources[SystemColors.TagBackgroundColorKey] = tagBackgroundColor;
            Application.Current.Resources[SystemColors.TagForegroundColorKey] = tagForegroundColor;
            // Unlike the Color values above, the string-keyed entries for the RK_CC and AvalonDock
            // keys are stored as new SolidColorBrush objects, except the track bar key, which
            // stores a Color. Each call creates fresh brushes that replace the old ones.
            Application.Current.Resources["RK_CC_Icon_Button_Switch_Foreground"] = new SolidColorBrush(windowOuterMostBorderColor);
            Application.Current.Resources["RK_CC_TrackBar_Progress_BackgroundColorKey"] = highlightColor;
            Application.Current.Resources["RK_CC_TextBlock_ValueHint_ForegroundBrushKey"] = new SolidColorBrush(rkCCTextBlockValueHintForegroundBrushKey);
            Application.Current.Resources["AvalonDock_ThemeArchimedia_BaseColor1"] = new SolidColorBrush(dataGridVerticalGridLinesColor);
            Application.Current.Resources["AvalonDock_ThemeArchimedia_BaseColor2"] = new SolidColorBrush(controlText_1_foregroundColor);
            Application.Current.Resources["AvalonDock_ThemeArchimedia_BaseColor7"] = new SolidColorBrush(windowOuterMostBorderColor);
            // Called last, so it runs only after every color and brush key above has its new value
            // for this call.
            BrushesWithReferencedColors.ApplyBrushesWithReferencedColors();
        }
    }
}
