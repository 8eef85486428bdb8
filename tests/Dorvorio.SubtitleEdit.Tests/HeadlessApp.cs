using Avalonia;
using Avalonia.Headless;
using Avalonia.Themes.Fluent;
using System;
using System.Threading;

namespace Dorvorio.SubtitleEdit.Tests;

/// <summary>
/// The Avalonia application the window tests run in, headless.
/// </summary>
public class HeadlessApp : Application
{
    private static readonly Lazy<HeadlessUnitTestSession> Session = new(() => HeadlessUnitTestSession.StartNew(typeof(HeadlessApp)));

    public override void Initialize() => Styles.Add(new FluentTheme());

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<HeadlessApp>().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = true });

    /// <summary>Runs <paramref name="action"/> on the UI thread of the headless application.</summary>
    public static void Run(Action action) => Session.Value.Dispatch(action, CancellationToken.None).GetAwaiter().GetResult();
}
