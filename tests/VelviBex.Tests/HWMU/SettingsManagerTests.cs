/*
 * The test points SettingsManager<TestSettings> at a fresh temporary folder and runs OnStartup. It
 * then changes the settings and the main window state, runs OnExit, swaps in a new settings object
 * and runs OnStartup again, checking that the saved values come back. Last, it overwrites the
 * settings file with text that is not XML and checks that a startup keeps the new object's null
 * Name. The folder is removed in finally whether the assertions pass or not.
 */
namespace VelviBex.Tests.HWMU
{
    using System;
    using System.IO;
    using global::HWMU;
    using Xunit;

    /// <summary>
    /// Settings saved on exit and loaded on the next start, in a temporary folder.
    /// </summary>
    public class SettingsManagerTests
    {
        /// <summary>
        /// TestSettings adds a property of its own, so the round trip is checked for a derived
        /// type's members as well as for the inherited window state.
        /// </summary>
        public class TestSettings : Settings
        {
            public string Name { get; set; }
        }

        [Fact]
        public void SettingsSavedOnExitAreLoadedOnNextStartAndDefaultsStayWithoutAReadableFile()
        {
            // A GUID-named folder under the temp path makes each run start with no settings file.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                SettingsManager<TestSettings>.ApplicationDirectory = dir;
                SettingsManager<TestSettings>.ApplicationSettings = new TestSettings();
                SettingsManager<TestSettings>.OnStartup();
                // No file exists yet, so nothing has recorded the window state.
                Assert.False(SettingsManager<TestSettings>.ApplicationSettings.MainWindowStateInfo.IsRecorded);

                TestSettings settings = SettingsManager<TestSettings>.ApplicationSettings;
                settings.Name = "x";
                // A negative Left shows that a position left of the screen's origin survives
                // saving and loading.
                settings.MainWindowStateInfo.Left = -10;
                settings.MainWindowStateInfo.Width = 800;
                settings.MainWindowStateInfo.Height = 600;
                settings.MainWindowStateInfo.Maximized = true;
                SettingsManager<TestSettings>.OnExit();

                // A new object replaces the one still in memory, so the values asserted below can
                // only have come from the file OnExit wrote.
                SettingsManager<TestSettings>.ApplicationSettings = new TestSettings();
                SettingsManager<TestSettings>.OnStartup();
                settings = SettingsManager<TestSettings>.ApplicationSettings;
                Assert.Equal("x", settings.Name);
                Assert.Equal(-10, settings.MainWindowStateInfo.Left);
                Assert.Equal(600, settings.MainWindowStateInfo.Height);
                Assert.True(settings.MainWindowStateInfo.Maximized);

                // The file sits in ApplicationDirectory under SettingsFileName, the same place
                // OnExit wrote it.
                File.WriteAllText(Path.Combine(dir, SettingsManager<TestSettings>.SettingsFileName), "not xml");
                SettingsManager<TestSettings>.ApplicationSettings = new TestSettings();
                SettingsManager<TestSettings>.OnStartup();
                Assert.Null(SettingsManager<TestSettings>.ApplicationSettings.Name);
            }
            finally
            {
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }
    }
}
