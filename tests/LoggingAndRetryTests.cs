/*
 * Tests the logging pipeline, the retry delay strategies and the binary serialization of the
 * status-carrying exception. The logging tests share log files under the temp folder across runs.
 * Each one writes a fresh GUID token and then reads the files back to look for it. One test
 * reaches a protected finalizer by reflection. Another bounds a possible deadlock between the
 * logger and the settings load with a 30-second race.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling;
using IXVEVO.PdsmqOldManaged.Core.Utils;
using Xunit;

namespace IXVEVO.Pdsmq.Tests
{
    public class LoggingAndRetryTests
    {
        /// <summary>
        /// Folder that the assertions read Pdsmq.Error.txt and Pdsmq.Log.txt from, so the logger
        /// must write its files here.
        /// </summary>
        private static readonly string LogFolder = Path.Combine(Path.GetTempPath(), @"IXVEVO\PDSMQ");

        [Fact]
        public void Logger_ConfiguredFromFactorySettings_WritesErrorsToItsFilesAndDropsDebug()
        {
            // A fresh GUID keeps text left in the shared log files by earlier runs from satisfying
            // the assertions.
            var token = Guid.NewGuid().ToString();
            var log = new LogHelper(typeof(LoggingAndRetryTests).FullName);
            log.Error("error {0}", token);
            log.Debug("debug {0}", token);
            // Flush before reading the files, otherwise buffered lines may not be on disk yet and
            // the Contains check could fail.
            Logger.Flush();

            // The factory settings say Log=on, LogLevel=error.
            Assert.Contains("error " + token, File.ReadAllText(Path.Combine(LogFolder, "Pdsmq.Error.txt")));
            // With the level at error, the debug line must be dropped rather than routed to the
            // general log file.
            Assert.DoesNotContain("debug " + token, File.ReadAllText(Path.Combine(LogFolder, "Pdsmq.Log.txt")));
        }

        [Fact]
        public void FileListener_FinalizedOne_LeavesTheOthersWriting()
        {
            var finalized = new FileListener("finalized");
            // Finalize is protected, so it is called through reflection with NonPublic and
            // Instance flags, which runs the finalizer at once instead of waiting for garbage
            // collection.
            typeof(FileListener).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(finalized, null);

            var token = Guid.NewGuid().ToString();
            // After one listener is finalized, a second, separate listener must still be able to
            // append to the error file.
            new FileListener("other").OnLogMessage(SeverityLevel.Error, 1, "listener " + token);

            Assert.Contains("listener " + token, File.ReadAllText(Path.Combine(LogFolder, "Pdsmq.Error.txt")));
        }

        /// <summary>
        /// Runs through ApiTests.InNewDomain; .Result blocks until the settings task completes, and
        /// the outcome is stored under "result" with SetData because the delegate returns nothing.
        /// </summary>
        private static void ReadSettingsFirst() =>
            AppDomain.CurrentDomain.SetData("result", Settings.GetInstanceAsync().Result != null);

        [Fact]
        public async Task Logger_FirstUsedWhileTheSettingsLoad_DoesNotHang()
        {
            // Reading the settings first logs the settings path, which starts the Logger, which
            // reads the settings too.
            var read = Task.Run(() => ApiTests.InNewDomain(ReadSettingsFirst));
            // Racing against a 30-second delay turns a hang into a failed Assert.Same instead of a
            // test that never ends.
            Assert.Same(read, await Task.WhenAny(read, Task.Delay(TimeSpan.FromSeconds(30))));
            Assert.Equal(true, await read);
        }

        [Fact]
        public void RetryStrategies_GiveTheirDelaysUntilTheRetryCount()
        {
            // Two retries of one second: retry 1 is allowed with a 1s delay, and retry number 2
            // equals the count, so it is refused.
            var fixedInterval = new FixedIntervalStrategy(2, TimeSpan.FromSeconds(1)).GetShouldRetry();
            Assert.True(fixedInterval(1, null, out var delay));
            Assert.Equal(TimeSpan.FromSeconds(1), delay);
            Assert.False(fixedInterval(2, null, out delay));

            // With an initial 1s and an increment of 2s, retry 2 is expected to wait 1 + 2 × 2 = 5
            // seconds, and retry 3 reaches the count.
            var incremental = new IncrementalStrategy(3, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2)).GetShouldRetry();
            Assert.True(incremental(2, null, out delay));
            Assert.Equal(TimeSpan.FromSeconds(5), delay);
            Assert.False(incremental(3, null, out delay));

            // Minimum 1s, maximum 4s, delta 1s: retry 0 waits exactly the minimum, retry 1 about
            // 2s within a ±200ms band, and retry 4 is capped at 4s.
            var exponential = new ExponentialBackoffStrategy(5, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(4), TimeSpan.FromSeconds(1)).GetShouldRetry();
            Assert.True(exponential(0, null, out delay));
            Assert.Equal(TimeSpan.FromSeconds(1), delay);
            Assert.True(exponential(1, null, out delay));
            Assert.InRange(delay.TotalMilliseconds, 1800, 2200);
            Assert.True(exponential(4, null, out delay));
            Assert.Equal(TimeSpan.FromSeconds(4), delay);
            Assert.False(exponential(5, null, out delay));

            // A late retry of a long policy waits the maximum.
            var longPolicy = new ExponentialBackoffStrategy(40, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(10)).GetShouldRetry();
            // Retry 32 with a 10s delta would grow far past 30s, so the delay must clamp to the
            // maximum.
            Assert.True(longPolicy(32, null, out delay));
            Assert.Equal(TimeSpan.FromSeconds(30), delay);
        }

        [Fact]
        public void StatusException_SerializesWithItsStatusCode()
        {
            // The round trip through BinaryFormatter checks that StatusCode survives
            // serialization, not just the message.
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, new HttpRequestExceptionWithStatus(System.Net.HttpStatusCode.ServiceUnavailable, "busy"));
                stream.Position = 0;

                Assert.Equal(System.Net.HttpStatusCode.ServiceUnavailable, ((HttpRequestExceptionWithStatus) formatter.Deserialize(stream)).StatusCode);
            }
        }
    }
}
