/*
 * Checks that CopilotSettingsWpf writes its settings to the file at SettingsPath and reads them
 * back, and which defaults replace values that cannot be parsed. The field, constructor and
 * Dispose all take the path from a fresh instance, and because xUnit builds a new class instance
 * for every test, each test starts and ends with no settings file.
 */
using System;
using System.IO;
using com.alvoto.Copilot;
using Xunit;

namespace ZeroMusicPlayer.Tests
{
    public class CopilotSettingsTests : IDisposable
    {
        private readonly string settingsPath = new CopilotSettingsWpf().SettingsPath;

        public CopilotSettingsTests()
        {
            File.Delete(settingsPath);
        }

        public void Dispose()
        {
            File.Delete(settingsPath);
        }

        [Fact]
        public void SavedSettingsAreRestoredAtStart()
        {
            // With the file deleted by the constructor, RetrieveSettings is expected to report
            // false.
            Assert.False(new CopilotSettingsWpf().RetrieveSettings());

            // Most values differ from the fallbacks checked in the second test, such as Opacity
            // 0.729 against 1.0 and Left 321.5 against 100, so a field that was not saved or not
            // read cannot pass by chance.
            CopilotSettingsWpf saved = new CopilotSettingsWpf();
            saved.CopilotExecutable = "ZeroMusicPlayer.exe";
            saved.CopilotProcessName = "ZeroMusicPlayer";
            saved.Opacity = 0.729;
            saved.ScaleFactor = 1.21;
            saved.CopilotDesktopLocationLeft = 321.5;
            saved.CopilotDesktopLocationTop = 123;
            saved.AlbumSelectionCriteria = "albumList";
            saved.ContinuePlayDuringSelection = true;
            saved.IsAlwaysOnTop = false;
            saved.ShowHelpAtStart = true;
            saved.IsHidden = true;
            saved.IsDocked = true;
            Assert.True(saved.SaveSettings());

            CopilotSettingsWpf restored = new CopilotSettingsWpf();
            Assert.True(restored.RetrieveSettings());
            Assert.Equal("ZeroMusicPlayer.exe", restored.CopilotExecutable);
            Assert.Equal("ZeroMusicPlayer", restored.CopilotProcessName);
            Assert.Equal(0.729, restored.Opacity);
            Assert.Equal(1.21, restored.ScaleFactor);
            Assert.Equal(321.5, restored.CopilotDesktopLocationLeft);
            Assert.Equal(123, restored.CopilotDesktopLocationTop);
            Assert.Equal("albumList", restored.AlbumSelectionCriteria);
            Assert.True(restored.ContinuePlayDuringSelection);
            Assert.False(restored.IsAlwaysOnTop);
            Assert.True(restored.ShowHelpAtStart);
            Assert.True(restored.IsHidden);
            Assert.True(restored.IsDocked);

            // Saving twice after a change checks that a save over an existing file succeeds, keeps
            // the new Opacity and leaves untouched values such as AlbumSelectionCriteria.
            restored.Opacity = 0.5;
            Assert.True(restored.SaveSettings());
            Assert.True(restored.SaveSettings());
            CopilotSettingsWpf savedTwice = new CopilotSettingsWpf();
            Assert.True(savedTwice.RetrieveSettings());
            Assert.Equal(0.5, savedTwice.Opacity);
            Assert.Equal("albumList", savedTwice.AlbumSelectionCriteria);
        }

        [Fact]
        public void ValuesThatDoNotParseFallBack()
        {
            // Every element holds x, which parses as no number or boolean; the file uses element
            // names such as TopMost and DesktopLocationLeft, not the property names.
            File.WriteAllText(settingsPath, "<CopilotWidget><Widget><Opacity>x</Opacity><ScaleFactor>x</ScaleFactor>"
                + "<DesktopLocationLeft>x</DesktopLocationLeft><DesktopLocationTop>x</DesktopLocationTop><TopMost>x</TopMost>"
                + "<ContinuePlayDuringSelection>x</ContinuePlayDuringSelection><ShowHelpAtStart>x</ShowHelpAtStart></Widget></CopilotWidget>");
            CopilotSettingsWpf settings = new CopilotSettingsWpf();
            Assert.True(settings.RetrieveSettings());
            Assert.Equal(1.0, settings.Opacity);
            Assert.Equal(1.0, settings.ScaleFactor);
            Assert.Equal(100.0, settings.CopilotDesktopLocationLeft);
            Assert.Equal(100.0, settings.CopilotDesktopLocationTop);
            Assert.False(settings.IsAlwaysOnTop);
            Assert.True(settings.ContinuePlayDuringSelection);
            Assert.False(settings.ShowHelpAtStart);

            // Unlike the fields above, an unparsable IsHidden in a file holding nothing else is
            // expected to make RetrieveSettings fail as a whole.
            File.WriteAllText(settingsPath, "<CopilotWidget><Widget><IsHidden>x</IsHidden></Widget></CopilotWidget>");
            Assert.False(new CopilotSettingsWpf().RetrieveSettings());
        }
    }
}
