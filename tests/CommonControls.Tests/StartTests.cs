/*
 * Tests start-up behaviour. The single-instance pipe lets a second launch on the same SDI card and
 * channel pass its command line to the first launch. A comparison player must ignore such
 * messages, and the configured product decides which feature flags are on. Private handlers and
 * initialisation methods are reached through reflection and invoked directly. Shared state, such
 * as the feature manager singleton and the configured product, is changed in place and restored in
 * finally blocks.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using CommonClass.Applications;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using Xunit;

namespace CommonControls.Tests
{
    public class StartTests
    {
        [Fact]
        public void SecondStartOnTheSameCardHandsItsArgumentsToTheFirst()
        {
            var first = new InstanceManager();
            CommandLineArgs received = null;
            var got = new ManualResetEvent(false);
            // The handler runs on the pipe's own thread, so it signals the event to let the
            // waiting test thread continue.
            first.PipeMessageReceived += (s, e) => { received = e.pipeMessage.args; got.Set(); };
            try
            {
                // The first instance to claim card 2, channel 3 owns the pipe and gets true.
                Assert.True(first.InitStartPipe(new CommandLineArgs { sdiCardNo = 2, sdiChannel = 3 }));

                var second = new InstanceManager();
                // With the same card and channel, the second instance gets false and instead sends
                // its arguments, including filepath and forcePlay, to the owner.
                Assert.False(second.InitStartPipe(new CommandLineArgs { sdiCardNo = 2, sdiChannel = 3, filepath = "/media/second.mov", forcePlay = true }));

                // The wait is capped at five seconds, so a lost message fails the test instead of
                // hanging it.
                Assert.True(got.WaitOne(5000));
                Assert.Equal("/media/second.mov", received.filepath);
                Assert.True(received.forcePlay);
                // The owner keeps the same object it received as currentReceivedArgs.
                Assert.Same(received, first.currentReceivedArgs);
            }
            finally
            {
                // Closing in finally frees the pipe even when an assertion fails.
                first.ClosePipe();
            }
        }

        [Fact]
        public void AComparisonPlayerLeavesASecondLaunchToTheMainPlayer()
        {
            // Each of the three players hears the instance pipe; a comparison player acts on none of it.
            var compareSource = (AXPlayerController)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(AXPlayerController));
            // GetUninitializedObject skips the constructor, so only notForMainInstance is set. The
            // handler must return on this flag before it touches any other field.
            compareSource.notForMainInstance = true;
            var received = new InstanceManager.PipeMessageReceivedArgs { pipeMessage = new InstanceManager.PipeMessage { args = new CommandLineArgs { filepath = "/media/second.mov" } } };
            // Instance_PipeMessageReceived is a private instance method, so it is looked up with
            // NonPublic and Instance binding flags.
            var handle = typeof(AXPlayerController).GetMethod("Instance_PipeMessageReceived", BindingFlags.NonPublic | BindingFlags.Instance);
            // Going on would run the command line and hyperlink handling (annotations, WPF), which this player has none of.
            Assert.Null(Record.Exception(() => handle.Invoke(compareSource, new object[] { null, received })));
        }

        [Fact]
        public void StartSetsTheProductsFeaturesUnderTheNamesThePlayersChecksRead()
        {
            // SetFeaturesByDefinedSymbols is private and static, and its result depends on
            // Config.ProductInfo, so the product is set before each invoke.
            var setFeatures = typeof(Initialization).GetMethod("SetFeaturesByDefinedSymbols", BindingFlags.NonPublic | BindingFlags.Static);
            var fm = FeaturesMgr.Instance;
            var product = Config.ProductInfo;
            try
            {
                // 027's product keeps MEDIA_MATCH, ASSETMETADATA_DISPLAY and DOLBY_VISION; Curio stays off.
                Config.ProductInfo = Products.IRIS_MEDIA_MATCH;
                setFeatures.Invoke(null, null);
                Assert.True(fm.IsEnable(FeaturesMgr.Feature.FilecomparableMode));
                Assert.True(fm.IsEnable(FeaturesMgr.Feature.comparison_Main_Player));
                Assert.True(fm.IsEnable(FeaturesMgr.Feature.ePluginComparison));
                Assert.True(fm.IsEnable(FeaturesMgr.Feature.eMetadataView));
                Assert.True(fm.IsEnable(FeaturesMgr.Feature.DolbyVision));
                Assert.False(fm.IsEnable(FeaturesMgr.Feature.eVectorscope));
                Assert.False(fm.IsEnable(FeaturesMgr.Feature.Curio));
                Assert.False(fm.IsEnable(FeaturesMgr.Feature.eCurio));

                // 013: a group without VECTORSCOPE (its features come from the database by number).
                Config.ProductInfo = Products.IRIS_QC_PRO_ANYHERE;
                setFeatures.Invoke(null, null);
                // Replaces the group features with every group flag except VECTORSCOPE, cast
                // through int to the feature enum. The derived viewer flags then follow that list:
                // the vectorscope is off, while the level meters and waveform monitor stay on.
                fm.SetGroupFeatures(fm.featureFlagsUsedInGroup.Where(f => f != FeaturesMgr.Feature.VECTORSCOPE).Select(f => (int)f).Cast<FeaturesMgr.Feature>().ToList());
                Assert.False(fm.IsEnable(FeaturesMgr.Feature.eVectorscope));
                Assert.False(fm.IsEnable(FeaturesMgr.Feature.Vectorscope));
                Assert.True(fm.IsEnable(FeaturesMgr.Feature.eLevelMetersViewer));
                Assert.True(fm.IsEnable(FeaturesMgr.Feature.waveformMonitor));
            }
            finally
            {
                // Restores the product the process had, so later tests see the original
                // configuration.
                Config.ProductInfo = product;
            }
        }
    }
}
