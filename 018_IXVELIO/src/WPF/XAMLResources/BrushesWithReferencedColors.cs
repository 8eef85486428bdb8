/*
 * Builds a solid brush for every listed brush key from the color that is currently stored under
 * its paired color key. The static dictionary holds the brush-to-color key pairs, and
 * ApplyBrushesWithReferencedColors walks it. For each pair it looks the color up through the
 * running application's resources and writes a frozen SolidColorBrush back into the application
 * resources under the brush key. Each brush is a fixed snapshot of its color, so a later change to
 * a color resource reaches the brushes only when the method is run again.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace IXVELIO.WPF.XAMLResources
{
	/// <summary>
	/// Has only static members, so callers use the table and the method directly on the class
	/// without creating an instance.
	/// </summary>
	public class BrushesWithReferencedColors
	{
		/// <summary>
		/// Maps each brush key to the color key whose value that brush should paint with. Several
		/// brushes may share one color key, so ButtonNormalBackgroundBrushKey,
		/// TextBoxBackgroundBrushKey and PopupBackgroundBrushKey all take the color stored under
		/// ControlNormalBackgroundColorKey. Brush keys must be unique, because a repeated key makes
		/// the collection initializer throw while the static field is being initialized.
		/// </summary>
		public static Dictionary<ComponentResourceKey, ComponentResourceKey> BrushesWithReferencedColorsDict =
			new Dictionary<ComponentResourceKey, ComponentResourceKey>
			{
				//  NOTE: Add new brushes with referenced colors here.
				{ SystemColors.HighlightLighterBrushKey, SystemColors.HighlightLighterColorKey },

				{ SystemColors.ControlText_1_BrushKey, SystemColors.ControlText_1_ColorKey },
				{ SystemColors.ControlText_FieldHeader_BrushKey, SystemColors.ControlText_FieldHeader_ColorKey },
				{ SystemColors.TreeViewArrowBrushKey, SystemColors.TreeViewArrowColorKey },
				{ SystemColors.NavigationTreeViewBackgroundBrushKey, SystemColors.NavigationTreeViewBackgroundColorKey },
				{ SystemColors.ErrorTextBrushKey, SystemColors.ErrorTextColorKey },

				{ SystemColors.Window_1_BrushKey, SystemColors.Window_1_ColorKey },
				{ SystemColors.ControlHeaderText_1_BrushKey, SystemColors.ControlHeaderText_1_ColorKey },
				{ SystemColors.ControlHeaderText_2_BrushKey, SystemColors.ControlHeaderText_2_ColorKey },
				{ SystemColors.WindowOuterMostBorderBrushKey, SystemColors.WindowOuterMostBorderColorKey },
				{ SystemColors.WindowOuterBorderBrushKey, SystemColors.WindowOuterBorderColorKey },
				{ SystemColors.WindowInnerBorderBrushKey, SystemColors.WindowInnerBorderColorKey },
				{ SystemColors.WindowHeaderBackgroundBrushKey, SystemColors.WindowHeaderBackgroundColorKey },
				{ SystemColors.ContentBorderBrushKey, SystemColors.ContentBorderColorKey },
				{ SystemColors.InactiveWindowOuterBorderBrushKey, SystemColors.InactiveWindowOuterBorderColorKey },
				{ SystemColors.InactiveWindowInnerBorderBrushKey, SystemColors.InactiveWindowInnerBorderColorKey },
				{ SystemColors.InactiveWindowHeaderBackgroundBrushKey, SystemColors.InactiveWindowHeaderBackgroundColorKey },
				{ SystemColors.InactiveContentBorderBrushKey, SystemColors.InactiveContentBorderColorKey },
				{ SystemColors.InactiveSelectionHighlightBrushKey, SystemColors.InactiveSelectionHighlightColorKey },
				{ SystemColors.MouseOverItemHighlightBrushKey, SystemColors.MouseOverItemHighlightColorKey },
				{ SystemColors.WindowHeaderBackgroundDarkBrushKey, SystemColors.WindowHeaderBackgroundDarkColorKey },

				{ SystemColors.ScrollBarBackgroundBrushKey, SystemColors.ScrollBarBackgroundColorKey },
				{ SystemColors.ScrollBarThumbBackgroundBrushKey, SystemColors.ScrollBarThumbBackgroundColorKey },
				{ SystemColors.ScrollBarThumbHighlightBackgroundBrushKey, SystemColors.ScrollBarThumbHighlightBackgroundColorKey },

				{ SystemColors.GroupBoxBorderBrushKey, SystemColors.GroupBoxBorderColorKey },
				{ SystemColors.GroupBoxBorderInDarkBackgroundBrushKey, SystemColors.GroupBoxBorderInDarkBackgroundColorKey },
				{ SystemColors.GroupBoxHeaderBrushKey, SystemColors.GroupBoxHeaderColorKey },
				{ SystemColors.ControlWrapBorderBrushKey, SystemColors.ControlWrapBorderColorKey },

				{ SystemColors.ControlNormalBackgroundBrushKey, SystemColors.ControlNormalBackgroundColorKey },
				{ SystemColors.ControlLighterBackgroundBrushKey, SystemColors.ControlLighterBackgroundColorKey },
				{ SystemColors.ControlNormalBorderBrushKey, SystemColors.ControlNormalBorderColorKey },
				{ SystemColors.ControlDisableBackgroundBrushKey, SystemColors.ControlDisableBackgroundColorKey },
				{ SystemColors.ControlDisableBorderBrushKey, SystemColors.ControlDisableBorderColorKey },

				{ SystemColors.ButtonMouseOverBackgroundBrushKey, SystemColors.ButtonMouseOverBackgroundColorKey },
				{ SystemColors.ButtonIsCheckedMouseOverBackgroundBrushKey, SystemColors.ButtonIsCheckedMouseOverBackgroundColorKey },

				{ SystemColors.PopupBorderBrushKey, SystemColors.PopupBorderColorKey },
				{ SystemColors.PopupShadowBrushKey, SystemColors.PopupShadowColorKey },
				{ SystemColors.PopupBackgroundBrushKey, SystemColors.ControlNormalBackgroundColorKey },

				{ SystemColors.ToolBarBackgroundBrushKey, SystemColors.ToolBarBackgroundColorKey },
				{ SystemColors.ToolBarSeparatorBackgroundBrushKey, SystemColors.ToolBarSeparatorBackgroundColorKey },
				{ SystemColors.ToolBarToggleButtonHorizontalBackgroundBrushKey, SystemColors.ToolBarToggleButtonHorizontalBackgroundColorKey },
				{ SystemColors.ToolBarGripperBrushKey, SystemColors.ToolBarGripperColorKey },
				{ SystemColors.ToolBarButtonMouseOverBackgroundBrushKey, SystemColors.ToolBarButtonMouseOverBackgroundColorKey },
				{ SystemColors.ToolBarButtonMouseOverBorderBrushKey, SystemColors.ToolBarButtonMouseOverBorderColorKey },
				{ SystemColors.ToolBarTrayBackgroundBrushKey, SystemColors.ToolBarTrayBackgroundColorKey },

				{ SystemColors.HeaderBottomBorderBrushKey, SystemColors.HeaderBottomBorderColorKey },

				{ SystemColors.DropPreviewOverlayBackgroundBrushKey, SystemColors.DropPreviewOverlayBackgroundColorKey },

				{ SystemColors.TextBoxBorderBrushKey, SystemColors.ControlNormalBorderColorKey },
				{ SystemColors.TextBoxBackgroundBrushKey, SystemColors.ControlNormalBackgroundColorKey },
				{ SystemColors.TextBoxDisableBackgroundBrushKey, SystemColors.ControlDisableBackgroundColorKey },
				{ SystemColors.TextBoxBorderDisableBrushKey, SystemColors.ControlDisableBorderColorKey },

				{ SystemColors.ButtonNormalBorderBrushKey, SystemColors.ControlNormalBorderColorKey },
				{ SystemColors.ButtonNormalBackgroundBrushKey, SystemColors.ControlNormalBackgroundColorKey },
				{ SystemColors.ButtonHoverBackgroundBrushKey, SystemColors.ButtonMouseOverBackgroundColorKey },
				{ SystemColors.ButtonDisableBackgroundBrushKey, SystemColors.ControlDisableBackgroundColorKey },
				{ SystemColors.ButtonDisableBorderBrushKey, SystemColors.ControlNormalBackgroundColorKey },

				{ SystemColors.CheckBoxBackgroundBrushKey, SystemColors.ControlNormalBackgroundColorKey },
				{ SystemColors.CheckBoxBorderBrushKey, SystemColors.ControlNormalBorderColorKey },
				{ SystemColors.CheckBoxDisableBackgroundBrushKey, SystemColors.ControlDisableBackgroundColorKey },
				{ SystemColors.CheckBoxDisableBorderBrushKey, SystemColors.ControlNormalBackgroundColorKey },

				{ SystemColors.RadioButtonBackgroundBrushKey, SystemColors.ControlNormalBackgroundColorKey },
				{ SystemColors.RadioButtonBorderBrushKey, SystemColors.ControlNormalBorderColorKey },
				{ SystemColors.RadioButtonDisableBackgroundBrushKey, SystemColors.ControlDisableBackgroundColorKey },
				{ SystemColors.RadioButtonDisableBorderBrushKey, SystemColors.ControlNormalBackgroundColorKey },

				{ SystemColors.TabControlBorderBrushKey, SystemColors.ControlNormalBorderColorKey },
				{ SystemColors.TabControlBackgroundBrushKey, SystemColors.ControlLighterBackgroundColorKey },

				{ SystemColors.GridSplitterBackgroundBrushKey, SystemColors.ControlNormalBackgroundColorKey },
				{ SystemColors.GridSplitterPreviewBackgroundBrushKey, SystemColors.GridSplitterPreviewBackgroundColorKey },

				{ SystemColors.DataGridHeaderBackgroundBrushKey, SystemColors.DataGridHeaderBackgroundColorKey },
				{ SystemColors.DataGridHeaderHoverBackgroundBrushKey, SystemColors.DataGridHeaderHoverBackgroundColorKey },
				{ SystemColors.DataGridHeaderSeparatorBrushKey, SystemColors.DataGridHeaderSeparatorColorKey },
				{ SystemColors.DataGridHeaderForegroundBrushKey, SystemColors.DataGridHeaderForegroundColorKey },
				{ SystemColors.DataGridBackgroundBrushKey, SystemColors.DataGridBackgroundColorKey },
				{ SystemColors.DataGridBorderBrushKey, SystemColors.DataGridBorderColorKey },
				{ SystemColors.DataGridHorizontalGridLinesBrushKey, SystemColors.DataGridHorizontalGridLinesColorKey },
				{ SystemColors.DataGridVerticalGridLinesBrushKey, SystemColors.DataGridVerticalGridLinesColorKey },

				{ SystemColors.StatusBarBackgroundBrushKey, SystemColors.StatusBarBackgroundColorKey },

				{ SystemColors.TagBackgroundBrushKey, SystemColors.TagBackgroundColorKey },
				{ SystemColors.TagForegroundBrushKey, SystemColors.TagForegroundColorKey },
			};

		/// <summary>
		/// Must run while Application.Current exists and after the color resources are loaded,
		/// since every lookup goes through the application's resource chain. Call it again after
		/// replacing color resources to rebuild the brushes from the new values.
		/// </summary>
		public static void ApplyBrushesWithReferencedColors()
		{
			// Each pass handles one brush-to-color pair and leaves the table itself unchanged.
			foreach (KeyValuePair<ComponentResourceKey, ComponentResourceKey> brush in
				BrushesWithReferencedColorsDict)
			{
				// A separate brush is made for every entry, even when entries share a color key.
				// Each brush key therefore owns its own instance.
				SolidColorBrush newBrush = new SolidColorBrush();
				// FindResource searches the application's resources and then the system resources.
				// It throws if the color key is found nowhere, so a missing color stops the method
				// with an exception rather than reaching the null check below.
				object colorFromApp = Application.Current.FindResource(brush.Value);
				// A key that is found but holds null ends the whole method, not just this entry.
				// Entries not yet visited keep whatever brush they had before.
				if (colorFromApp == null)
				{
					return;
				}
				// Unboxes the found value, so the color key must hold a Color. Any other type,
				// such as a brush stored under a color key, throws InvalidCastException here.
				newBrush.Color = (Color) colorFromApp;
				// Freezing makes the brush read-only, which lets it be shared across elements and
				// threads. It is also why a color change needs a fresh brush instead of an edit to
				// this one.
				newBrush.Freeze();
				// The indexer adds the key or replaces an earlier brush under it. Elements bound
				// with DynamicResource pick up the replacement, while values already resolved
				// through StaticResource keep the brush they were given.
				Application.Current.Resources[brush.Key] = newBrush;
			}
		}
	}
}
