/*
 * Defines WPF resource keys for non-color theme values: arrow geometries, corner radii and a
 * padding. Every key is built with typeof(SystemColors) rather than this class, so these ids share
 * one key space with the color keys. Markup that spells a key out must therefore name SystemColors
 * as its type.
 */
using System.Windows;

namespace IXVELIO.WPF.XAMLResources
{
    public static class SystemResources
    {
        public static readonly ComponentResourceKey DropDownArrowGeometry = new ComponentResourceKey(typeof(SystemColors), "DropDownArrowGeometry");
        public static readonly ComponentResourceKey ScrollBarUpArrowGeometry = new ComponentResourceKey(typeof(SystemColors), "ScrollBarUpArrowGeometry");
        public static readonly ComponentResourceKey ScrollBarDownArrowGeometry = new ComponentResourceKey(typeof(SystemColors), "ScrollBarDownArrowGeometry");
        public static readonly ComponentResourceKey ScrollBarLeftArrowGeometry = new ComponentResourceKey(typeof(SystemColors), "ScrollBarLeftArrowGeometry");
        public static readonly ComponentResourceKey ScrollBarRightArrowGeometry = new ComponentResourceKey(typeof(SystemColors), "ScrollBarRightArrowGeometry");
        /// <summary>
        /// Corner radius and padding keys. Their values come from whichever dictionary registers
        /// them under these equal keys.
        /// </summary>
        public static readonly ComponentResourceKey ButtonCornerRadius = new ComponentResourceKey(typeof(SystemColors), "ButtonCornerRadius");
        public static readonly ComponentResourceKey TextBoxCornerRadius = new ComponentResourceKey(typeof(SystemColors), "TextBoxCornerRadius");
        public static readonly ComponentResourceKey TextBoxPadding = new ComponentResourceKey(typeof(SystemColors), "TextBoxPadding");
        public static readonly ComponentResourceKey TreeViewArrowGeometry = new ComponentResourceKey(typeof(SystemColors), "TreeViewArrowGeometry");
    }
}
