/*
 * Checks `Logger` output: one entry's line format in the application's log file, and rolling the
 * file over into a numbered file once enough is written. Each run uses its own temporary folder,
 * which is deleted afterwards.
 */
using System;
using System.IO;
using IXVELIO.Util;
using Xunit;

namespace IXVELIO.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void LogWritesItsLineToTheAppFileAndRollsWhenFull()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ixlog_" + Guid.NewGuid());
            try
            {
                var logger = new Logger(dir, "1.2", "TestApp", 2, 200);
                // The fixed timestamp makes the written line predictable.
                logger.Log("first message", Logger.LogState.Error, true, new DateTime(2024, 5, 1, 10, 20, 30), "Check");

                string text = File.ReadAllText(Path.Combine(dir, "TestApp.log"));
                // Timestamps include milliseconds, then come the state and the category in
                // brackets, then the message.
                Assert.Contains("[2024-05-01 10:20:30.000] [Error] [Check] first message", text);

                // Ten 50-character entries roll the file once: `TestApp.1.log` exists but
                // `TestApp.2.log` does not.
                for (int i = 0; i < 10; i++)
                    logger.Log(new string('x', 50), Logger.LogState.Info);
                Assert.True(File.Exists(Path.Combine(dir, "TestApp.1.log")));
                Assert.False(File.Exists(Path.Combine(dir, "TestApp.2.log")));
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
    }
}
