using System;
using System.IO;
using System.Reflection;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.Preferences;
using Xunit;

namespace BelnoRo.Tests.Logic
{
    public class BatteryDBTests
    {
        [Fact]
        public void AProfileFolderChangedBeforeTheFirstLoadIsLoaded()
        {
            // the profile store is in use, its folder not loaded yet
            BatteryDB.GetAll();
            InANewProfileFolder(settings =>
            {
                new BatteryParameters { ModelName = "Stored 12 V" }.FileSave(true, true);
                // as saving the preferences raises it
                GlobalEventManager.Invoke(ActionEvents.SettingsChanged, settings);
                Assert.Equal("Stored 12 V", Assert.Single(BatteryDB.GetAll()).ModelName);
            });
        }

        [Fact]
        public void AFolderWithALegacyFileBesideItsCurrentFileIsLoaded()
        {
            InANewProfileFolder(settings =>
            {
                var profile = new BatteryParameters { ModelName = "Stored 12 V" };
                profile.FileSave(true, true);
                File.Copy(profile.FullPath(), Path.ChangeExtension(profile.FullPath(), ".bp"));
                GlobalEventManager.Invoke(ActionEvents.SettingsChanged, settings);
                Assert.Equal("Stored 12 V", Assert.Single(BatteryDB.GetAll()).ModelName);
            });
        }

        [Fact]
        public void AProfileRenamedToAStoredNameKeepsItsOwnName()
        {
            InANewProfileFolder(settings =>
            {
                new BatteryParameters { ModelName = "Stored 12 V" }.FileSave(true, true);
                var profile = new BatteryParameters { ModelName = "Stored 24 V" };
                profile.FileSave(true, true);
                profile.FileRename("Stored 12 V");
                Assert.Equal("Stored 24 V", profile.ModelName);
            });
        }

        [Fact]
        public void AProfileWithOnlyItsBMSAddressChangedDiffersFromTheStoredOne()
        {
            var stored = new BatteryParameters { ModelName = "Stored 12 V" };
            var changed = new BatteryParameters { ModelName = "Stored 12 V", BMSAddress = 0x16 };
            Assert.False(stored.Equals(changed));
        }

        [Fact]
        public void AChangeToAProfileFileDeletedRightAfterIsIgnored()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Settings.Current.BatteryParameterExtension);
            // as the folder watch raises it for a file deleted before it is read
            Assert.Null(Record.Exception(() => typeof(BatteryDB).GetMethod("fsWatcher_Changed", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { null, new FileSystemEventArgs(WatcherChangeTypes.Changed, Path.GetDirectoryName(file), Path.GetFileName(file)) })));
        }

        private static void InANewProfileFolder(Action<ApplicationSettings> test)
        {
            var settings = Settings.Current;
            var folder = settings.BatteryParametersFolder;
            settings.BatteryParametersFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                test(settings);
            }
            finally
            {
                settings.BatteryParametersFolder = folder;
            }
        }
    }
}
