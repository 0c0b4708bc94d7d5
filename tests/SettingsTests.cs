/*
 * Checks the stored settings from an empty data folder, then drives Program.Main with name=value
 * arguments and reloads to see what it saved. Main returns 0 when every argument applies and 1 on
 * a bad value or unknown name.
 */
using System;
using System.IO;
using WMGprsSetup;
using WMGprsSetup.Properties;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsStartAtTheirDefaultsAndKeepWhatTheProgramSaves()
        {
            // As on a first run, no saved values are there to start with: Mono keeps them below
            // XDG_DATA_HOME, here an empty folder.
            string saved = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Set before Settings.Default is read, so loading finds nothing saved.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", saved);
            Settings settings = Settings.Default;
            try
            {
                Assert.Equal(3505, settings.ServerPort);
                Assert.False(settings.AtHome);
                Assert.Equal("www.server.example", settings.ServerAddr);

                // User is not named, so it keeps its default.
                Assert.Equal(0, Program.Main(new string[] { "APN=internet.example", "ServerPort=4000", "AtHome=True" }));
                settings.Reload();
                Assert.Equal("internet.example", settings.APN);
                Assert.Equal(4000, settings.ServerPort);
                Assert.True(settings.AtHome);
                Assert.Equal("brt", settings.User);

                // User=other comes before the bad port, yet after Reload User is still "brt": a
                // failing call saves nothing.
                Assert.Equal(1, Program.Main(new string[] { "User=other", "ServerPort=abc" }));
                Assert.Equal(1, Program.Main(new string[] { "NoSuchSetting=1" }));
                settings.Reload();
                Assert.Equal("brt", settings.User);
                Assert.Equal(4000, settings.ServerPort);
            }
            finally
            {
                // The folder is there only if something was saved.
                if (Directory.Exists(saved))
                    Directory.Delete(saved, true);
            }
        }
    }
}
