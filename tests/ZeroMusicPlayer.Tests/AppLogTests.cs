/*
 * Checks that AppLog.writeToErrorLog appends one line per call to Error.log in the application
 * folder, each a timestamp, a semicolon and the message, and that a file already too large is
 * replaced rather than extended.
 */
using System;
using System.IO;
using Xunit;

namespace ZeroMusicPlayer.Tests
{
    public class AppLogTests
    {
        [Fact]
        public void ErrorLogAppendsTimestampedLinesAndStartsOverWhenTooLarge()
        {
            string logFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Error.log");
            File.Delete(logFile);
            AppLog log = new AppLog();

            log.writeToErrorLog("first - Test:method");
            log.writeToErrorLog("second - Test:method");
            string[] lines = File.ReadAllLines(logFile);
            Assert.Equal(2, lines.Length);
            DateTime stamp;
            Assert.True(DateTime.TryParse(lines[0].Substring(0, lines[0].IndexOf(';')), out stamp));
            Assert.EndsWith(";second - Test:method", lines[1]);

            // 500001 characters with no line break; the next write is expected to leave only its
            // own line.
            File.WriteAllText(logFile, new string('x', 500001));
            log.writeToErrorLog("third - Test:method");
            lines = File.ReadAllLines(logFile);
            Assert.Single(lines);
            Assert.EndsWith(";third - Test:method", lines[0]);
            File.Delete(logFile);
        }
    }
}
