/*
 * Tests that the globalsettings singleton writes StickName, BackUpDirName and DirList to
 * settings.xml through Save and loads them back through Read. Each test instance gets its own
 * temporary folder, which the constructor makes the current directory so settings.xml is created
 * there. Dispose puts the old directory back and removes the folder.
 */
using System;
using System.IO;
using Xunit;

namespace AutoUSBBackUp.Tests
{
    public class globalsettingsTests : IDisposable
    {
        readonly string oldDir = Environment.CurrentDirectory;
        /// <summary>
        /// A random name under the temp path gives each test instance its own empty folder.
        /// </summary>
        readonly string tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public globalsettingsTests()
        {
            Directory.CreateDirectory(tempDir);
            // The current directory is process-wide, so while a test runs, settings.xml is read
            // and written inside the temporary folder.
            Environment.CurrentDirectory = tempDir;
        }

        public void Dispose()
        {
            // The old directory is restored before the delete, so the process's current directory
            // no longer points into the folder being removed.
            Environment.CurrentDirectory = oldDir;
            Directory.Delete(tempDir, true);
        }

        [Fact]
        public void SavedSettingsComeBackThroughRead()
        {
            var settings = globalsettings.Instance;
            settings.StickName = "SICHERUNG";
            settings.BackUpDirName = "Backup";
            settings.DirList.Clear();
            settings.DirList.Add(@"C:\Daten\Docs");
            settings.DirList.Add(@"C:\Daten\Bilder");
            globalsettings.Save();

            // Changing every value and emptying the list means the assertions only pass if Read
            // really reloaded them from the file.
            settings.StickName = "ANDERER";
            settings.BackUpDirName = "Anders";
            settings.DirList.Clear();
            settings.Read();

            Assert.Equal("SICHERUNG", settings.StickName);
            Assert.Equal("Backup", settings.BackUpDirName);
            Assert.Equal(new[] { @"C:\Daten\Docs", @"C:\Daten\Bilder" }, settings.DirList);
        }

        [Fact]
        public void ReadOfBrokenFileKeepsCurrentValues()
        {
            var settings = globalsettings.Instance;
            settings.StickName = "SICHERUNG";
            settings.BackUpDirName = "Backup";
            settings.DirList.Clear();
            settings.DirList.Add(@"C:\Daten\Docs");
            // Content that is not XML makes the file unreadable for Read.
            File.WriteAllText("settings.xml", "kein XML");

            settings.Read();

            Assert.Equal("SICHERUNG", settings.StickName);
            Assert.Equal("Backup", settings.BackUpDirName);
            Assert.Equal(new[] { @"C:\Daten\Docs" }, settings.DirList);
            // Saving after the failed Read checks that the kept values still reach the file.
            globalsettings.Save();
            Assert.Contains("<StickName>SICHERUNG</StickName>", File.ReadAllText("settings.xml"));
        }
    }
}
