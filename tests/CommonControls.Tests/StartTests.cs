using System;
using System.Reflection;
using System.Threading;
using CommonControls.Code.MainPlayer.Applications;
using Xunit;

namespace CommonControls.Tests
{
    public class StartTests
    {
        // ParseCommandLineArgs reads the process's own command line; its body is InternalParseArgs.
        static CommandLineArgs Parse(params string[] args)
        {
            var parse = typeof(CommandLineArgumentsHelper).GetMethod("InternalParseArgs", BindingFlags.NonPublic | BindingFlags.Static);
            try { return (CommandLineArgs)parse.Invoke(null, new object[] { args }); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        [Fact]
        public void CommandLineGivesFileMarksCloudConfigAndSkipsUnknownOptions()
        {
            var args = Parse("IrisPlayer.exe", "movie.mxf", "/markinframe=10", "/markouttc=00:00:10:00",
                "/iriscloud={\"AssetsDirectoryBasePath\":\"/assets\"}", "/nosuchoption=1", "/i=2", "/c=1");

            Assert.Equal(System.IO.Path.GetFullPath("movie.mxf"), args.filepath);
            Assert.Equal(args.filepath, args.assetPackage.openFilePath);
            Assert.Equal(10, args.assetPackage.markIn);
            Assert.Equal("00:00:10:00", args.assetPackage.markOutPosition.timecode);
            Assert.Equal("/assets", args.irisCloudConfig.AssetsDirectoryBasePath);
            Assert.Equal(2, args.sdiCardNo);
            Assert.Equal(1, args.sdiChannel);
        }

        [Fact]
        public void CloudOptionWithBadJsonGivesADefaultConfig()
        {
            var args = Parse("IrisPlayer.exe", "/iriscloud={not json");

            Assert.NotNull(args.irisCloudConfig);
            Assert.Null(args.filepath);
        }

        [Fact]
        public void SecondStartOnTheSameCardHandsItsArgumentsToTheFirst()
        {
            var first = new InstanceManager();
            CommandLineArgs received = null;
            var got = new ManualResetEvent(false);
            first.PipeMessageReceived += (s, e) => { received = e.pipeMessage.args; got.Set(); };
            try
            {
                Assert.True(first.InitStartPipe(new CommandLineArgs { sdiCardNo = 2, sdiChannel = 3 }));

                var second = new InstanceManager();
                Assert.False(second.InitStartPipe(new CommandLineArgs { sdiCardNo = 2, sdiChannel = 3, filepath = "/media/second.mov", forcePlay = true }));

                Assert.True(got.WaitOne(5000));
                Assert.Equal("/media/second.mov", received.filepath);
                Assert.True(received.forcePlay);
                Assert.Same(received, first.currentReceivedArgs);
            }
            finally
            {
                first.ClosePipe();
            }
        }
    }
}
