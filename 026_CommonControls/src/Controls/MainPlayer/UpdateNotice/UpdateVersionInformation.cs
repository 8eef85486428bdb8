namespace CommonControls.Controls.MainPlayer.UpdateNotice
{
    /// <summary>
    /// The new version's information that UpdateNotice is built with and shows as its uvi.
    /// UpdateNotice reads none of its members, so it holds none.
    /// </summary>
    public class UpdateVersionInformation
    {
    }
}
