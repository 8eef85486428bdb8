using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Input.TextInput;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Avalonia.Styling;
namespace Avalonia.Markup.Declarative
{
    [GeneratedCode("Avalonia.Markup.Declarative.SourceGenerator", "1.0.0.0"), ExcludeFromCodeCoverage]
    internal static class Avalonia_Styling_StyleBase_MarkupExtensions
    {
        public static T OnOwnerChanged<T>(this T control, Action<global::System.EventArgs> action) where T : StyleBase
        {
            control.OwnerChanged += (_,arg1)=> action(arg1);
            return control;
        }
    }
}
