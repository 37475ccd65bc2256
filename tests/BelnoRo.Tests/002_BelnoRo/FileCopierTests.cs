using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BelnoRo.Backups.FileCopier;
using BelnoRo.Core;
using Xunit;

namespace BelnoRo.Tests.FileCopierBackup
{
    /// <summary>
    /// The plug-in as 022 BackupManager drives it: ParseSettingsXML, BackupPath, Start, Stop (Start runs one
    /// pass at once, Stop waits for it); its stored copy times go through PluginManager as 022
    /// PersistentVariableHandler keeps them.
    /// </summary>
    public class FileCopierTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly Dictionary<string, string> _stored = new Dictionary<string, string>();
        private readonly FileCopier _plugin = new FileCopier();

        public FileCopierTests()
        {
            Directory.CreateDirectory(Path.Combine(_root, "results"));
            PluginManager.RegPresistentGet((p, key) => _stored.TryGetValue(key, out string v) ? v : null);
            PluginManager.RegPresistentSet((p, key, value) => _stored[key] = value);
            _plugin.BackupPath = Path.Combine(_root, "results");
        }

        public void Dispose() => Directory.Delete(_root, true);

        private string In(params string[] path) => Path.Combine(_root, Path.Combine(path));

        private void Pass(FileCopier_Settings settings)
        {
            settings.PluginEnabled = true;
            settings.Active1 = true;
            settings.Destination1 = In("usb");
            Assert.True(_plugin.ParseSettingsXML(settings.GetXML()));
            _plugin.Start();
            _plugin.Stop();
        }

        [Fact]
        public void A_new_result_reaches_both_destinations_and_only_a_changed_one_is_copied_again()
        {
            File.WriteAllText(In("results", "SN-42.csv"), "row 1");
            var settings = new FileCopier_Settings { Active3 = true, Destination3 = In("share", "backup") };
            Pass(settings);
            Assert.Equal("row 1", File.ReadAllText(In("usb", "SN-42.csv")));
            Assert.Equal("row 1", File.ReadAllText(In("share", "backup", "SN-42.csv")));

            File.Delete(In("usb", "SN-42.csv"));
            Pass(settings);
            Assert.False(File.Exists(In("usb", "SN-42.csv")));

            Thread.Sleep(50);
            File.AppendAllText(In("results", "SN-42.csv"), ", row 2");
            Pass(settings);
            Assert.Equal("row 1, row 2", File.ReadAllText(In("usb", "SN-42.csv")));
        }

        [Fact]
        public void Cleanup_deletes_backed_up_results_older_than_the_days_and_their_emptied_folders()
        {
            Directory.CreateDirectory(In("results", "2020"));
            File.WriteAllText(In("results", "2020", "old.csv"), "old");
            File.SetLastWriteTimeUtc(In("results", "2020", "old.csv"), DateTime.UtcNow.AddDays(-31));
            File.WriteAllText(In("results", "new.csv"), "new");
            Pass(new FileCopier_Settings { CleanupMeasurementsAfterDaysEnabled = true, CleanupMeasurementsAfterDays = 30 });
            Assert.Equal("old", File.ReadAllText(In("usb", "2020", "old.csv")));
            Assert.False(Directory.Exists(In("results", "2020")));
            Assert.True(File.Exists(In("results", "new.csv")));
        }

        [Fact]
        public void A_move_keeps_a_folder_that_still_holds_an_older_file_and_reports_the_pass_unfinished()
        {
            Directory.CreateDirectory(In("results", "2020"));
            File.WriteAllText(In("results", "2020", "old.csv"), "old");
            File.SetLastWriteTimeUtc(In("results", "2020", "old.csv"), DateTime.UtcNow.AddDays(-2));
            File.WriteAllText(In("results", "2020", "new.csv"), "new");
            Assert.False(new FileMover(In("usb"), In("results"), DateTime.UtcNow.AddDays(-1)).MoveTree());
            Assert.Equal("new", File.ReadAllText(In("usb", "2020", "new.csv")));
            Assert.Equal(new[] { In("results", "2020", "old.csv") }, Directory.GetFiles(In("results", "2020")));
        }
    }
}
