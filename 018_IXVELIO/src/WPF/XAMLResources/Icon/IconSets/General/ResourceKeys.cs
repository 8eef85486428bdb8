/*
 * Declares the lookup keys for the general-purpose icon set. Each readonly field is created once,
 * when the class is first used, as a ComponentResourceKey built from this ResourceKeys type and an
 * id string. Lookup compares both parts, so a dictionary entry must use this type and the
 * identical id. The same ids in other ResourceKeys classes remain separate keys.
 */
using System.Windows;
using System.Windows.Controls;


namespace IXVELIO.WPF.XAMLResources.Icon.IconSets.General
{
	public static class ResourceKeys
	{
		#region Icons
			/// <summary>
			/// Markup can reach these fields through x:Static, and the field values cannot be
			/// reassigned because they are readonly.
			/// </summary>
			public static readonly ComponentResourceKey  Icon_Save = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Save" );
			public static readonly ComponentResourceKey  Icon_OpenFile = new ComponentResourceKey( typeof(ResourceKeys), "Icon_OpenFile" );
			public static readonly ComponentResourceKey  Icon_NewFile = new ComponentResourceKey( typeof(ResourceKeys), "Icon_NewFile" );
			public static readonly ComponentResourceKey  Icon_Cut = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Cut" );
			public static readonly ComponentResourceKey  Icon_Copy = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Copy" );
			public static readonly ComponentResourceKey  Icon_Paste = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Paste" );
			public static readonly ComponentResourceKey  Icon_Delete = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Delete" );
			/// <summary>
			/// Icon_Reset and Icon_Reset_Mono are separate ids, so each needs its own dictionary
			/// entry, and neither falls back to the other.
			/// </summary>
			public static readonly ComponentResourceKey  Icon_Reset = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Reset" );
			public static readonly ComponentResourceKey  Icon_Reset_Mono = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Reset_Mono" );
			public static readonly ComponentResourceKey  Icon_Settings = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Settings" );
			public static readonly ComponentResourceKey  Icon_Help = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Help" );
			/// <summary>
			/// Add, Minus and Remove are three independent keys, and none is derived from another.
			/// </summary>
			public static readonly ComponentResourceKey  Icon_Add = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Add" );
			public static readonly ComponentResourceKey  Icon_Minus = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Minus" );
			public static readonly ComponentResourceKey  Icon_Remove = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Remove" );
			public static readonly ComponentResourceKey  Icon_Close = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Close" );
			public static readonly ComponentResourceKey  Icon_Clear = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Clear" );
			public static readonly ComponentResourceKey  Icon_Rename = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Rename" );
			/// <summary>
			/// The key only names the resource, so what the spinner looks like or how it moves is
			/// decided by the dictionary entry stored under this id.
			/// </summary>
			public static readonly ComponentResourceKey  Icon_Spinner = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Spinner" );
			/// <summary>
			/// Prev, Next, First and Last are four independent keys, so each one must be defined
			/// for its own lookups to succeed.
			/// </summary>
			public static readonly ComponentResourceKey  Icon_Prev = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Prev" );
			public static readonly ComponentResourceKey  Icon_Next = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Next" );
			public static readonly ComponentResourceKey  Icon_First = new ComponentResourceKey( typeof(ResourceKeys), "Icon_First" );
			public static readonly ComponentResourceKey  Icon_Last = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Last" );
			public static readonly ComponentResourceKey  Icon_Down = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Down" );
			/// <summary>
			/// Any ComponentResourceKey created elsewhere with this ResourceKeys type and the id
			/// "Icon_Edit" compares equal to this field and finds the same resource.
			/// </summary>
			public static readonly ComponentResourceKey	 Icon_Edit = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Edit" );
		#endregion
	}
}
