using CommonClass.Applications;

namespace CommonControls.Code.MainPlayer.Applications
{
    /// <summary>
    /// Parts of the application that a licence may grant. LicenseMgr.IsSet looks a part up by
    /// name among the licence flags, so a part is on only when the loaded licence holds the
    /// LicenseFlag of the same name.
    /// </summary>
    public enum AppParts
    {
        TwoFactorAuthenticationV2
    }

    /// <summary>
    /// Licence app types as stored with users and licences (Products.ProductInfo.LicAppTypeInString).
    /// </summary>
    public static class AppTypes
    {
        public static readonly string APP_TYPE_PLAYER = Products.ProductInfo.LicenseAppType.IRIS_PLAY.ToString();
    }
}
