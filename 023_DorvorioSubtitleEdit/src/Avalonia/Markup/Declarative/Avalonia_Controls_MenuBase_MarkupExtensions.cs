using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Avalonia.Markup.Declarative;

[GeneratedCode("Avalonia.Markup.Declarative.SourceGenerator", "1.0.0.0")]
[ExcludeFromCodeCoverage]
internal static class Avalonia_Controls_MenuBase_MarkupExtensions
{
    
    public static T OnOpened<T>
    (
        this T control,
        Action<RoutedEventArgs> action,
        RoutingStrategies? routes = null)
        where T : MenuBase
    {
        control.AddHandler<RoutedEventArgs>(MenuBase.OpenedEvent, (_, e) => action.Invoke(e), routes ?? MenuBase.OpenedEvent.RoutingStrategies);
        return control;
    }
    




    public static T OnClosed<T>
    (
        this T control,
        Action<RoutedEventArgs> action,
        RoutingStrategies? routes = null)
        where T : MenuBase
    {
        control.AddHandler<RoutedEventArgs>(MenuBase.ClosedEvent, (_, e) => action.Invoke(e), routes ?? MenuBase.ClosedEvent.RoutingStrategies);
        return control;
    }
    
}
