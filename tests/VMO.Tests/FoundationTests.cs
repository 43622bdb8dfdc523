/*
 * Checks three library basics. AsynchBase must run work on another thread and report its exception
 * and completion back on the UI thread. LanguageUtils must return English text, or the key in
 * double asterisks when the key is unknown. NLogger must write info entries and drop debug ones.
 */
using System;
using System.IO;
using System.Threading;
using VMOLibrary.Asynch;
using VMOLibrary.Logger;
using Xunit;

namespace VMO.Tests
{
    /// <summary>The library's foundation: asynchronous work, localized text, logging.</summary>
    public class FoundationTests
    {
        public FoundationTests()
        {
            // xUnit builds a new instance for every test, so this runs before each of them.
            TestEnvironment.Ensure();
        }

        [Fact]
        public void AsynchWorkRunsOffTheUIThreadAndReportsOnIt()
        {
            // Zero means "not run yet": managed thread ids are positive, so the pump below waits
            // for doneThread to become nonzero.
            int uiThread = 0, workThread = 0, errorThread = 0, doneThread = 0;
            Exception reported = null;
            var failure = new InvalidOperationException("work failed");
            UiThread.Run(() =>
            {
                AsynchBase.Initialize();
                uiThread = Thread.CurrentThread.ManagedThreadId;
                // The work throws. The second delegate records its thread and the exception it is
                // handed; the third records only its thread. Both must come back to the UI thread.
                AsynchBase.CreateAndStart(
                    asynch => { workThread = Thread.CurrentThread.ManagedThreadId; throw failure; },
                    (asynch, e) => { doneThread = Thread.CurrentThread.ManagedThreadId; reported = e; },
                    (asynch, e) => { errorThread = Thread.CurrentThread.ManagedThreadId; });
                // Pumping messages lets the callbacks posted to this thread run. A false result
                // means the wait timed out and fails the test.
                Assert.True(UiThread.PumpUntil(() => doneThread != 0));
            });

            Assert.NotEqual(uiThread, workThread);
            Assert.Equal(uiThread, errorThread);
            Assert.Equal(uiThread, doneThread);
            Assert.Same(failure, reported);
        }

        [Fact]
        public void LocalizedStringsComeFromTheEnglishResource()
        {
            Assert.Equal("The voicemail account settings could not be read from the registry.",
                VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("FailedToReadRegistry"));
            // An unknown key yields the key between double asterisks, not null or an exception.
            Assert.Equal("**NoSuchKey**", VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("NoSuchKey"));
        }

        [Fact]
        public void NLoggerLogsAtTheRegistryLevel()
        {
            NLoggerEndPoint logger = NLogger.GetLoggerModule("FoundationTests");
            logger.Info("written at info {0}", 42);
            logger.Debug("not written at debug");
            // Flush writes out buffered entries before the file is read below.
            NLog.LogManager.Flush();

            string log = File.ReadAllText(Path.Combine(TestEnvironment.LogDirectory, "log.txt"));
            Assert.Contains("written at info 42", log);
            Assert.DoesNotContain("not written at debug", log);
        }
    }
}
