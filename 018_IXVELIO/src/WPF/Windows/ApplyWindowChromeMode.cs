namespace IXVELIO.WPF.Windows
{
    /// <summary>
    /// How WindowExtensions.ApplyWindowChrome treats a window's chrome.
    /// </summary>
    public enum ApplyWindowChromeMode
    {
        Manual,
        Auto
    }
}
