using AxIrisVideoPlayerLib;
using CommonClass.Applications;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using Xunit;

namespace CommonControls.Tests
{
    // The player stand-in reports no licence. WinForms needs a display: run under xvfb-run.
    public class LicenseMgrTests
    {
        internal static LicenseMgr Manager()
        {
            var productInfo = Config.ProductInfo;
            Config.ProductInfo = Products.IRIS_QC_PRO_ANYHERE;
            try { return LicenseMgr.Instance(new AxVideoPlayer()); }
            finally { Config.ProductInfo = productInfo; }
        }

        [Fact]
        public void WithNoLicenceThePlayerStartsWithoutAValidLicence()
        {
            Assert.False(Manager().HasValidLicense);
        }

        [Fact]
        public void BasicFunctionIsPlaysBitInTheOptions()
        {
            Assert.True(Manager().HasFlag(LicenseFlag.BasicFunction, 1UL << (int)LicenseFlag.PLAY));
            Assert.False(Manager().HasFlag(LicenseFlag.BasicFunction, ~(1UL << (int)LicenseFlag.PLAY)));
        }

        [Fact]
        public void AFlagAbove63IsNeverFound()
        {
            Assert.False(Manager().HasFlag(LicenseFlag.SafeGuard, ulong.MaxValue));
        }
    }
}
