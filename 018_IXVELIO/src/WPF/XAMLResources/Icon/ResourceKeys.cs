/*
 * Declares the lookup keys for the shared icon infrastructure: background brushes or styles, a
 * Viewbox wrapper template, a base key, and the font-based and ImageSource-based icon families
 * with their templates, content controls and buttons. Each key combines this type with an id
 * string, and lookups match that id exactly as written, not the field name. Icon-set keys live in
 * their own ResourceKeys classes, so equal ids there do not collide with these.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace IXVELIO.WPF.XAMLResources.Icon
{
	public static class ResourceKeys
	{
		#region Icons
			/// <summary>
			/// The default and custom backgrounds are separate keys, so replacing one leaves the
			/// other unchanged.
			/// </summary>
			public static readonly ComponentResourceKey  Icon_DefaultBackground = new ComponentResourceKey( typeof(ResourceKeys), "Icon_DefaultBackground" );
			public static readonly ComponentResourceKey  Icon_CustomBackground = new ComponentResourceKey( typeof(ResourceKeys), "Icon_CustomBackground");
				public static readonly ComponentResourceKey  Icon_WrapperWithViewBox_Template = new ComponentResourceKey( typeof(ResourceKeys), "Icon_WrapperWithViewBox_Template" );


			public static readonly ComponentResourceKey  Icon_Base = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Base" );


			#region Icon from font
				/// <summary>
				/// The font-based keys cover a plain icon, a template with content, a content
				/// control, and buttons with and without content, each as its own id.
				/// </summary>
				public static readonly ComponentResourceKey  Icon_FromFont = new ComponentResourceKey( typeof(ResourceKeys), "Icon_FromFont" );
				public static readonly ComponentResourceKey  Icon_FromFont_WithContent_Template = new ComponentResourceKey( typeof(ResourceKeys), "Icon_FromFont_WithContent_Template" );
				public static readonly ComponentResourceKey  Icon_FromFont_ContentControl = new ComponentResourceKey( typeof(ResourceKeys), "Icon_FromFont_ContentControl" );
				public static readonly ComponentResourceKey  Icon_FromFont_Button = new ComponentResourceKey( typeof(ResourceKeys), "Icon_FromFont_Button" );
				public static readonly ComponentResourceKey  Icon_FromFont_Button_NoContent = new ComponentResourceKey( typeof(ResourceKeys), "Icon_FromFont_Button_NoContent" );


				/// <summary>
				/// The three font keys are separate ids, so each font resource must be defined
				/// under its own key.
				/// </summary>
				public static readonly ComponentResourceKey  Icon_Font_FontAwesome = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Font_FontAwesome" );
				public static readonly ComponentResourceKey  Icon_Font_Ionicons = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Font_Ionicons" );
				public static readonly ComponentResourceKey  Icon_Font_Icomoon = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Font_Icomoon" );
			#endregion

			#region Icon from ImageSource
				/// <summary>
				/// The ImageSource family mirrors the font family's key layout but has no button
				/// variant without content.
				/// </summary>
				public static readonly ComponentResourceKey  Icon_FromImageSource = new ComponentResourceKey( typeof(ResourceKeys), "Icon_FromImageSource" );
				public static readonly ComponentResourceKey  Icon_FromImageSource_WithContent_Template = new ComponentResourceKey( typeof(ResourceKeys), "Icon_FromImageSource_WithContent_Template" );
				/// <summary>
				/// Lookups match the id string as written here, not the field name, so the
				/// dictionary entry must use this exact string.
				/// </summary>
				public static readonly ComponentResourceKey  Icon_FromImageSource_ContentControl = new ComponentResourceKey( typeof(ResourceKeys), "Icon_FromImageSourcet_ContentControl" );
				public static readonly ComponentResourceKey  Icon_FromImageSource_Button = new ComponentResourceKey( typeof(ResourceKeys), "Icon_FromImageSource_Button" );
			#endregion
		#endregion
	}
}
