/*
 * Defines a fixed set of WPF resource keys for theme colors and brushes. Each key is a
 * ComponentResourceKey built from the SystemColors type in this namespace and a string id. The
 * keys hold no values themselves: XAML styles and code pass them to StaticResource,
 * DynamicResource or FindResource, and a lookup succeeds only when some resource dictionary has
 * registered a Color or Brush under an equal key. Most entries come in pairs, a Color key and a
 * Brush key with the same stem. All fields are static readonly and are created once when the type
 * is initialized, so every caller shares the same key instances.
 */
using System.Windows;

namespace IXVELIO.WPF.XAMLResources
{
    /// <summary>
    /// Inside this namespace the name SystemColors means this class, not
    /// System.Windows.SystemColors. C# resolves types declared in the enclosing namespace before
    /// types brought in by a using directive, so every typeof(SystemColors) in these files points
    /// at this class and its assembly.
    /// </summary>
    public static class SystemColors
    {
        /// <summary>
        /// ComponentResourceKey equality compares the type and the id string, not the object
        /// reference. A XAML key written out with TypeInTargetAssembly set to this class and
        /// ResourceId set to this id therefore matches the field without going through x:Static.
        /// Changing an id string breaks any markup that spells that id out, even if the field name
        /// stays the same.
        /// </summary>
        public static readonly ComponentResourceKey ControlText_1_ColorKey = new ComponentResourceKey(typeof(SystemColors), "ControlText_1_ColorKey");
        /// <summary>
        /// The Brush key is a separate key from the Color key above. A dictionary has to register
        /// an entry under each one, and a style that asks for the brush never receives the color
        /// entry in its place.
        /// </summary>
        public static readonly ComponentResourceKey ControlText_1_BrushKey = new ComponentResourceKey(typeof(SystemColors), "ControlText_1_BrushKey");
        /// <summary>
        /// Field header text gets its own pair, separate from ControlText_1. A theme can give
        /// headers a different color without touching the general text keys.
        /// </summary>
        public static readonly ComponentResourceKey ControlText_FieldHeader_ColorKey = new ComponentResourceKey(typeof(SystemColors), "ControlText_FieldHeader_ColorKey");
        public static readonly ComponentResourceKey ControlText_FieldHeader_BrushKey = new ComponentResourceKey(typeof(SystemColors), "ControlText_FieldHeader_BrushKey");
        /// <summary>
        /// Color and brush keys for the arrow drawn in tree view items. The arrow's shape is a
        /// separate key, TreeViewArrowGeometry, in SystemResources.
        /// </summary>
        public static readonly ComponentResourceKey TreeViewArrowColorKey = new ComponentResourceKey(typeof(SystemColors), "TreeViewArrowColorKey");
        public static readonly ComponentResourceKey TreeViewArrowBrushKey = new ComponentResourceKey(typeof(SystemColors), "TreeViewArrowBrushKey");
        /// <summary>
        /// Background pair for a navigation tree view. It is separate from Window_1, so that tree
        /// can be themed apart from ordinary window content.
        /// </summary>
        public static readonly ComponentResourceKey NavigationTreeViewBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "NavigationTreeViewBackgroundColorKey");
        public static readonly ComponentResourceKey NavigationTreeViewBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "NavigationTreeViewBackgroundBrushKey");
        /// <summary>
        /// Popup border, shadow and background keys form one group. The shadow pair is distinct
        /// from the border pair, so the two can carry different values, such as a translucent
        /// shadow color.
        /// </summary>
        public static readonly ComponentResourceKey PopupBorderColorKey = new ComponentResourceKey(typeof(SystemColors), "PopupBorderColorKey");
        public static readonly ComponentResourceKey PopupBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "PopupBorderBrushKey");
        public static readonly ComponentResourceKey PopupShadowColorKey = new ComponentResourceKey(typeof(SystemColors), "PopupShadowColorKey");
        public static readonly ComponentResourceKey PopupShadowBrushKey = new ComponentResourceKey(typeof(SystemColors), "PopupShadowBrushKey");
        /// <summary>
        /// Unlike its neighbours, this entry has only a brush key. This class offers no Color key
        /// under which a popup background color could be looked up.
        /// </summary>
        public static readonly ComponentResourceKey PopupBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "PopupBackgroundBrushKey");
        /// <summary>
        /// Error text color and brush. They are separate from ControlText_1, so a theme can change
        /// ordinary text without changing how errors stand out.
        /// </summary>
        public static readonly ComponentResourceKey ErrorTextColorKey = new ComponentResourceKey(typeof(SystemColors), "ErrorTextColorKey");
        public static readonly ComponentResourceKey ErrorTextBrushKey = new ComponentResourceKey(typeof(SystemColors), "ErrorTextBrushKey");
        /// <summary>
        /// Lighter highlight pair. It is a distinct id, so it has no connection to the platform's
        /// own highlight keys unless a dictionary entry is built from them.
        /// </summary>
        public static readonly ComponentResourceKey HighlightLighterColorKey = new ComponentResourceKey(typeof(SystemColors), "HighlightLighterColorKey");
        public static readonly ComponentResourceKey HighlightLighterBrushKey = new ComponentResourceKey(typeof(SystemColors), "HighlightLighterBrushKey");
        /// <summary>
        /// Looking these keys up with DynamicResource re-resolves the value whenever the matching
        /// dictionary entry is replaced, for example when a theme dictionary is swapped. A
        /// StaticResource lookup resolves once and keeps the first value it found.
        /// </summary>
        public static readonly ComponentResourceKey Window_1_ColorKey = new ComponentResourceKey(typeof(SystemColors), "Window_1_ColorKey");
        public static readonly ComponentResourceKey Window_1_BrushKey = new ComponentResourceKey(typeof(SystemColors), "Window_1_BrushKey");
        /// <summary>
        /// The _1 and _2 suffixes are part of the id, so these are two unrelated keys. A resource
        /// registered under one does not satisfy a lookup for the other.
        /// </summary>
        public static readonly ComponentResourceKey ControlHeaderText_1_ColorKey = new ComponentResourceKey(typeof(SystemColors), "ControlHeaderText_1_ColorKey");
        public static readonly ComponentResourceKey ControlHeaderText_1_BrushKey = new ComponentResourceKey(typeof(SystemColors), "ControlHeaderText_1_BrushKey");
        public static readonly ComponentResourceKey ControlHeaderText_2_ColorKey = new ComponentResourceKey(typeof(SystemColors), "ControlHeaderText_2_ColorKey");
        public static readonly ComponentResourceKey ControlHeaderText_2_BrushKey = new ComponentResourceKey(typeof(SystemColors), "ControlHeaderText_2_BrushKey");
        /// <summary>
        /// The window frame is split into outermost, outer and inner border keys plus a header
        /// background. A style can then layer several borders, each with its own resource.
        /// </summary>
        public static readonly ComponentResourceKey WindowOuterMostBorderColorKey = new ComponentResourceKey(typeof(SystemColors), "WindowOuterMostBorderColorKey");
        public static readonly ComponentResourceKey WindowOuterMostBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "WindowOuterMostBorderBrushKey");
        public static readonly ComponentResourceKey WindowOuterBorderColorKey = new ComponentResourceKey(typeof(SystemColors), "WindowOuterBorderColorKey");
        public static readonly ComponentResourceKey WindowOuterBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "WindowOuterBorderBrushKey");
        public static readonly ComponentResourceKey WindowInnerBorderColorKey = new ComponentResourceKey(typeof(SystemColors), "WindowInnerBorderColorKey");
        public static readonly ComponentResourceKey WindowInnerBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "WindowInnerBorderBrushKey");
        public static readonly ComponentResourceKey WindowHeaderBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "WindowHeaderBackgroundColorKey");
        public static readonly ComponentResourceKey WindowHeaderBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "WindowHeaderBackgroundBrushKey");
        /// <summary>
        /// Content border pair. It closes the active-window group that the Inactive keys below
        /// mirror one for one.
        /// </summary>
        public static readonly ComponentResourceKey ContentBorderColorKey = new ComponentResourceKey(typeof(SystemColors), "ContentBorderColorKey");
        public static readonly ComponentResourceKey ContentBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "ContentBorderBrushKey");
        /// <summary>
        /// Outer border, inner border, header background and content border each have an Inactive
        /// counterpart under its own id. This class holds no state that chooses between the active
        /// and inactive sets; whatever references a key decides which one is used.
        /// </summary>
        public static readonly ComponentResourceKey InactiveWindowOuterBorderColorKey = new ComponentResourceKey(typeof(SystemColors), "InactiveWindowOuterBorderColorKey");
        public static readonly ComponentResourceKey InactiveWindowOuterBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "InactiveWindowOuterBorderBrushKey");
        public static readonly ComponentResourceKey InactiveWindowInnerBorderColorKey = new ComponentResourceKey(typeof(SystemColors), "InactiveWindowInnerBorderColorKey");
        public static readonly ComponentResourceKey InactiveWindowInnerBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "InactiveWindowInnerBorderBrushKey");
        public static readonly ComponentResourceKey InactiveWindowHeaderBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "InactiveWindowHeaderBackgroundColorKey");
        public static readonly ComponentResourceKey InactiveWindowHeaderBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "InactiveWindowHeaderBackgroundBrushKey");
        public static readonly ComponentResourceKey InactiveContentBorderColorKey = new ComponentResourceKey(typeof(SystemColors), "InactiveContentBorderColorKey");
        public static readonly ComponentResourceKey InactiveContentBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "InactiveContentBorderBrushKey");
        /// <summary>
        /// Selection highlight used when the owning control is not focused. It is a separate key
        /// from HighlightLighter, so the two states can be told apart.
        /// </summary>
        public static readonly ComponentResourceKey InactiveSelectionHighlightColorKey = new ComponentResourceKey(typeof(SystemColors), "InactiveSelectionHighlightColorKey");
        public static readonly ComponentResourceKey InactiveSelectionHighlightBrushKey = new ComponentResourceKey(typeof(SystemColors), "InactiveSelectionHighlightBrushKey");
        /// <summary>
        /// Background for an item under the mouse pointer. Being a distinct key from the selection
        /// keys lets hover and selection look different.
        /// </summary>
        public static readonly ComponentResourceKey MouseOverItemHighlightColorKey = new ComponentResourceKey(typeof(SystemColors), "MouseOverItemHighlightColorKey");
        public static readonly ComponentResourceKey MouseOverItemHighlightBrushKey = new ComponentResourceKey(typeof(SystemColors), "MouseOverItemHighlightBrushKey");
        /// <summary>
        /// Darker variant of the window header background. It is not derived from
        /// WindowHeaderBackground; a dictionary must define it as its own entry.
        /// </summary>
        public static readonly ComponentResourceKey WindowHeaderBackgroundDarkColorKey = new ComponentResourceKey(typeof(SystemColors), "WindowHeaderBackgroundDarkColorKey");
        public static readonly ComponentResourceKey WindowHeaderBackgroundDarkBrushKey = new ComponentResourceKey(typeof(SystemColors), "WindowHeaderBackgroundDarkBrushKey");
        /// <summary>
        /// The scroll bar track, the thumb, and the thumb while highlighted each have their own
        /// pair. The arrow shapes come from the ScrollBar*ArrowGeometry keys in SystemResources.
        /// </summary>
        public static readonly ComponentResourceKey ScrollBarBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "ScrollBarBackgroundColorKey");
        public static readonly ComponentResourceKey ScrollBarBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "ScrollBarBackgroundBrushKey");
        public static readonly ComponentResourceKey ScrollBarThumbBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "ScrollBarThumbBackgroundColorKey");
        public static readonly ComponentResourceKey ScrollBarThumbBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "ScrollBarThumbBackgroundBrushKey");
        public static readonly ComponentResourceKey ScrollBarThumbHighlightBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "ScrollBarThumbHighlightBackgroundColorKey");
        public static readonly ComponentResourceKey ScrollBarThumbHighlightBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "ScrollBarThumbHighlightBackgroundBrushKey");
        /// <summary>
        /// Group box border keys come in a normal form and a form for dark backgrounds. Whichever
        /// style draws the group box picks between them; nothing here switches them automatically.
        /// </summary>
        public static readonly ComponentResourceKey GroupBoxBorderColorKey = new ComponentResourceKey(typeof(SystemColors), "GroupBoxBorderColorKey");
        public static readonly ComponentResourceKey GroupBoxBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "GroupBoxBorderBrushKey");
        public static readonly ComponentResourceKey GroupBoxBorderInDarkBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "GroupBoxBorderInDarkBackgroundColorKey");
        public static readonly ComponentResourceKey GroupBoxBorderInDarkBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "GroupBoxBorderInDarkBackgroundBrushKey");
        /// <summary>
        /// Group box header text pair. It is separate from the ControlHeaderText keys, so group box
        /// captions can be themed on their own.
        /// </summary>
        public static readonly ComponentResourceKey GroupBoxHeaderColorKey = new ComponentResourceKey(typeof(SystemColors), "GroupBoxHeaderColorKey");
        public static readonly ComponentResourceKey GroupBoxHeaderBrushKey = new ComponentResourceKey(typeof(SystemColors), "GroupBoxHeaderBrushKey");
        /// <summary>
        /// Shared control keys: a wrapping border, normal and lighter backgrounds, and a normal
        /// border. Disabled-state variants follow under separate ids.
        /// </summary>
        public static readonly ComponentResourceKey ControlWrapBorderColorKey = new ComponentResourceKey(typeof(SystemColors), "ControlWrapBorderColorKey");
        public static readonly ComponentResourceKey ControlWrapBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "ControlWrapBorderBrushKey");
        public static readonly ComponentResourceKey ControlNormalBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "ControlNormalBackgroundColorKey");
        public static readonly ComponentResourceKey ControlNormalBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "ControlNormalBackgroundBrushKey");
        public static readonly ComponentResourceKey ControlLighterBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "ControlLighterBackgroundColorKey");
        public static readonly ComponentResourceKey ControlLighterBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "ControlLighterBackgroundBrushKey");
        public static readonly ComponentResourceKey ControlNormalBorderColorKey = new ComponentResourceKey(typeof(SystemColors), "ControlNormalBorderColorKey");
        public static readonly ComponentResourceKey ControlNormalBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "ControlNormalBorderBrushKey");
        /// <summary>
        /// Disabled background and border pairs for controls in general. Controls that have their
        /// own disable keys further down, such as text boxes, check boxes, radio buttons and
        /// buttons, are keyed separately and do not fall back to these.
        /// </summary>
        public static readonly ComponentResourceKey ControlDisableBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "ControlDisableBackgroundColorKey");
        public static readonly ComponentResourceKey ControlDisableBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "ControlDisableBackgroundBrushKey");
        public static readonly ComponentResourceKey ControlDisableBorderColorKey = new ComponentResourceKey(typeof(SystemColors), "ControlDisableBorderColorKey");
        public static readonly ComponentResourceKey ControlDisableBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "ControlDisableBorderBrushKey");
        /// <summary>
        /// Mouse-over backgrounds for buttons, with a second pair for a checked button under the
        /// mouse. A toggle-style button can then show a different hover color in its checked state.
        /// </summary>
        public static readonly ComponentResourceKey ButtonMouseOverBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "ButtonMouseOverBackgroundColorKey");
        public static readonly ComponentResourceKey ButtonMouseOverBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "ButtonMouseOverBackgroundBrushKey");
        public static readonly ComponentResourceKey ButtonIsCheckedMouseOverBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "ButtonIsCheckedMouseOverBackgroundColorKey");
        public static readonly ComponentResourceKey ButtonIsCheckedMouseOverBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "ButtonIsCheckedMouseOverBackgroundBrushKey");
        /// <summary>
        /// Tool bar keys cover the bar background, separators, the horizontal toggle button, the
        /// gripper, and button hover. The tray background further down is a separate pair.
        /// </summary>
        public static readonly ComponentResourceKey ToolBarBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "ToolBarBackgroundColorKey");
        public static readonly ComponentResourceKey ToolBarBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "ToolBarBackgroundBrushKey");
        public static readonly ComponentResourceKey ToolBarSeparatorBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "ToolBarSeparatorBackgroundColorKey");
        public static readonly ComponentResourceKey ToolBarSeparatorBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "ToolBarSeparatorBackgroundBrushKey");
        public static readonly ComponentResourceKey ToolBarToggleButtonHorizontalBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "ToolBarToggleButtonHorizontalBackgroundColorKey");
        public static readonly ComponentResourceKey ToolBarToggleButtonHorizontalBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "ToolBarToggleButtonHorizontalBackgroundBrushKey");
        public static readonly ComponentResourceKey ToolBarGripperColorKey = new ComponentResourceKey(typeof(SystemColors), "ToolBarGripperColorKey");
        public static readonly ComponentResourceKey ToolBarGripperBrushKey = new ComponentResourceKey(typeof(SystemColors), "ToolBarGripperBrushKey");
        public static readonly ComponentResourceKey ToolBarButtonMouseOverBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "ToolBarButtonMouseOverBackgroundColorKey");
        public static readonly ComponentResourceKey ToolBarButtonMouseOverBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "ToolBarButtonMouseOverBackgroundBrushKey");
        /// <summary>
        /// The checked border has only a brush key, while the mouse-over border below has both a
        /// color and a brush key.
        /// </summary>
        public static readonly ComponentResourceKey ToolBarButtonCheckedBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "ToolBarButtonCheckedBorderBrushKey");
        public static readonly ComponentResourceKey ToolBarButtonMouseOverBorderColorKey = new ComponentResourceKey(typeof(SystemColors), "ToolBarButtonMouseOverBorderColorKey");
        public static readonly ComponentResourceKey ToolBarButtonMouseOverBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "ToolBarButtonMouseOverBorderBrushKey");
        /// <summary>
        /// Tray background pair for the area that hosts tool bars. It is kept apart from
        /// ToolBarBackground, so the tray and the bars can differ.
        /// </summary>
        public static readonly ComponentResourceKey ToolBarTrayBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "ToolBarTrayBackgroundColorKey");
        public static readonly ComponentResourceKey ToolBarTrayBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "ToolBarTrayBackgroundBrushKey");
        /// <summary>
        /// Bottom border under a header region, followed by a background for a drop preview
        /// overlay. Both are full color and brush pairs.
        /// </summary>
        public static readonly ComponentResourceKey HeaderBottomBorderColorKey = new ComponentResourceKey(typeof(SystemColors), "HeaderBottomBorderColorKey");
        public static readonly ComponentResourceKey HeaderBottomBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "HeaderBottomBorderBrushKey");
        public static readonly ComponentResourceKey DropPreviewOverlayBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "DropPreviewOverlayBackgroundColorKey");
        public static readonly ComponentResourceKey DropPreviewOverlayBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "DropPreviewOverlayBackgroundBrushKey");
        /// <summary>
        /// From here through GridSplitterBackgroundBrushKey, every key is brush-only. A style that
        /// needs a Color value for these parts finds no key for it in this class.
        /// </summary>
        public static readonly ComponentResourceKey TextBoxBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "TextBoxBorderBrushKey");
        public static readonly ComponentResourceKey TextBoxBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "TextBoxBackgroundBrushKey");
        public static readonly ComponentResourceKey TextBoxDisableBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "TextBoxDisableBackgroundBrushKey");
        public static readonly ComponentResourceKey TextBoxBorderDisableBrushKey = new ComponentResourceKey(typeof(SystemColors), "TextBoxBorderDisableBrushKey");
        /// <summary>
        /// Buttons have normal and inner border keys, plus background keys for the normal, hover
        /// and disabled states. Each state is a distinct id.
        /// </summary>
        public static readonly ComponentResourceKey ButtonNormalBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "ButtonNormalBorderBrushKey");
        /// <summary>
        /// The id string is exactly the field name as spelled here. Markup that names this resource
        /// by string has to use the same spelling to get an equal key.
        /// </summary>
        public static readonly ComponentResourceKey ButtonInnerBorderBruskKey = new ComponentResourceKey(typeof(SystemColors), "ButtonInnerBorderBruskKey");
        public static readonly ComponentResourceKey ButtonNormalBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "ButtonNormalBackgroundBrushKey");
        public static readonly ComponentResourceKey ButtonHoverBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "ButtonHoverBackgroundBrushKey");
        public static readonly ComponentResourceKey ButtonDisableBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "ButtonDisableBackgroundBrushKey");
        public static readonly ComponentResourceKey ButtonDisableBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "ButtonDisableBorderBrushKey");
        public static readonly ComponentResourceKey ButtonDisableInnerBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "ButtonDisableInnerBorderBrushKey");
        /// <summary>
        /// Check box and radio button keys follow the same pattern: a background and a border, each
        /// with a disabled counterpart.
        /// </summary>
        public static readonly ComponentResourceKey CheckBoxBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "CheckBoxBackgroundBrushKey");
        public static readonly ComponentResourceKey CheckBoxBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "CheckBoxBorderBrushKey");
        public static readonly ComponentResourceKey CheckBoxDisableBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "CheckBoxDisableBackgroundBrushKey");
        public static readonly ComponentResourceKey CheckBoxDisableBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "CheckBoxDisableBorderBrushKey");
        public static readonly ComponentResourceKey RadioButtonBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "RadioButtonBackgroundBrushKey");
        public static readonly ComponentResourceKey RadioButtonBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "RadioButtonBorderBrushKey");
        public static readonly ComponentResourceKey RadioButtonDisableBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "RadioButtonDisableBackgroundBrushKey");
        public static readonly ComponentResourceKey RadioButtonDisableBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "RadioButtonDisableBorderBrushKey");
        /// <summary>
        /// Tab control border and background. Then the grid splitter background, whose drag-preview
        /// background is a separate color and brush pair.
        /// </summary>
        public static readonly ComponentResourceKey TabControlBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "TabControlBorderBrushKey");
        public static readonly ComponentResourceKey TabControlBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "TabControlBackgroundBrushKey");
        public static readonly ComponentResourceKey GridSplitterBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "GridSplitterBackgroundBrushKey");
        public static readonly ComponentResourceKey GridSplitterPreviewBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "GridSplitterPreviewBackgroundColorKey");
        public static readonly ComponentResourceKey GridSplitterPreviewBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "GridSplitterPreviewBackgroundBrushKey");
        /// <summary>
        /// Data grid header keys cover the background, hover background, separator and foreground,
        /// each as a pair. Hover is its own key, so it is not computed from the normal header
        /// background.
        /// </summary>
        public static readonly ComponentResourceKey DataGridHeaderBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "DataGridHeaderBackgroundColorKey");
        public static readonly ComponentResourceKey DataGridHeaderBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "DataGridHeaderBackgroundBrushKey");
        public static readonly ComponentResourceKey DataGridHeaderHoverBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "DataGridHeaderHoverBackgroundColorKey");
        public static readonly ComponentResourceKey DataGridHeaderHoverBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "DataGridHeaderHoverBackgroundBrushKey");
        public static readonly ComponentResourceKey DataGridHeaderSeparatorColorKey = new ComponentResourceKey(typeof(SystemColors), "DataGridHeaderSeparatorColorKey");
        public static readonly ComponentResourceKey DataGridHeaderSeparatorBrushKey = new ComponentResourceKey(typeof(SystemColors), "DataGridHeaderSeparatorBrushKey");
        public static readonly ComponentResourceKey DataGridHeaderForegroundColorKey = new ComponentResourceKey(typeof(SystemColors), "DataGridHeaderForegroundColorKey");
        public static readonly ComponentResourceKey DataGridHeaderForegroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "DataGridHeaderForegroundBrushKey");
        /// <summary>
        /// Data grid body keys: background, border, and horizontal and vertical grid lines. The two
        /// line directions are separate pairs, so they can carry different values.
        /// </summary>
        public static readonly ComponentResourceKey DataGridBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "DataGridBackgroundColorKey");
        public static readonly ComponentResourceKey DataGridBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "DataGridBackgroundBrushKey");
        public static readonly ComponentResourceKey DataGridBorderColorKey = new ComponentResourceKey(typeof(SystemColors), "DataGridBorderColorKey");
        public static readonly ComponentResourceKey DataGridBorderBrushKey = new ComponentResourceKey(typeof(SystemColors), "DataGridBorderBrushKey");
        public static readonly ComponentResourceKey DataGridHorizontalGridLinesColorKey = new ComponentResourceKey(typeof(SystemColors), "DataGridHorizontalGridLinesColorKey");
        public static readonly ComponentResourceKey DataGridHorizontalGridLinesBrushKey = new ComponentResourceKey(typeof(SystemColors), "DataGridHorizontalGridLinesBrushKey");
        public static readonly ComponentResourceKey DataGridVerticalGridLinesColorKey = new ComponentResourceKey(typeof(SystemColors), "DataGridVerticalGridLinesColorKey");
        public static readonly ComponentResourceKey DataGridVerticalGridLinesBrushKey = new ComponentResourceKey(typeof(SystemColors), "DataGridVerticalGridLinesBrushKey");
        /// <summary>
        /// Status bar background pair. It is independent of ToolBarBackground and Window_1.
        /// </summary>
        public static readonly ComponentResourceKey StatusBarBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "StatusBarBackgroundColorKey");
        public static readonly ComponentResourceKey StatusBarBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "StatusBarBackgroundBrushKey");
        /// <summary>
        /// Background and foreground pairs for tag elements. They are kept as two keys, so the text
        /// and the fill can be set apart.
        /// </summary>
        public static readonly ComponentResourceKey TagBackgroundColorKey = new ComponentResourceKey(typeof(SystemColors), "TagBackgroundColorKey");
        public static readonly ComponentResourceKey TagBackgroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "TagBackgroundBrushKey");
        public static readonly ComponentResourceKey TagForegroundColorKey = new ComponentResourceKey(typeof(SystemColors), "TagForegroundColorKey");
        public static readonly ComponentResourceKey TagForegroundBrushKey = new ComponentResourceKey(typeof(SystemColors), "TagForegroundBrushKey");
    }
}
