using System;
using System.Configuration;
using Xunit;

namespace RemoteLibrary.Tests
{
    public class AppConfigurationTests
    {
        // Mono does not reload appSettings the process has read, so the saved file is read back.
        static string Saved(string key)
        {
            var settings = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings;
            return settings[key] == null ? null : settings[key].Value;
        }

        [Fact]
        public void SetReplacesAddAddsAndRemoveRemoves()
        {
            // A fresh GUID makes the check fail if Set kept a value left from an earlier run.
            string value = Guid.NewGuid().ToString();
            AppConfiguration.SetAppConfig("TestSetting", value);
            Assert.Equal(value, Saved("TestSetting"));

            AppConfiguration.AddAppConfig("AddedSetting", "added");
            Assert.Equal("added", Saved("AddedSetting"));

            // Saved gives null only when the key is gone from the file.
            AppConfiguration.RemoveAppConfig("AddedSetting");
            Assert.Null(Saved("AddedSetting"));
        }
    }
}
