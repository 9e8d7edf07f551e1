/*
 * Checks how the user settings saved with a project are merged with the values read from the
 * controller, and that the licence text is embedded in the assembly. The Element helper builds one
 * UserSettingDTO from an id, an element name and alternating cell name and value strings. The two
 * merge tests pass a remote and a local collection to MergeUserSettings and check which elements
 * survive and which cell values win.
 */
namespace VelviBex.Tests.Start
{
    using System.IO;
    using global::VelviBex.IL;
    using Xunit;

    /// <summary>
    /// The parts of the start and main window that run without WPF: the user settings saved with a
    /// project (local settings merged with the values read from the controller) and the licence text.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// The cells must come in name, value pairs: ("Level", "10", "Mode", "Auto") gives two
        /// cells, Level = 10 and Mode = Auto.
        /// </summary>
        private static UserSettingDTO Element(int id, string name, params string[] cells)
        {
            var setting = new UserSettingDTO { ObjectId = id, VectorElementName = name };
            for (int i = 0; i < cells.Length; i += 2)
                setting.Settings.Add(new MemCellDTO { CellName = cells[i], CellValue = cells[i + 1] });
            return setting;
        }

        [Fact]
        public void SavedUserSettingsTakeTheControllerValuesOfTheProjectsCells()
        {
            var local = new UserSettingsDTO();
            local.UserSettings.Add(Element(7, "Dimmer", "Level", "10", "Mode", "Auto"));
            var remote = new UserSettingsDTO();
            remote.UserSettings.Add(Element(7, "Dimmer", "Level", "55"));

            // Remote goes first and local second; the controller's Level = 55 replaces the local
            // 10, while Mode = Auto, which only the project has, is kept.
            UserSettingsDTO merged = UserSettingsDTO.MergeUserSettings(remote, local);

            var dimmer = Assert.Single(merged.UserSettings);
            Assert.Equal("55", dimmer.Settings.Find(c => c.CellName == "Level").CellValue);
            Assert.Equal("Auto", dimmer.Settings.Find(c => c.CellName == "Mode").CellValue);
            // The merge leaves the local input untouched: its Level is still 10 after merging.
            Assert.Equal("10", local.UserSettings[0].Settings[0].CellValue);
        }

        [Fact]
        public void OnlyTheProjectsElementsAreKeptAndAnotherElementUnderTheSameIdIsNotMerged()
        {
            var local = new UserSettingsDTO();
            local.UserSettings.Add(Element(3, "Switch", "State", "On"));
            local.UserSettings.Add(Element(4, "Heater", "Target", "21"));
            var remote = new UserSettingsDTO();
            // Remote id 3 carries another element name and remote Heater another id, so neither
            // matches a project element.
            remote.UserSettings.Add(Element(3, "Blind", "State", "Off"));
            remote.UserSettings.Add(Element(9, "Heater", "Target", "18"));

            UserSettingsDTO merged = UserSettingsDTO.MergeUserSettings(remote, local);

            // Only the project's elements 3 and 4 are kept, in local order, with their local
            // values.
            Assert.Equal(new[] { 3, 4 }, merged.UserSettings.ConvertAll(s => s.ObjectId));
            Assert.Equal("On", merged.UserSettings[0].Settings[0].CellValue);
            Assert.Equal("21", merged.UserSettings[1].Settings[0].CellValue);
        }

        [Fact]
        public void TheLicenceTextIsShippedUnderTheNameTheLicenceDialogFallsBackTo()
        {
            // GetManifestResourceStream gives null when no resource has this exact name, so the
            // null check comes before reading.
            using (Stream stream = typeof(UserSettingsDTO).Assembly.GetManifestResourceStream("VelviBex.en.license.txt"))
            {
                Assert.NotNull(stream);
                Assert.Contains("License Agreement", new StreamReader(stream).ReadToEnd());
            }
        }
    }
}
