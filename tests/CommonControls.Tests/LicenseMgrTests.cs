/*
 * Checks LicenseMgr's flag logic with a player control that reports no licence. Manager builds the
 * instance under a fixed product setting and restores the previous setting in finally. HasFlag
 * with an options mask tests a flag against that mask. Without a mask, it finds nothing here.
 */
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
            // finally runs after Instance returns, so the product setting is changed only while
            // the manager is built.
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
            // BasicFunction is met by the PLAY bit alone, and a mask with every bit except PLAY is
            // refused.
            Assert.True(Manager().HasFlag(LicenseFlag.BasicFunction, 1UL << (int)LicenseFlag.PLAY));
            Assert.False(Manager().HasFlag(LicenseFlag.BasicFunction, ~(1UL << (int)LicenseFlag.PLAY)));
        }

        // View -> Audio Meter and -> Loudness: each panel's gates read its feature's own bit.
        [Fact]
        public void APanelGateOpensOnlyWithItsFeaturesBit()
        {
            var mgr = Manager();
            // Each mask has only one feature bit set.
            ulong meter = 1UL << (int)LicenseFlag.AUDIOMETER, loudness = 1UL << (int)LicenseFlag.LOUDNESSMETER;
            foreach (var gate in new[] { LicenseFlag.eLevelMetersViewer, LicenseFlag.Audio_Metering_Tools, LicenseFlag.VIEW_AUDIO_PARADE_METER })
            {
                Assert.False(mgr.HasFlag(gate));
                Assert.True(mgr.HasFlag(gate, meter));
                Assert.False(mgr.HasFlag(gate, loudness));
            }
            foreach (var gate in new[] { LicenseFlag.eLoudnessMonitor, LicenseFlag.Loudness_Monitor, LicenseFlag.AUDIO_LOUDNESS })
            {
                Assert.False(mgr.HasFlag(gate));
                Assert.True(mgr.HasFlag(gate, loudness));
                Assert.False(mgr.HasFlag(gate, meter));
            }
        }

        [Fact]
        public void AFlagAbove63IsNeverFound()
        {
            // Even a mask with all 64 bits set does not give SafeGuard.
            Assert.False(Manager().HasFlag(LicenseFlag.SafeGuard, ulong.MaxValue));
        }
    }
}
