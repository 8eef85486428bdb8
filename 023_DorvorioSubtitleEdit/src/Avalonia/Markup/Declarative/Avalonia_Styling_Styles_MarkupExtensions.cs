using System;
using System.Collections.Specialized;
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
    internal static class Avalonia_Styling_Styles_MarkupExtensions
    {
        public static T OnCollectionChanged<T>(this T control, Action<global::System.Collections.Specialized.NotifyCollectionChangedEventArgs> action) where T : Styles
        {
            control.CollectionChanged += (_,arg1)=> action(arg1);
            return control;
        }

        public static T OnOwnerChanged<T>(this T control, Action<global::System.EventArgs> action) where T : Styles
        {
            control.OwnerChanged += (_,arg1)=> action(arg1);
            return control;
        }
    }
}
