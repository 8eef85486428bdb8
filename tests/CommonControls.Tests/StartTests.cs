using System;
using System.Threading;
using CommonControls.Code.MainPlayer.Applications;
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
