namespace CommonControls.Controls.MainPlayer
{
    /// <summary>
    /// The window messages OCXHost picks out of the player's message loop.
    /// </summary>
    public enum WM
    {
        WM_LBUTTONDOWN = 0x0201,
        WM_LBUTTONDBLCLK = 0x0203,
    }
}
