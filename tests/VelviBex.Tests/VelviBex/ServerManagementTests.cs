namespace VelviBex.Tests.ServerManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using global::VelviBex.Model;
    using global::VelviBex.ServerManagement.Classes;
    using global::VelviBex.ServerManagement.Classes.ServerCommands;
    using Xunit;

    /// <summary>
    /// Server management without WPF: the city and time-zone lists shipped beside the program,
    /// the bytes of the server commands and their replies. ConToPcb needs an attached WPF
    /// dispatcher to open a link and raises every reply through it, so a command answered over
    /// the Emulator connection cannot run here; only its no-connection path does.
    /// </summary>
    public class ServerManagementTests
    {
        /// <summary>Exposes the request and reply handling of a BasicCommand.</summary>
        private class Basic : BasicCommand
        {
            public byte[] Request() => PrepareCommand();
            public List<string> Reply(byte[] data) => ParseResponse(data);
        }

        /// <summary>Exposes the request and reply handling of a ScriptCommand.</summary>
        private class Script : ScriptCommand
        {
            public byte[] Request() => PrepareCommand();
            public List<string> Reply(byte[] data) => ParseResponse(data);
        }

        [Fact]
        public void TheCityListFindsTheCityAtTheEnteredPosition()
        {
            CityCollection cities = CityInfo.LoadFromXml();

            // The shipped list, not the Warsaw-only fallback. As ManageServer builds them, S and W
            // sign only the degrees.
            Assert.True(cities.City.Length > 1);
            CityInfo city = cities.City.First(c => c.Compare(new Coordinate(-34, 36, 0), new Coordinate(-58, 22, 0)));
            Assert.Equal("Buenos Aires", city.Name);
            Assert.Equal(-34.6, city.Latitude.ToDouble(), 6);
            Assert.StartsWith("Latitude 34º 36' 0'' / Longitude 58º 22'", city.ToolTip);
        }

        [Fact]
        public void APositionSetOnTheServerReadsBackAsTheSameDegreesAndMinutes()
        {
            var set = new Basic { commandId = RecCommandsEvents.GeoPositionSet, parameters = new List<object> { BitConverter.GetBytes((float)new Coordinate(52, 13, 0).ToDouble()), BitConverter.GetBytes((float)new Coordinate(-8, 36, 0).ToDouble()) } };
            var get = new Basic { commandId = RecCommandsEvents.GeoPositionGet };

            List<string> reply = get.Reply(set.Request());
            var latitude = new Coordinate(Convert.ToDouble(reply[0]));
            var longitude = new Coordinate(Convert.ToDouble(reply[1]));

            Assert.Equal((1, 52, 13), (latitude.Multiplier, latitude.Degree, latitude.Minute));
            Assert.Equal((-1, 8, 36), (longitude.Multiplier, longitude.Degree, longitude.Minute));
            // A short reply reads as 0, 0.
            Assert.Equal(0, Convert.ToDouble(get.Reply(new byte[4])[0]));
        }

        [Fact]
        public void MainInfoRepliesAreLengthPrefixedStringsAndAShortOneKeepsWhatWasRead()
        {
            var info = new Basic { commandId = RecCommandsEvents.MainInfo };

            Assert.Equal(new[] { "Home", "" }, info.Reply(new byte[] { 4, (byte)'H', (byte)'o', (byte)'m', (byte)'e', 0, 9, (byte)'x' }));
        }

        [Fact]
        public void TimeZonesLoadFromTheShippedListWithTheMarkedDefault()
        {
            TimeZonesCollection zones = HCTimeZone.LoadFromXml();

            Assert.True(zones.TimeZone.Length > 1);
            Assert.Equal("Europe/Warsaw", HCTimeZone.GetDefaultTimeZone(zones).TZ);

            // With no zone marked, the first one is the default.
            var unmarked = new TimeZonesCollection { TimeZone = zones.TimeZone.Where(zone => !zone.Default).ToArray() };
            Assert.Same(unmarked.TimeZone[0], HCTimeZone.GetDefaultTimeZone(unmarked));
        }

        [Fact]
        public void AScriptIsSentAsItsNameAndParametersAndAnsweredByExitCodeAndLines()
        {
            var script = new Script { scriptType = ScriptType.timezone, parameters = new List<object> { "set", "Europe/Warsaw" } };

            Assert.Equal("\u0008timezone\u0003set\u000DEurope/Warsaw", Encoding.ASCII.GetString(script.Request()));

            List<string> lines = script.Reply(new byte[] { 0 }.Concat(Encoding.ASCII.GetBytes("on \"home\"\r\n\nx\n")).ToArray());
            Assert.Equal(new[] { "on \"home\"", "x" }, lines);
            Assert.False(ScriptCommand.CheckError(ScriptType.timezone, lines, script.ExecutionStatus, ScriptType.timezone, 2));

            // A non-zero exit code, another script or too few lines is an error.
            Assert.Empty(script.Reply(new byte[] { 1 }));
            Assert.True(ScriptCommand.CheckError(ScriptType.timezone, lines, script.ExecutionStatus, ScriptType.timezone, 0));
            Assert.True(ScriptCommand.CheckError(ScriptType.wificonf, lines, true, ScriptType.timezone, 0));
            Assert.True(ScriptCommand.CheckError(ScriptType.timezone, lines, true, ScriptType.timezone, 3));
        }

        [Fact]
        public void AScriptWithNoConnectionReportsItsCountdownAndTimesOut()
        {
            var reported = new List<int>();
            CommandInfo.CommandProgressHandler handler = reported.Add;
            CommandInfo.CommandProgress += handler;
            try
            {
                var script = new ScriptCommand { scriptType = ScriptType.wificonf, parameters = new List<object> { "status2" }, TimeoutSec = 1, TimeoutGranulationMiliseconds = 500 };
                Assert.Throws<CommandTimeoutException>(() => script.Run());
            }
            finally
            {
                CommandInfo.CommandProgress -= handler;
            }

            Assert.Equal(new[] { 500, 0, -500 }, reported);
        }
    }
}
